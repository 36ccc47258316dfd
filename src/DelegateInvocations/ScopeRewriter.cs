/*
 * Rewrites a call made through a target's scope into a call on the method found for the target's
 * type, and emits its IL, optionally inside a branch. VisitNode must run first: it resolves
 * scopeSource, binds the arguments and sets the result type that Emit, EmitSuffix and
 * BuildExpression rely on. When isWrapped is set, the result type is wrapped and each emission is
 * enclosed in a pushed branch state.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using ILWriting;
using OverloadResolution;
using ExpressionModel;
using Bindings;
namespace DelegateInvocations
{
    internal partial class ScopeRewriter : StatementExpressions.BaseHandler
    {
        private readonly ExpressionModel.Expression2 target;
        private readonly bool isWrapped;
        /// <summary>
        /// Null when there are no arguments; VisitNode can replace it through the by-ref binding
        /// call.
        /// </summary>
        private Compilation.NodeList arguments;
        private ModelMethods.AttributeBuilderSource scopeSource;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool HasPendingWork()
        {
            return target.HasPendingWork() || (arguments != null && arguments.AnyItemMatches());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override ExpressionModel.Expression2 VisitCallSite(Data.Options.OptionSet options)
        {
            // The rewritten target is appended after the existing arguments and passed to a named
            // helper call.
            Compilation.NodeList rewritten = Compilation.NodeList.Append(options, arguments, new ExpressionModel.Expression2[]
            {
                target.VisitCallSite(options),
            });
            return CreateCall(options, Messages.StringTable.Get(40266), rewritten);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void EmitPrefix(FlowAnalysis.CanHandleContext context)
        {
            target.EmitPrefix(context);
            if (arguments != null)
                arguments.EmitItems(context, null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override ExpressionModel.Expression2 VisitNode(Data.Options.OptionSet options)
        {
            ModelTypes.TypeInfo targetType = target.Type;
            if (targetType == null)
                return null;
            scopeSource = Generated.Proxies.SecuredProxyType.InvokeNamedMember(targetType);
            // The collection holds a single candidate, so the arguments must fit scopeSource or
            // the node fails, unless the collection allows missing arguments.
            CollectionNode collection = new CollectionNode(new ModelMembers.ArrayNode[]
            {
                scopeSource,
            }, CollectionNode.ResolutionFlags.DelegateInvoke, location);
            if (collection.BindArguments<ModelMethods.AttributeBuilderSource>(options, ref arguments) == null && !collection.AllowsMissing())
                return null;
            resultType = scopeSource.GetReturnType();
            if (isWrapped)
                resultType = WrapType(options, resultType);
            state = EmitState.Prepared;
            return this;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Emit(ILWriter writer)
        {
            if (isWrapped)
                writer.PushBranch(new CodeGeneration.Emit.BranchState(resultType, writer.DefineLabel()));
            CallEmission.MethodCallEmitter emitter = default(CallEmission.MethodCallEmitter);
            emitter.receiver = target;
            emitter.Emit(writer, scopeSource, arguments, location);
            if (isWrapped)
                writer.PopBranch(resultType.IsValueType() && ((object)resultType) != ((object)scopeSource.GetReturnType()) ? resultType : null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void EmitSuffix(ILWriter writer)
        {
            if (isWrapped)
            {
                CodeGeneration.Emit.BranchState branch = new CodeGeneration.Emit.BranchState(resultType, writer.DefineLabel());
                // Unlike in Emit, the suffix branch is enabled before it is pushed, and it is
                // always popped with null.
                branch.SetEnabled(true);
                writer.PushBranch(branch);
            }
            CallEmission.MethodCallEmitter emitter = default(CallEmission.MethodCallEmitter);
            emitter.receiver = target;
            emitter.EmitTail(writer, scopeSource, arguments, location);
            if (isWrapped)
                writer.PopBranch(null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Expression BuildExpression(Flags.BitFlags flags)
        {
            return BindingNode.Build(flags, target, scopeSource, arguments);
        }
    }
}
