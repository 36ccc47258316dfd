/*
 * A call: a target expression and its argument list, also usable as a statement. Resolving it resolves the target; a method
 * group picks its overload against the arguments, and a dynamic target gives a dynamic call.
 */
using Compilation;
using Data.Options;
using ExpressionModel;

namespace Bindings
{
    public class BindingNode : StatementExpressions.BaseHandler
    {
        /// <summary>
        /// The expression being called, as written.
        /// </summary>
        protected Expression2 target;

        /// <summary>
        /// The arguments; overload resolution may replace the list.
        /// </summary>
        protected NodeList argumentList;

        /// <summary>
        /// The method group the target resolved to; null until then.
        /// </summary>
        protected MethodGroups.ExpressionNode methodGroup;

        public BindingNode(Expression2 target, NodeList arguments)
        {
            this.target = target;
            argumentList = arguments;
            location = target == null ? location : target.GetLocation();
        }

        /// <summary>
        /// Picks the overload of the method group for the arguments.
        /// </summary>
        protected virtual MethodGroups.ExpressionNode ResolveOverload(OptionSet options)
        {
            return methodGroup.RewriteNode(options, ref argumentList, null, OverloadResolution.CollectionNode.ResolutionFlags.None);
        }

        /// <summary>
        /// Resolves the call: the target (a name is looked up as something that can be invoked),
        /// then the arguments. A dynamic target, or a method group or delegate called with a
        /// dynamic argument, gives a dynamic call; a delegate value gives a call of its Invoke
        /// method; a method group picks its overload and the call has that method's return type.
        /// </summary>
        protected override Expression2 ResolveNode(OptionSet options)
        {
            Expression2 member;
            NameExpressions.NamedNode name = target as NameExpressions.NamedNode;
            if (name != null)
            {
                member = name.Resolve(options, ExpressionFlags.Silent | ExpressionFlags.Standalone);
                // The name-of operator is bound over the arguments rather than called.
                IL.Resolution.ConstantResolver nameOf = member as IL.Resolution.ConstantResolver;
                if (nameOf != null)
                    return nameOf.Bind(options, argumentList);
                if (member != null)
                    member = member.Resolve(options);
            }
            else
            {
                member = target.Resolve(options);
            }
            if (member == null)
                return null;
            bool dynamicArgument = false;
            if (argumentList != null)
                argumentList.ValidateTypes(options, out dynamicArgument);
            ModelTypes.TypeInfo memberType = member.Type;
            if (memberType != null && memberType.IsDynamic())
                return NhRaqjhvliq(options, member);
            methodGroup = member as MethodGroups.ExpressionNode;
            if (methodGroup == null)
            {
                if (memberType == null || !memberType.IsDelegate())
                {
                    // A name whose lookup failed has been reported already (the shared error operand).
                    if (!(member is Emit.Operands.Identity.IdentityOperand))
                        ReportNotInvocable(options, member.Describe(), location);
                    return null;
                }
                Expression2 invoke = new DelegateInvocations.ScopeRewriter(member, argumentList, false, location).Resolve(options);
                if (invoke == null || !dynamicArgument)
                    return invoke;
                return NhRaqjhvliq(options, member);
            }
            methodGroup = ResolveOverload(options);
            if (methodGroup == null)
                return null;
            if (dynamicArgument)
                return NhRaqjhvliq(options, member);
            ModelMethods.AttributeBuilderSource method = methodGroup.GetBestCandidate();
            if (CheckSpecialMethod(options, method, location))
                return null;
            type = method.GetReturnType();
            state = EmitState.Value;
            return this;
        }

        public override void Emit(ILWriting.ILWriter writer)
        {
            methodGroup.EmitCall(writer, argumentList, false);
        }

        // As a statement the call leaves nothing on the stack.
        public override void EmitStatement(ILWriting.ILWriter writer)
        {
            methodGroup.EmitCall(writer, argumentList, true);
        }

        public override void EmitDiscard(ILWriting.ILWriter writer)
        {
            EmitStatement(writer);
        }

        public override void Analyze(FlowAnalysis.CanHandleContext context)
        {
            if (methodGroup != null && methodGroup.Instance != null)
                methodGroup.Instance.Analyze(context);
            if (argumentList != null)
                argumentList.EmitItems(context, null);
        }

        // The expression-tree form: a call of the chosen method on the instance (null for a static
        // method) with the arguments.
        public override Expression2 VisitCallSite(OptionSet options)
        {
            ModelMethods.AttributeBuilderSource method = methodGroup.GetBestCandidate();
            Expression2 instance = method.IsStatic() || methodGroup.Instance == null ? new Diagnostics.DiagnosticWriter(location) : methodGroup.Instance.VisitCallSite(options);
            NodeList arguments = NodeList.CreateBound(options, argumentList, instance, new ArgumentEmitter(method, location));
            return CreateMemberCall(options, Messages.StringTable.Get(103152), arguments);
        }

        public override System.Linq.Expressions.Expression BuildExpression(Flags.BitFlags flags)
        {
            return Build(flags, methodGroup.Instance, methodGroup.GetBestCandidate(), argumentList);
        }

        /// <summary>
        /// Builds the call when the target or an argument is dynamic: a call bound at run time by
        /// name (or an invocation of the value) with the receiver as the first argument: the
        /// instance of a method group, its type (for a static method) or this; the target value
        /// itself when it is not a method group. A base call cannot be bound at run time.
        /// </summary>
        protected virtual Expression2 NhRaqjhvliq(OptionSet options, Expression2 resolvedTarget)
        {
            NodeList arguments = argumentList ?? new NodeList(1);
            Expression2 receiver;
            if (methodGroup == null)
            {
                receiver = resolvedTarget;
                target = null;
            }
            else if (methodGroup.IsNonVirtual())
            {
                options.GetSiblingCursor().Error(1971, location, "{0}", methodGroup.Name());
                return null;
            }
            else if (methodGroup.Instance != null)
            {
                receiver = methodGroup.Instance;
            }
            else
            {
                receiver = new ArgumentWrappers.ArgumentWrapper(methodGroup.DeclaringType, location).Resolve(options);
            }
            arguments.InsertAt(0, new Ast.ListItem(receiver));
            return new Rendering.SequenceBuilder(target as NameExpressions.NamedNode, arguments, false, location).Resolve(options);
        }

        /// <summary>
        /// The expression tree of a call of method on instance (null for a static method) with the
        /// arguments.
        /// </summary>
        public static System.Linq.Expressions.Expression Build(Flags.BitFlags flags, Expression2 instance, ModelMethods.AttributeBuilderSource method, NodeList arguments)
        {
            System.Linq.Expressions.Expression instanceExpression = instance == null ? null : instance.MakeExpression(flags);
            return System.Linq.Expressions.Expression.Call(instanceExpression, method.GetMethodInfo(), NodeList.ToExpressionArray(arguments, flags));
        }

        /// <summary>
        /// An accessor or operator may not be called by name: such a method gets error 571 and
        /// the result is true; any other method passes with false.
        /// </summary>
        public static bool CheckSpecialMethod(OptionSet options, ModelMethods.AttributeBuilderSource method, Context.SourceLocation location)
        {
            if (!method.IsAccessor())
                return false;
            options.GetSiblingCursor().Error(571, location, "{0}", method.GetName());
            return true;
        }
    }
}
