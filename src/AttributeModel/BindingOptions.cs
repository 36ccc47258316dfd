/*
 * A constructor declaration: a method declaration without a return type whose builder is a
 * ConstructorBuilder. Class and struct declarations also make one themselves when they need a
 * default constructor.
 */
using System.Reflection;
using System.Reflection.Emit;

namespace AttributeModel
{
    public class BindingOptions : MethodDeclarations.DescriptorBase
    {
        /// <summary>
        /// The metadata name every instance constructor has, as member lookups ask for it.
        /// </summary>
        public static readonly string bBN4VDSnwgN = ConstructorInfo.ConstructorName;

        public static readonly string ConstructorName = bBN4VDSnwgN;

        // The constructor name, under which a documentation reference to the type with a
        // parameter list looks its constructors up.
        public static readonly string DefaultKey = bBN4VDSnwgN;

        public ConstructorBuilder ConstructorBuilder;

        public BindingOptions(Emit.Generated.ProxyTypeBase owner, string name, ModifierFlags.ModifierFlags modifiers, ItemRegistry.ItemCollection attributes, Signatures.MethodSignature parameters, Context.SourceLocation location)
            : base(owner, null, modifiers, new MemberNames.CacheOptions(name, location), parameters, attributes)
        {
        }

        public Signatures.MethodSignature GetParameters()
        {
            return Parameters;
        }

        public new bool IsStatic()
        {
            return (modifiers & ModifierFlags.ModifierFlags.STATIC) != 0;
        }

        public override System.AttributeTargets GetAttributeTargets()
        {
            return System.AttributeTargets.Constructor;
        }

        public override void EmitMethodBody()
        {
            // The default constructor a class makes for itself runs its base class's parameterless
            // constructor; other constructors without a body (a delegate's) are the runtime's.
            if (Body == null && ContainingType.Kind == MemberKinds.TypeKind.Class && !IsStatic() && ContainingType.Owner != null)
            {
                ILGenerator generator = ConstructorBuilder.GetILGenerator();
                generator.Emit(OpCodes.Ldarg_0);
                generator.Emit(OpCodes.Call, GetBaseConstructor());
                generator.Emit(OpCodes.Ret);
            }
            else if (Body == null)
            {
                ConstructorBuilder.SetImplementationFlags(MethodImplAttributes.Runtime | MethodImplAttributes.Managed);
            }
            else
            {
                EmitBody();
            }
        }

        /// <summary>
        /// A declared constructor: its parameters are named, and its body is resolved and written;
        /// a class's instance constructor first runs its base class's parameterless constructor.
        /// </summary>
        private void EmitBody()
        {
            if (Parameters != null)
            {
                Parameters.DefineParameters(this, ConstructorBuilder);
            }
            Visitation.EmitContext context = new Visitation.EmitContext(this, Body, FindModule().GetStage().Void);
            if (!Body.Resolve(context, null))
            {
                return;
            }
            Body.VisitNode(default(Reachability.ExpressionNode));
            ILWriting.ILWriter writer = CreateBuilder(ConstructorBuilder.GetILGenerator(), CreateTreeBuilder());
            if (ContainingType.Kind == MemberKinds.TypeKind.Class && !IsStatic() && ContainingType.Owner != null)
            {
                writer.Emit(OpCodes.Ldarg_0);
                writer.Emit(OpCodes.Call, GetBaseConstructor());
            }
            // The static constructor runs the initializers of the static fields (a decimal
            // constant's) in declaration order.
            if (IsStatic() && ContainingType.GetInitializers() != null)
            {
                foreach (Pipeline.CompositeStage initializer in ContainingType.GetInitializers())
                {
                    if (initializer.Field.IsStatic() && initializer.Resolve(context) != null)
                    {
                        initializer.EmitStatement(writer);
                    }
                }
            }
            Body.Emit(writer);
            writer.MarkReturnLabel();
            writer.Emit(OpCodes.Ret);
        }

        /// <summary>
        /// The base class's parameterless instance constructor: a base class declared in the
        /// module has it among its members (its builder can't be asked for it).
        /// </summary>
        private ConstructorInfo GetBaseConstructor()
        {
            Emit.Generated.ProxyTypeBase declared = ContainingType.Owner.GetDefinition() as Emit.Generated.ProxyTypeBase;
            if (declared == null)
            {
                return ContainingType.Owner.GetSystemType().GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, System.Type.EmptyTypes, null);
            }
            foreach (MemberModel.CacheBackend member in declared.GetMembers())
            {
                BindingOptions constructor = member as BindingOptions;
                if (constructor != null && !constructor.IsStatic() && constructor.GetParameters().IsEmpty())
                {
                    return constructor.ConstructorBuilder;
                }
            }
            return null;
        }

        public override void Accept(App.Visitors.NodeVisitor visitor)
        {
            visitor.Visit(this);
        }

        public override void WriteDefinition(EmitSupport.EmitContext attribute, ModelMethods.AttributeBuilderSource constructor, byte[] data, AttributeEmission.AttributeRegistry registry)
        {
            ConstructorBuilder.SetCustomAttribute(constructor.GetConstructor(), data);
        }

        /// <summary>
        /// Defines the ConstructorBuilder with the attributes MarkSpecialName computes plus
        /// SpecialName and RTSpecialName.
        /// </summary>
        public override bool DefineBuilder()
        {
            if (!BindParameters() || !ShouldEmit() || !MarkSpecialName())
            {
                return false;
            }

            System.Type[] clrTypes = Parameters.GetSystemTypes();

            ConstructorBuilder = ContainingType.Builder.DefineConstructor(methodAttributes | MethodAttributes.SpecialName | MethodAttributes.RTSpecialName, CallingConventions.Standard, clrTypes);
            spec.SetInfo(ConstructorBuilder);
            spec.SetDeclaringType(ContainingType.Parent);
            spec.SetModifiers(modifiers);
            // Lookups of the type's constructors (new) find it in the type's member table.
            ContainingType.nXfeu6NeXF().U4y4lqZM1tn(spec);
            return true;
        }
    }
}
