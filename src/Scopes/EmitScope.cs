/*
 * A class the compiler declares for itself while emitting (closures, state machines): a class
 * declaration with no source of its own, marked compiler-generated and never sealed by the user.
 */
namespace Scopes
{
    public abstract class EmitScope : Targets.EmitTarget
    {
        /// <summary>
        /// A generated class is a class: it gathers the interface methods it implements and its
        /// default constructor runs the base class's.
        /// </summary>
        protected EmitScope()
        {
            Kind = MemberKinds.TypeKind.Class;
        }

        /// <summary>
        /// The type parameters the generated class copies from the generic method it serves;
        /// null when it has none.
        /// </summary>
        public TypeEmit.TypeParameterSet GetTypeParameters()
        {
            return typeParameters;
        }

        /// <summary>
        /// The generic context code in this class is bound in: its type parameters.
        /// </summary>
        public TypeEmit.TypeParameterSet GetGenericContext()
        {
            return typeParameters;
        }

        /// <summary>
        /// Maps the type parameters of the method this class serves onto the class's own; null
        /// when there is nothing to map.
        /// </summary>
        protected Targets.TypeMap TypeMap
        {
            get
            {
                return GetTypeMap();
            }
        }

        /// <summary>
        /// The compilation context the generated members are bound in.
        /// </summary>
        public ModuleCompilation.EmitContext GetEmitContext()
        {
            return GetModule();
        }

        /// <summary>
        /// Declares a public field of the given type on this class and adds it to the members;
        /// compilerGenerated marks it as the compiler's own.
        /// </summary>
        public AttributeRecords.AccessorMethod DefineField(string name, Syntax.ExpressionNode type, bool compilerGenerated)
        {
            ModifierFlags.ModifierFlags modifiers = ModifierFlags.ModifierFlags.PUBLIC;
            if (compilerGenerated)
            {
                modifiers |= ModifierFlags.ModifierFlags.COMPILER_GENERATED;
            }
            AttributeRecords.AccessorMethod field = new AttributeRecords.AccessorMethod(this, type, modifiers, new MemberNames.CacheOptions(name, GetLocation()), null);
            AddMember(field);
            return field;
        }

        /// <summary>
        /// Declares a hoisted-variable field (a field not marked as the compiler's own).
        /// </summary>
        public AttributeRecords.AccessorMethod AddField(string name, Syntax.ExpressionNode type)
        {
            return DefineField(name, type, false);
        }

        public ModuleCompilation.EmitContext GetCompilation()
        {
            return GetModule();
        }

        /// <summary>
        /// The TypeInfo of this generated class.
        /// </summary>
        public ModelTypes.TypeInfo GetSelfType()
        {
            return Parent;
        }

        /// <summary>
        /// The class's type parameters; an empty set when it has none.
        /// </summary>
        public TypeEmit.TypeParameterSet GetGenericParameters()
        {
            return typeParameters ?? new TypeEmit.TypeParameterSet();
        }

        /// <summary>
        /// The method whose body this class carries.
        /// </summary>
        protected GeneratedMethods.MethodBody ownerMethod;

        public GeneratedMethods.MethodBody GetOwnerMethod()
        {
            return ownerMethod;
        }

        /// <summary>
        /// The field that holds a state machine's current state; null for other generated
        /// classes.
        /// </summary>
        protected AttributeRecords.AccessorMethod stateField;

        public AttributeRecords.AccessorMethod GetStateField()
        {
            return stateField;
        }

        /// <summary>
        /// Where the enclosing instance (this) is kept when the generated class needs it; null
        /// until a body captures this.
        /// </summary>
        public HoistedThis ThisSlot;

        public HoistedThis GetThisSlot()
        {
            return ThisSlot;
        }

        /// <summary>
        /// ThisSlot under the name the state machine members read it by.
        /// </summary>
        public HoistedThis C45wA4Mkbf
        {
            get { return ThisSlot; }
        }

        /// <summary>
        /// Declares a compiler-generated field (DefineField with compilerGenerated set).
        /// </summary>
        public AttributeRecords.AccessorMethod AddCompilerGeneratedField(string name, Syntax.ExpressionNode type)
        {
            return DefineField(name, type, true);
        }

        /// <summary>
        /// TypeMap under the name the state machine members read it by.
        /// </summary>
        protected Targets.TypeMap x8gwqHU6Bk()
        {
            return TypeMap;
        }

        /// <summary>
        /// Declares, once, the field that holds the enclosing instance of the code being written,
        /// for a lambda that uses this; target is the class that hosts the lambda and supplies
        /// the value.
        /// </summary>
        public void AddThisReference(ILWriting.ILWriter writer, Targets.EmitTarget target)
        {
            if (ThisSlot == null)
            {
                ThisSlot = new HoistedThis(DefineField("<>this", new Rewriting.PassthroughNode(writer.GetCurrentType(), GetLocation()), true));
            }
        }

        /// <summary>
        /// The field of the generated class that holds the enclosing instance.
        /// </summary>
        public sealed class HoistedThis
        {
            public readonly AttributeRecords.AccessorMethod Field;

            public HoistedThis(AttributeRecords.AccessorMethod field)
            {
                Field = field;
            }
        }

        /// <summary>
        /// The parameters of the method whose body this class carries, each kept in a field of
        /// this class; null when none is kept.
        /// </summary>
        protected System.Collections.Generic.List<ParameterBinding.ParameterHandler> kWYwQysWoj;

        /// <summary>
        /// Writes, into the instance of this class that the code being written reaches, the value of
        /// each kept parameter (null entries are skipped).
        /// </summary>
        protected virtual void AddMembers(ILWriting.ILWriter writer, System.Collections.Generic.List<ParameterBinding.ParameterHandler> parameters)
        {
            foreach (ParameterBinding.ParameterHandler parameter in parameters)
            {
                if (parameter != null)
                {
                    parameter.EmitStore(writer, GetReceiver(writer));
                }
            }
        }

        /// <summary>
        /// True for a state machine (an iterator or an async body), whose class keeps its current
        /// state in an int field.
        /// </summary>
        protected virtual bool KeepsState()
        {
            return false;
        }

        /// <summary>
        /// A state machine declares its state field before the other members are defined, and
        /// takes its instance (Definition).
        /// </summary>
        protected override bool CanEmitMembers()
        {
            if (KeepsState() && stateField == null)
            {
                stateField = DefineField("<>state", new Rewriting.PassthroughNode(GetEmitContext().G7lnXCPPq9().Int32, GetLocation()), true);
            }
            // The bodies a state machine carries run as its own methods, so they reach its
            // instance as this.
            if (KeepsState() && Definition == null)
            {
                Definition = new App.Symbols.BoundSymbol(GetLocation());
            }
            // The instance is made with new and no arguments: the class gets its default
            // constructor, and a state machine its resume method.
            if (generatedConstructor == null)
            {
                generatedConstructor = DefineDefaultConstructor(false);
                if (KeepsState())
                {
                    AddResumeMethod();
                }
            }
            return base.CanEmitMembers();
        }

        /// <summary>
        /// The field of this class that keeps parameter index of the body host, where the body
        /// moved into this class; null when it keeps none.
        /// </summary>
        public virtual AttributeRecords.AccessorMethod GetHoistedParameter(Hosting.EmitterHost host, int index)
        {
            return null;
        }

        /// <summary>
        /// Adds the method that runs a state machine's body up to its next resume point; a state
        /// machine kind overrides it.
        /// </summary>
        protected virtual void AddResumeMethod()
        {
        }

        /// <summary>
        /// The generated class is a private nested class.
        /// </summary>
        protected override System.Reflection.TypeAttributes GetTypeAttributes()
        {
            return System.Reflection.TypeAttributes.NestedPrivate | System.Reflection.TypeAttributes.Class;
        }
    }
}
