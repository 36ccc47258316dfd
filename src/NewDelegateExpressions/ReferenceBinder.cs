/*
 * Turns a reference to exactly one member into a callable slot before the base emitter prepares
 * the call. Member binders outside reference mode are resolved and prepared directly, and existing
 * expression nodes become the slot unchanged. Other targets are wrapped in a new slot built from
 * their type's named-member invoker, with dynamic targets first resolved through a cache.
 */
using System;
using System.Linq;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using AccessModes;
using Modes;
namespace NewDelegateExpressions
{
    internal class ReferenceBinder : DelegateCreation.MethodEmitterBase
    {
        public Compilation.NodeList boundMember;

        /// <summary>
        /// A delegate of the given type made from its single argument (a method group, a lambda
        /// or another delegate), at location.
        /// </summary>
        public ReferenceBinder(ModelTypes.TypeInfo type, Compilation.NodeList arguments, Context.SourceLocation location)
        {
            this.type = type;
            boundMember = arguments;
            this.location = location;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override ExpressionModel.Expression2 PrepareCall(Data.Options.OptionSet options)
        {
            // A missing list, zero members or several members all report error 149 and abort
            // preparation.
            if (boundMember == null || boundMember.Count != 1)
            {
                options.GetSiblingCursor().ReportError(149, location, Messages.StringTable.Get(75254));
                return null;
            }
            Ast.ListItem item = boundMember[0];
            if (!item.TryBind(options))
                return null;
            ExpressionModel.Expression2 target = item.Expr;
            Binding.MemberBinder binder = (object)target as Binding.MemberBinder;
            if (binder != null && options.GetCursor().GetScope().GetFrame().Mode != AccessMode.Reference)
            {
                target = binder.ResolveInternal(options, resultType);
                if (target == null)
                    return null;
                return target.Resolve(options);
            }
            slot = (object)target as MethodGroups.ExpressionNode;
            if (slot != null)
                return base.PrepareCall(options);
            if (target.Type.TypeCode() == FieldDescriptor.FieldTypeCode.Dynamic)
            {
                target = BindingSupport.ExpressionBuilder.ResolveWithCache(options, target, resultType, location);
            }
            else if (!target.Type.CanWrap())
            {
                // A type that cannot be wrapped is emitted as an address load, and no call is
                // prepared.
                target.EmitLoad(options, EmitMode.Address, location);
                return null;
            }
            slot = new MethodGroups.ExpressionNode(Generated.Proxies.SecuredProxyType.InvokeNamedMember(target.Type), target.Type, location);
            slot.Target = target;
            return base.PrepareCall(options);
        }
    }
}
