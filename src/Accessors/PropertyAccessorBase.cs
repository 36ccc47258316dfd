/*
 * Base of property and indexer access expressions: the member being accessed, the instance it is
 * reached through (Target), the getter and setter of the member, and the state of a compound
 * assignment (the value kept in a temporary, whether the access is storing). Subclasses supply the
 * argument list and the member-specific parts of resolution and emission.
 */
using CallEmission;
using Compilation;
using Context;
using Data.Options;
using ModelTypes;
using Flags;
using ILWriting;
using ModelProperties;
using LookupModes;
using ModelMethods;
using ModelMembers;
using ExpressionModel;
using FlowAnalysis;

namespace Accessors
{
    public abstract class PropertyAccessorBase<T> : MemberExpressions.Comparer where T : PropertyDefinition
    {
        protected T Member;

        /// <summary>
        /// The instance the member is reached through; null for a static member.
        /// </summary>
        public Expression2 Target;

        /// <summary>
        /// The type the access gives, which an overriding member may narrow.
        /// </summary>
        protected TypeInfo Owner;

        /// <summary>
        /// Whether the access sits in a conditional access whose owner state must be kept on the
        /// writer while it is emitted.
        /// </summary>
        protected bool HasOwner;

        /// <summary>
        /// The temporary that keeps the assigned value of a compound assignment.
        /// </summary>
        protected global::Binding.Binder ValueBinder;
        protected bool KeepValue;
        protected bool IsStoring;

        private AttributeBuilderSource getter;
        private AttributeBuilderSource setter;

        protected PropertyAccessorBase(T member, SourceLocation location)
        {
            Member = member;
            this.location = location;
        }

        // ---- the member-expression view (Comparer) of a property access ----

        /// <summary>
        /// The kind of member, as messages name it.
        /// </summary>
        public override string Caption()
        {
            return Member.Kind.ToString();
        }

        /// <summary>
        /// Whether the property is static (reached without an instance).
        /// </summary>
        public override bool CanRead()
        {
            return Member.IsStatic();
        }

        /// <summary>
        /// Whether the property is an instance property; the opposite of CanRead.
        /// </summary>
        public override bool CanWrite()
        {
            return !CanRead();
        }

        protected override TypeInfo GetSourceInfo()
        {
            return Member.GetDeclaringType();
        }

        /// <summary>
        /// The expression-tree form of the access.
        /// </summary>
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
            return GetMemberName();
        }

        /// <summary>
        /// A property access keeps no holder state, so there is nothing to hand the state to.
        /// </summary>
        public override void SetState(OptionSet a, MemberExpressions.StateValue b)
        {
        }

        /// <summary>
        /// Type arguments written after the name: EmitName reports what they mean here.
        /// </summary>
        public override void Register(OptionSet a, TypeArgumentLists.TypeGroup b)
        {
            EmitName(a, b);
        }

        public Expression2 VjNfUrHync
        {
            get { return Target; }
        }

        public AttributeBuilderSource GetGetter()
        {
            return getter;
        }

        public void SetGetter(AttributeBuilderSource value)
        {
            getter = value;
        }

        public AttributeBuilderSource GetSetter()
        {
            return setter;
        }

        public void SetSetter(AttributeBuilderSource value)
        {
            setter = value;
        }

        /// <summary>
        /// Chooses the accessor a name lookup settled on for reading (SetGetter by its lookup name).
        /// </summary>
        public void SelectGetter(AttributeBuilderSource value)
        {
            getter = value;
        }

        /// <summary>
        /// Chooses the accessor a name lookup settled on for writing.
        /// </summary>
        public void SelectSetter(AttributeBuilderSource value)
        {
            setter = value;
        }

        /// <summary>
        /// Checks that the member can be used as it is reached: an instance member needs an
        /// instance, so a static access to it is dropped to the member's own static form only when
        /// the member is static. The access gets the type Owner names (the property's type, or the
        /// getter's return type when the property has none recorded, unless an overriding member
        /// set it).
        /// </summary>
        protected void Bind<TMember>(OptionSet options, TMember member) where TMember : ArrayNode
        {
            if (member.IsStatic())
                Target = null;
            if (Owner == null)
                Owner = Member.GetOwner() ?? (Member.HasGetter() ? Member.Get.GetReturnType() : null);
            Type = Owner;
        }

        /// <summary>
        /// The flow analysis of an access looks at the instance it is reached through.
        /// </summary>
        public virtual void EmitCallSite(CanHandleContext context)
        {
            if (Target != null)
                Target.Analyze(context);
        }

        /// <summary>
        /// Set when the member is reached through base, so its accessors are called without a
        /// virtual dispatch.
        /// </summary>
        protected bool BaseAccess;

        protected bool IsBaseAccess()
        {
            return BaseAccess;
        }

        /// <summary>
        /// An expression tree cannot hold a base access: the error (831) is reported at the
        /// access, and the tree is built on.
        /// </summary>
        protected void CheckBaseAccess(OptionSet options)
        {
            options.GetSiblingCursor().Error(831, GetLocation(), string.Empty);
        }

        /// <summary>
        /// Resolves the instance the member is reached through, for reading, or for writing value.
        /// </summary>
        protected void RewriteTarget(OptionSet options, Expression2 value)
        {
            if (Target != null)
                Target = Target.Resolve(options);
        }

        /// <summary>
        /// Emits the instance; with leaveCopy a copy of it stays on the stack for a later store.
        /// </summary>
        protected void EmitTarget(ILWriter writer, bool leaveCopy)
        {
            if (Target == null)
                return;
            Target.Emit(writer);
            if (leaveCopy)
                writer.Emit(System.Reflection.Emit.OpCodes.Dup);
        }

        /// <summary>
        /// Reads the property: the getter is called on the instance with the arguments. With
        /// leaveCopy the value is duplicated so a copy stays on the stack after a later use. The
        /// read within a compound assignment (IsStoring) keeps a copy of the instance below the
        /// value for the setter that follows.
        /// </summary>
        public virtual void EmitGetter(ILWriter writer, bool leaveCopy)
        {
            MethodCallEmitter call = default(MethodCallEmitter);
            call.receiver = Target;
            call.needsResult = IsStoring;
            call.tailPrefix = IsBaseAccess();
            call.Emit(writer, GetGetter(), GetArgumentList(), location);
            if (leaveCopy)
                writer.Emit(System.Reflection.Emit.OpCodes.Dup);
        }

        /// <summary>
        /// Writes value to the property; with leaveCopy the written value is also the result, and
        /// isCompound marks an assignment whose value reads the property first.
        /// </summary>
        public abstract void EmitAccess(ILWriter writer, Expression2 value, bool leaveCopy, bool isCompound);

        /// <summary>
        /// The expression-tree node that assigns value to the property.
        /// </summary>
        public abstract System.Linq.Expressions.Expression BuildPropertyAccess(BitFlags flags, Expression2 value);

        public abstract string GetMemberName();

        /// <summary>
        /// Type arguments were written after the member's name; the subclass reports what that
        /// means for its kind of member.
        /// </summary>
        public abstract void EmitName(OptionSet options, TypeArgumentLists.TypeGroup group);

        protected abstract NodeList GetArgumentList();

        protected abstract void SetArgumentList(NodeList arguments);

        protected abstract TypeInfo GetInstanceType();

        public abstract bool IsReadOnly();

        public abstract bool IsWritable();

        public abstract override string GetLookupKey();

        /// <summary>
        /// Whether the access can be replaced by something cheaper, such as its backing field, when
        /// value is assigned.
        /// </summary>
        protected abstract bool CanReplace(OptionSet options, Expression2 value);

        /// <summary>
        /// Checks and records the use of the member at the given site.
        /// </summary>
        public abstract void EmitValue(OptionSet options, AccessSite site);

        /// <summary>
        /// Keeps a value written before an instance property as the instance it is reached through.
        /// </summary>
        public override MemberExpressions.Comparer Finish(OptionSet a, Expression2 instance, Expression2 original)
        {
            MemberExpressions.Comparer member = base.Finish(a, instance, original);
            if (member != null && TakesInstance(instance))
                Target = instance;
            return member;
        }

        /// <summary>
        /// Binding the access (for reading or as an assignment target): an instance property
        /// named without an instance is reached through this.
        /// </summary>
        protected override Expression2 NhRaqjhvliq(OptionSet options, Expression2 value)
        {
            if (Target == null && !Member.IsStatic())
                Target = new App.Symbols.BoundSymbol(location);
            return base.NhRaqjhvliq(options, value);
        }

        /// <summary>
        /// Read access: the access is bound as an assignment target is (the instance resolved, the
        /// type and index arguments taken), and then needs a getter (154 when the property has none).
        /// </summary>
        protected override Expression2 ResolveNode(OptionSet options)
        {
            if (Resolve(options, (Expression2)null) == null)
                return null;
            if (GetGetter() == null)
            {
                RegisterNode(options, Caption(), GetMemberName(), location);
                return null;
            }
            State = EmitState.Value;
            return this;
        }

        /// <summary>
        /// Loads the property's value (the getter called on the instance).
        /// </summary>
        public override void Emit(ILWriter writer)
        {
            EmitGetter(writer, false);
        }
    }
}
