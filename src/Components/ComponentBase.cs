/*
 * An access to a field: the field, and the instance it is read from or written to (none for a
 * static field). A field of a struct that is a tracked variable takes part in definite assignment.
 * It is a member node (Comparer), as a member lookup gives it.
 */
using System.Reflection.Emit;
using Checksums;
using Context;
using Data.Options;
using ILWriting;
using Generics;
using ExpressionModel;
using FlowAnalysis;

namespace Components
{
    public class ComponentBase : MemberExpressions.Comparer, AddressableValues.BoxingSite
    {
        private readonly ChecksumCalculator field;

        /// <summary>
        /// The instance the field is reached through; null for a static field.
        /// </summary>
        public Expression2 VjNfUrHync;

        /// <summary>
        /// The instance the field is reached through (VjNfUrHync under its plain name).
        /// </summary>
        public Expression2 Target
        {
            get { return VjNfUrHync; }
            set { VjNfUrHync = value; }
        }

        public ComponentBase(ChecksumCalculator field, SourceLocation location)
        {
            this.field = field;
            this.location = location;
        }

        /// <summary>
        /// A field known by its spec alone, as the globals of earlier evaluations are: it may have
        /// no declaration in this compilation.
        /// </summary>
        public ComponentBase(ModelFields.CallbackHandle spec, SourceLocation location)
        {
            this.spec = spec;
            field = spec.GetDefinition() as ChecksumCalculator;
            this.location = location;
        }

        private ModelFields.CallbackHandle spec;

        /// <summary>
        /// The spec of the field accessed; a node that learns its field late sets it before it
        /// resolves.
        /// </summary>
        public ModelFields.CallbackHandle HostLocator
        {
            get { return spec ?? (this.field == null ? null : this.field.GetFieldHandle()); }
            set { spec = value; }
        }

        private ModelTypes.TypeInfo FieldType()
        {
            return field != null ? field.GetMemberType() : spec.GetMemberType();
        }

        private System.Reflection.FieldInfo FieldInfo()
        {
            return field != null ? field.GetFieldInfo() : spec.GetInfo();
        }

        /// <summary>
        /// The declaration of the field being accessed.
        /// </summary>
        public ChecksumCalculator GetTarget()
        {
            return field;
        }

        /// <summary>
        /// The type that declares the field.
        /// </summary>
        public Emit.Generated.ProxyTypeBase GetOwner()
        {
            return field.ContainingType;
        }

        /// <summary>
        /// Whether the field is static, so no instance is needed.
        /// </summary>
        public bool HasNoInstance()
        {
            return VjNfUrHync == null;
        }

        /// <summary>
        /// An instance field named without an instance is reached through `this`.
        /// </summary>
        private void TakeThisAsInstance()
        {
            if (VjNfUrHync == null && field != null && !field.IsStatic())
                VjNfUrHync = new App.Symbols.BoundSymbol(location);
        }

        /// <summary>
        /// Prepares the field to be assigned: the instance it is reached through (`this` for an
        /// instance field named without one) is resolved.
        /// </summary>
        public Expression2 Prepare(OptionSet options, Expression2 value)
        {
            TakeThisAsInstance();
            if (VjNfUrHync != null)
                VjNfUrHync = VjNfUrHync.Resolve(options);
            Type = FieldType();
            return this;
        }

        /// <summary>
        /// Read access: the instance (`this` for an instance field named without one) is resolved
        /// and the access has the field's type; a constant gives its value instead.
        /// </summary>
        protected override Expression2 ResolveNode(OptionSet options)
        {
            // A declared constant (or enum member) is the value its holder resolves.
            ConstantFields.ValueHolder holder = spec as ConstantFields.ValueHolder;
            if (holder != null)
            {
                return holder.Resolve(options);
            }
            // An imported constant (a literal field has no storage to load) is its value.
            if (field == null && spec != null && spec.GetInfo() != null && spec.GetInfo().IsLiteral)
            {
                Dynamic.Conversion.ValueNode constant = Dynamic.Conversion.ValueNode.CreateTypedNode(FieldType(), spec.GetInfo().GetRawConstantValue(), location);
                if (constant != null)
                    return constant;
            }
            TakeThisAsInstance();
            if (VjNfUrHync != null)
            {
                VjNfUrHync = VjNfUrHync.Resolve(options);
                if (VjNfUrHync == null)
                    return null;
            }
            Type = FieldType();
            State = EmitState.Variable;
            return this;
        }

        /// <summary>
        /// As the target of an assignment (the last step of the assignment chain): Prepare.
        /// </summary>
        public override Expression2 Rewrite(OptionSet options, Expression2 value)
        {
            return Prepare(options, value);
        }

        /// <summary>
        /// Loads the field: the instance, if any, then ldfld; a static field with ldsfld.
        /// </summary>
        public override void Emit(ILWriter writer)
        {
            if (VjNfUrHync != null)
            {
                VjNfUrHync.Emit(writer);
                writer.Emit(OpCodes.Ldfld, FieldInfo());
                return;
            }
            writer.Emit(OpCodes.Ldsfld, FieldInfo());
        }

        /// <summary>
        /// Stores value in the field: the instance, if any, then the value, then the store. With
        /// leaveCopy the stored value is also left on the stack.
        /// </summary>
        public void EmitAccess(ILWriter writer, Expression2 value, bool leaveCopy, bool isCompound)
        {
            Expression2 instance = VjNfUrHync;
            if (instance != null)
            {
                EmitInstance(writer);
                // The value of a compound assignment reads the field again: through a copy of the
                // instance kept in a temporary, so that the instance is evaluated once.
                if (isCompound && !instance.Type.IsValueType())
                {
                    writer.Emit(OpCodes.Dup);
                    global::Binding.Binder copy = new global::Binding.Binder(instance.Type);
                    copy.Store(writer);
                    VjNfUrHync = copy;
                }
            }
            value.Emit(writer);
            VjNfUrHync = instance;
            if (leaveCopy)
            {
                writer.Emit(OpCodes.Dup);
                global::Binding.Binder temporary = new global::Binding.Binder(value.Type);
                temporary.Store(writer);
                writer.Emit(VjNfUrHync == null ? OpCodes.Stsfld : OpCodes.Stfld, FieldInfo());
                temporary.Emit(writer);
                return;
            }
            writer.Emit(VjNfUrHync == null ? OpCodes.Stsfld : OpCodes.Stfld, FieldInfo());
        }

        /// <summary>
        /// Loads the field, or with EmitFlags.Address its address: ldsflda for a static field,
        /// ldflda through the instance otherwise.
        /// </summary>
        public void EmitWithTarget(ILWriter writer, VarianceAndAddressFlags.EmitFlags flags)
        {
            if ((flags & VarianceAndAddressFlags.EmitFlags.Address) == 0)
            {
                Emit(writer);
                return;
            }
            if (VjNfUrHync == null)
            {
                writer.Emit(OpCodes.Ldsflda, FieldInfo());
                return;
            }
            EmitInstance(writer);
            writer.Emit(OpCodes.Ldflda, FieldInfo());
        }

        // The instance a store or an address goes through: a struct variable (a local, an array
        // element, a field) by its address, so that the field of the variable itself is reached.
        private void EmitInstance(ILWriter writer)
        {
            AddressableValues.BoxingSite site = VjNfUrHync as AddressableValues.BoxingSite;
            if (site != null && VjNfUrHync.Type != null && VjNfUrHync.Type.IsValueType())
                site.EmitWithTarget(writer, VarianceAndAddressFlags.EmitFlags.Address);
            else
                VjNfUrHync.Emit(writer);
        }

        /// <summary>
        /// Records in the flow analysis that the field has been assigned, when it is a field of a
        /// tracked struct variable.
        /// </summary>
        public void TrackAssignment(CanHandleContext context)
        {
            GenericParamRef variable = VjNfUrHync as GenericParamRef;
            if (variable == null || variable.GetSymbol() == null)
                return;
            context.MarkAssigned(variable.GetSymbol(), field);
        }

        // ---- the member-node view (Comparer) of a field access ----

        private ModelMembers.ArrayNode Member()
        {
            return HostLocator;
        }

        /// <summary>
        /// The kind of member, as messages name it (the member's kind).
        /// </summary>
        public override string Caption()
        {
            return Member().Kind.ToString();
        }

        /// <summary>
        /// Whether the field is static (reached without an instance).
        /// </summary>
        public override bool CanRead()
        {
            return field != null ? field.IsStatic() : spec.IsStatic();
        }

        public override bool CanWrite()
        {
            return !CanRead();
        }

        protected override ModelTypes.TypeInfo GetSourceInfo()
        {
            return Member().GetDeclaringType();
        }

        public override Expression2 Read(OptionSet a)
        {
            return VisitCallSite(a);
        }

        protected override Expression2 Materialize(OptionSet a)
        {
            return Resolve(a);
        }

        public override void Write(ILWriter a)
        {
            Emit(a);
        }

        public override string Identifier()
        {
            return Member().GetName();
        }

        /// <summary>
        /// A field access keeps no holder state.
        /// </summary>
        public override void SetState(OptionSet a, MemberExpressions.StateValue b)
        {
        }

        /// <summary>
        /// Type arguments written after a field's name are reported.
        /// </summary>
        public override void Register(OptionSet a, TypeArgumentLists.TypeGroup b)
        {
            Expression2.ReportTypeArgumentsMisused(a, Caption(), Identifier(), location);
        }

        /// <summary>
        /// Keeps a value written before an instance field as the instance it is reached through.
        /// </summary>
        public override MemberExpressions.Comparer Finish(OptionSet a, Expression2 instance, Expression2 original)
        {
            MemberExpressions.Comparer member = base.Finish(a, instance, original);
            if (member != null && TakesInstance(instance))
                VjNfUrHync = instance;
            return member;
        }

        /// <summary>
        /// The field read as a System.Linq.Expressions node: on the instance's node, or static.
        /// </summary>
        public override System.Linq.Expressions.Expression BuildMemberAccess(Flags.BitFlags flags)
        {
            return System.Linq.Expressions.Expression.Field(VjNfUrHync == null ? null : VjNfUrHync.MakeExpression(flags), FieldInfo());
        }
    }
}
