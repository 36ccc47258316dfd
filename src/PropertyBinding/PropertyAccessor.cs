/*
 * Models one property read or write during expression compilation: it resolves the property's
 * getter and setter, turns index parameters into an argument list, and emits IL or expression-tree
 * nodes for the access. RewriteNode runs first; it fills argumentList from the accessor parameters
 * and may redirect Owner to an overriding property. CanReplace may instead substitute a component
 * built from the backing field, and EmitAccess and EmitStore then defer to it. A qualifying getter
 * on a single-dimension array is emitted as ldlen instead of a call. EmitCallSite and EmitStore
 * keep definite-assignment state for struct properties that have a backing field.
 */
using System.Reflection.Emit;
using Accessors;
using App.Symbols;
using Arguments;
using ArrayTypeProxies;
using Ast;
using Binding;
using Bindings;
using BitSets;
using CallEmission;
using Checksums;
using CodeGeneration.Emit;
using TypeArgumentLists;
using Compilation;
using Components;
using Context;
using Data.Options;
using MemberKinds;
using Descriptors;
using ModelTypes;
using Diagnostics;
using ILWriting;
using MethodGroups;
using Flags;
using ModelProperties;
using Generics;
using Identifiers;
using OverloadResolution;
using Lookup;
using LookupModes;
using Messages;
using NameExpressions;
using Nodes;
using ExpressionModel;
using FlowAnalysis;

namespace PropertyBinding
{
    internal sealed partial class PropertyAccessor : PropertyAccessorBase<PropertyDefinition>
    {
        /// <summary>
        /// Index arguments built by RewriteNode or given through SetArgumentList; null when the
        /// property takes none. EmitAccess appends the assigned value to this same list.
        /// </summary>
        private NodeList argumentList;
        /// <summary>
        /// Set only by CanReplace; when non-null, EmitAccess and EmitStore hand their work to it
        /// and skip the setter call.
        /// </summary>
        private ComponentBase replacementComponent;

        protected override NodeList GetArgumentList()
        {
            return argumentList;
        }

        protected override void SetArgumentList(NodeList arguments)
        {
            argumentList = arguments;
        }

        protected override TypeInfo GetInstanceType()
        {
            return Member.GetDeclaringType();
        }

        public override string GetMemberName()
        {
            return Member.GetMemberName();
        }

        /// <summary>
        /// True only when the backing field is an IdentifierNode that has been resolved.
        /// </summary>
        public bool HasTargetMember()
        {
            var backingField = Member.GetBackingField() as IdentifierNode;
            return backingField != null && backingField.GetResolved() != null;
        }

        public override bool IsReadOnly()
        {
            return !IsWritable();
        }

        public override bool IsWritable()
        {
            return Member.CanWrite();
        }

        public override string GetLookupKey()
        {
            return StringTable.Get(19096);
        }

        public PropertyDefinition GetMemberInfo()
        {
            return Member;
        }

        /// <summary>
        /// Returns null when there is no member, or when the property cannot be written and Target
        /// is not a BoundSymbol. It also returns null when there are no arguments but the emitter
        /// scope has some: argumentList null and scope count 2 gives 0 != 2, so null. Otherwise it
        /// builds a getter call bound to Target.
        /// </summary>
        public override ExpressionNode BuildBinding(CodeEmit.ExpressionEmitter emitter)
        {
            if (Member == null)
            {
                return null;
            }
            if (!Member.CanWrite() && !(Target is BoundSymbol))
            {
                return null;
            }
            int count = argumentList == null ? 0 : argumentList.Count;
            if (count != emitter.Scope().Count() && count == 0)
            {
                return null;
            }
            ExpressionNode node = ExpressionNode.CreateCall(Member.Get, GetInstanceType(), Location);
            node.Target = Target;
            return node;
        }

        /// <summary>
        /// The member must be a PropertyDefinition, because the cast throws InvalidCastException
        /// for any other type. The getter and setter are copied from the definition.
        /// </summary>
        public static PropertyAccessor Create(object member, SourceLocation location)
        {
            var property = (PropertyDefinition)member;
            var accessor = new PropertyAccessor(property, location);
            accessor.SetGetter(property.Get);
            accessor.SetSetter(property.Set);
            return accessor;
        }

        public override Expression2 BuildArguments(OptionSet options)
        {
            if (IsBaseAccess())
            {
                CheckBaseAccess(options);
            }
            NodeList arguments;
            // The array-length form passes only the target to its call. The general form passes
            // the target, or a DiagnosticWriter when Target is null, followed by the getter.
            if (IsArrayLength())
            {
                arguments = new NodeList(1);
                arguments.Add(new ListItem(Target.BuildArguments(options)));
                return CreateCall(options, StringTable.Get(98590), arguments);
            }
            arguments = new NodeList(2);
            if (Target != null)
            {
                arguments.Add(new ListItem(Target.BuildArguments(options)));
            }
            else
            {
                arguments.Add(new ListItem(new DiagnosticWriter(Location)));
            }
            arguments.Add(new ListItem(new ArgumentEmitter(GetGetter(), Location)));
            return CreateCall(options, StringTable.Get(98616), arguments);
        }

        public Expression2 CreateExpression(OptionSet options)
        {
            // Resolve runs first so that GetSetter has a resolved setter to return.
            Resolve(options, null);
            return new ArgumentEmitter(GetSetter(), Location);
        }

        public override string GetTypeName()
        {
            return Member.GetTypeName();
        }

        public override System.Linq.Expressions.Expression BuildPropertyAccess(BitFlags flags, Expression2 value)
        {
            return System.Linq.Expressions.Expression.Property(Target == null ? null : Target.BuildMemberAccess(flags), (System.Reflection.MethodInfo)GetSetter().GetMethodInfo());
        }

        /// <summary>
        /// The Expression.Property overload that takes a MethodInfo finds the property from its
        /// accessor. The target is built recursively with the same flags.
        /// </summary>
        public override System.Linq.Expressions.Expression BuildMemberAccess(BitFlags flags)
        {
            return System.Linq.Expressions.Expression.Property(Target == null ? null : Target.BuildMemberAccess(flags), (System.Reflection.MethodInfo)GetGetter().GetMethodInfo());
        }

        private void ReportUnsupportedProperty(OptionSet options)
        {
            options.GetSiblingCursor().MarkReferenced(Member);
            options.GetSiblingCursor().Report(1546, Location, StringTable.Get(98636), GetTypeName());
        }

        /// <summary>
        /// All four conditions must hold: the declaring type code is Array, there is a getter, the
        /// name matches the table entry, and the target is a rank-1 ArrayTypeProxy.
        /// Multi-dimensional arrays fall through to an ordinary getter call, since ldlen applies
        /// only to single-dimension vectors.
        /// </summary>
        private bool IsArrayLength()
        {
            if (Member.GetDeclaringType().TypeCode() != FieldDescriptor.FieldTypeCode.Array)
            {
                return false;
            }
            if (!Member.HasGetter())
            {
                return false;
            }
            if (GetMemberName() != StringTable.Get(98758))
            {
                return false;
            }
            var arrayType = Target.Type as ArrayTypeProxy;
            if (arrayType == null)
            {
                return false;
            }
            return arrayType.GetRank() == 1;
        }

        public override void EmitGetter(ILWriter writer, bool leaveCopy)
        {
            if (!IsArrayLength())
            {
                base.EmitGetter(writer, leaveCopy);
                return;
            }
            // With an owner, a branch state records the current stack depth for the span of this
            // emission, and it is popped afterwards.
            if (HasOwner)
            {
                writer.PushBranch(new BranchState(Owner, writer.DefineLabel()));
            }
            EmitTarget(writer, false);
            writer.Emit(OpCodes.Ldlen);
            // ldlen yields a native unsigned int, so it is narrowed to int32 to match the property
            // type.
            writer.Emit(OpCodes.Conv_I4);
            if (HasOwner)
            {
                writer.PopBranch(Owner);
            }
        }

        public override void EmitAccess(ILWriter writer, Expression2 value, bool leaveCopy, bool isCompound)
        {
            if (replacementComponent != null)
            {
                replacementComponent.EmitAccess(writer, value, leaveCopy, false);
                return;
            }
            Binder temporary = null;
            NodeList arguments;
            // Compound path: the value is emitted first while IsStoring is set.
            if (isCompound && !(value is Annotation))
            {
                IsStoring = true;
                value.Emit(writer);
                // With KeepValue, the result goes into a temporary that becomes the only argument
                // and, with leaveCopy, also the ValueBinder. KeepValue is then cleared so a later
                // access does not store it again.
                if (KeepValue)
                {
                    temporary = new Binder(Type);
                    temporary.EmitStore(writer);
                    arguments = new NodeList(1);
                    arguments.Add(new ListItem(temporary));
                    if (leaveCopy)
                    {
                        ValueBinder = temporary;
                    }
                    KeepValue = false;
                }
                else
                {
                    // Without KeepValue, the value stays on the stack, so no argument list is
                    // built and the call is marked external. With leaveCopy, it is duplicated into
                    // ValueBinder first.
                    arguments = null;
                    if (leaveCopy)
                    {
                        writer.Emit(OpCodes.Dup);
                        ValueBinder = new Binder(Type);
                        ValueBinder.EmitStore(writer);
                    }
                }
            }
            else
            {
                // Plain assignment: the value is appended after any index arguments. With
                // leaveCopy, it is evaluated into ValueBinder first so it can be reloaded after
                // the setter returns.
                arguments = argumentList ?? new NodeList(1);
                if (leaveCopy)
                {
                    value.Emit(writer);
                    ValueBinder = new Binder(Type);
                    ValueBinder.EmitStore(writer);
                    arguments.Add(new ListItem(ValueBinder));
                }
                else
                {
                    arguments.Add(new ListItem(value));
                }
            }
            IsStoring = false;
            MethodCallEmitter call = default(MethodCallEmitter);
            call.receiver = Target;
            if (arguments == null)
            {
                call.isExternalCall = true;
            }
            if (IsBaseAccess())
            {
                call.tailPrefix = true;
            }
            // A caller that keeps the result gets a normal call; otherwise the tail form is used.
            if (leaveCopy)
            {
                call.Emit(writer, GetSetter(), arguments, Location);
            }
            else
            {
                call.EmitTail(writer, GetSetter(), arguments, Location);
            }
            // Reloads the saved value as the expression's result, then frees its slot. The
            // temporary is freed only after the call that consumed it.
            if (ValueBinder != null)
            {
                ValueBinder.EmitIl(writer);
                ValueBinder.Free(writer);
            }
            if (temporary != null)
            {
                temporary.Free(writer);
            }
        }

        /// <summary>
        /// For a property with a resolved backing field read through a symbol, this reports error
        /// 8079 and stops when the symbol is not yet assigned in the field's scope. For a
        /// struct-typed generic parameter reference, it stops without calling the base. When an
        /// owner exists, the assignment state is snapshotted before the base call and restored
        /// after, so the base's changes do not persist.
        /// </summary>
        public override void EmitCallSite(CanHandleContext context)
        {
            var backingField = Member.GetBackingField() as IdentifierNode;
            if (backingField != null && backingField.GetResolved() != null)
            {
                var reference = Target as GenericParamRef;
                if (reference != null)
                {
                    var symbol = reference.GetSymbol();
                    if (symbol != null && !context.IsAssigned(symbol, backingField.GetResolved().GetMemberName()))
                    {
                        context.GetDiagnostics().Report(8079, Location, StringTable.Get(98774), GetMemberName());
                        return;
                    }
                    if (TypeInfo.IsStructType(Target.Type) && Target is GenericParamRef)
                    {
                        return;
                    }
                }
            }
            BitVector saved = HasOwner ? context.Snapshot() : null;
            base.EmitCallSite(context);
            if (HasOwner)
            {
                context.Restore(saved);
            }
        }

        protected override Expression2 RewriteNode(OptionSet options, Expression2 value)
        {
            State = EmitState.Resolved;
            if (Member.RequiresAccessorCall())
            {
                ReportUnsupportedProperty(options);
            }
            RewriteTarget(options, value);
            // For an abstract or virtual property reached through a type other than its declaring
            // type, an overriding property is looked up on the target type, and its owner is used.
            if ((Member.GetModifiers() & (ModifierFlags.ModifierFlags.ABSTRACT | ModifierFlags.ModifierFlags.VIRTUAL)) != 0
                && !ReferenceEquals(Member.GetDeclaringType(), Target.Type))
            {
                var lookup = new MemberFilters.FieldAccess(Member.GetMemberName(), 0, TypeKind.Property, null, null);
                var overriding = MemberTables.BindingContext.Lookup(Target.Type, lookup, BindingMode.Overrides) as PropertyDefinition;
                if (overriding != null)
                {
                    Owner = overriding.GetOwner();
                }
            }
            this.Bind<PropertyDefinition>(options, Member);
            // Getter parameters all become index arguments. Otherwise the setter's parameters are
            // used without the last one, which is the assigned value: a setter (int i, string s, T
            // value) yields two arguments.
            if (Member.HasGetter() && !Member.Get.GetParameters().IsEmpty())
            {
                var parameters = Member.Get.GetParameters();
                argumentList = new NodeList(parameters.Count());
                for (int i = 0; i < parameters.Count(); i++)
                {
                    argumentList.Add(new ListItem(CollectionNode.CreateParameter(options, parameters.GetNames()[i], parameters.GetTypes()[i].Resolve(), Location)));
                }
                return this;
            }
            if (Member.HasSetter() && Member.Set.GetParameters().Count() > 1)
            {
                var parameters = Member.Set.GetParameters();
                argumentList = new NodeList(parameters.Count() - 1);
                for (int i = 0; i < parameters.Count() - 1; i++)
                {
                    argumentList.Add(new ListItem(CollectionNode.CreateParameter(options, parameters.GetNames()[i], parameters.GetTypes()[i].Resolve(), Location)));
                }
            }
            return this;
        }

        /// <summary>
        /// Replacement is considered only inside a constructor.
        /// </summary>
        protected override bool CanReplace(OptionSet options, Expression2 value)
        {
            if (!options.HasAll(OptionSet.OptionFlags.InConstructor))
            {
                return false;
            }
            var backingField = Member.GetBackingField() as IdentifierNode;
            // A backing field that is missing or comes from a registry with a different root is
            // replaced by the one from a declared-only lookup in the current document range. The
            // method fails if that lookup finds nothing.
            if (backingField == null || !ReferenceEquals(backingField.Registry.GetRoot(), options.GetStringTable().ModuleRegistry.GetRoot()))
            {
                var declared = MemberTables.BindingContext.Lookup(options.GetDocumentRange(), MemberFilters.FieldAccess.Property(Member.GetMemberName(), Member.GetOwner()), BindingMode.DeclaredOnly) as PropertyDefinition;
                if (declared == null)
                {
                    return false;
                }
                backingField = (IdentifierNode)declared.GetBackingField();
                if (backingField == null)
                {
                    return false;
                }
            }
            var resolved = backingField.GetResolved();
            if (resolved == null)
            {
                return false;
            }
            // The closed state of the options and of the resolved field must match. When they are
            // open, the target must be a BoundSymbol that is not an ExpressionEmitter.
            if (options.IsClosed() != resolved.IsClosed())
            {
                return false;
            }
            if (!resolved.IsClosed())
            {
                if (!(Target is BoundSymbol))
                {
                    return false;
                }
                if (Target is Emit.Expressions.ExpressionEmitter)
                {
                    return false;
                }
            }
            // The component is prepared with the assigned value here, so EmitAccess can emit it
            // later without this accessor's setter.
            replacementComponent = new ComponentBase((ChecksumCalculator)backingField.GetResolved(), Location);
            replacementComponent.Prepare(options, value);
            return true;
        }

        public override void EmitValue(OptionSet options, AccessSite site)
        {
            // Inaccessibility is reported, but the member is still marked used either way.
            if (!Member.IsAccessible(options))
            {
                Expression2.ReportInaccessible(options, Member.GetTypeName(), site.GetLocation());
            }
            Member.MarkUsed(options, site.GetLocation());
        }

        /// <summary>
        /// Counterpart to EmitCallSite: it marks a symbol-referenced struct as assigned in the
        /// backing field's scope. Nothing is marked when any precondition fails.
        /// </summary>
        public void EmitStore(CanHandleContext context)
        {
            if (replacementComponent != null)
            {
                replacementComponent.TrackAssignment(context);
                return;
            }
            if (!HasTargetMember())
            {
                return;
            }
            var backingField = Member.GetBackingField() as IdentifierNode;
            if (backingField == null || backingField.GetResolved() == null)
            {
                return;
            }
            if (!Member.GetDeclaringType().IsStruct())
            {
                return;
            }
            var reference = Target as GenericParamRef;
            if (reference == null || reference.GetSymbol() == null)
            {
                return;
            }
            context.MarkAssigned(reference.GetSymbol(), backingField.GetResolved().GetMemberName());
        }

        /// <summary>
        /// A property is never valid in a name position, so this always reports an error.
        /// </summary>
        public override void EmitName(OptionSet options, TypeGroup group)
        {
            Expression2.ReportInvalidName(options, StringTable.Get(19096), GetTypeName(), Location);
        }
    }
}
