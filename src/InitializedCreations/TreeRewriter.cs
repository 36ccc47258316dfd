/*
 * Resolves a call, then binds a trailing expression list whose base is redirected to the call's
 * already-emitted value, so the call runs once while later members read that value. ResolveTarget
 * installs a PassthroughNode as options.Sink while inner binds, and restores the previous sink
 * afterwards. EmitSegmentCore stores the call's emitted site in emitted, which PassthroughNode
 * forwards to when inner is emitted after it; EmitWithContext does the same for a value created
 * by the base (newobj or in place). CanEmit chooses between plain base emission and
 * emission through a temporary of ResultType.
 */
using App.Nodes;
using App.Visitors;
using CodeWrapping;
using Compilation;
using Data.Options;
using Flags;
using QueryExpressions;
using ILWriting;
using VarianceAndAddressFlags;
using AddressableValues;

namespace InitializedCreations
{
    public class TreeRewriter : CallEmitter
    {
        /// <summary>
        /// Deep-cloned in CopyStateTo so a clone never shares its chain with the original.
        /// </summary>
        private ExpressionList inner;
        /// <summary>
        /// Set by EmitSegmentCore and EmitWithContext, and PassthroughNode reads it, so inner must be
        /// emitted after the base call.
        /// </summary>
        private BoxingSite emitted;
        private Annotation annotation;

        public TreeRewriter(ExpressionModel.Expression2 resolved, NodeList arguments, ExpressionList inner, Context.SourceLocation location) : base(resolved, arguments, location) { this.inner = inner; }

        public ExpressionList Operand()
        {
            return inner;
        }

        protected override void CopyStateTo(TreeCloning.CloneContext context, ExpressionModel.Expression2 target)
        {
            base.CopyStateTo(context, target);
            ((TreeRewriter)target).inner = (ExpressionList)inner.Clone(context);
        }

        public override bool HasResolvedInner()
        {
            return base.HasResolvedInner() || inner.HasMatch();
        }

        public override ExpressionModel.Expression2 ResolveCall(OptionSet options)
        {
            // Capacity two: the base call, plus the resolved chain when inner is non-empty.
            NodeList items = new NodeList(2);
            items.Add(new Ast.ListItem(base.ResolveCall(options)));

            if (!inner.IsEmpty())
            {
                items.Add(new Ast.ListItem(inner.ResolveChildren(options, inner.IsMatched())));
            }

            // Whether inner is matched selects the message passed to CreateCall along with both
            // items.
            return CreateCall(options, inner.IsMatched() ? Messages.StringTable.Get(123390) : Messages.StringTable.Get(123366), items);
        }

        public override ExpressionModel.Expression2 ResolveTarget(OptionSet options)
        {
            ExpressionModel.Expression2 resolved = base.ResolveTarget(options);

            // With no result type there is nothing to bind the chain against, so resolution
            // returns null.
            if (ResultType == null)
            {
                return null;
            }

            if (ResultType.IsRestricted())
            {
                // The error is reported, but binding of the chain still proceeds.
                options.GetSiblingCursor().Report(1958, Operand().GetLocation(), Messages.StringTable.Get(123410));
            }

            ExpressionModel.Expression2 previousSink = options.Sink;
            options.Sink = new PassthroughNode(this);

            // The flag scope is disposed in a finally block, so the NestedResolve flag is popped
            // even if Bind throws.
            OptionSet.FlagScope scope = options.PushFlags(OptionSet.OptionFlags.NestedResolve, false);
            try
            {
                inner.Bind(options);
            }
            finally
            {
                scope.Dispose();
            }

            options.Sink = previousSink;

            // Only an Annotation result keeps this node in the tree; any other result replaces it.
            annotation = resolved as Annotation;
            if (annotation == null)
            {
                return resolved;
            }

            return this;
        }

        public override void EmitBody(ILWriter writer)
        {
            if (CanEmit(writer))
            {
                base.EmitBody(writer);
                return;
            }

            // Reached only for a value-type result with several chained members, a discarded
            // result and a matched chain; if EmitWithContext returns false, the temporary is
            // traversed instead.
            TraversalNode temp = writer.DeclareTemp(ResultType, false);
            if (!EmitWithContext(writer, temp))
            {
                temp.Traverse(writer);
            }
        }

        public override bool CanEmit(ILWriter writer)
        {
            // Example: no target method, a value-type result, two children, ResultDiscarded set
            // and inner matched falls through every check and returns false, selecting the
            // temporary path.
            if (TargetMethod != null)
            {
                return true;
            }

            if (!ModelTypes.TypeInfo.IsValueType(ResultType))
            {
                return true;
            }

            if (inner.Children().Count <= 1)
            {
                return true;
            }

            if (!writer.HasFlag(BitFlags.EmitFlag.ResultDiscarded))
            {
                return true;
            }

            return !inner.HasMatch();
        }

        protected override BoxingSite EmitSegmentCore(ILWriter writer, EmitFlags flags)
        {
            // The base call is emitted first so emitted is set before inner runs.
            emitted = base.EmitSegmentCore(writer, flags);

            if (!inner.IsEmpty())
            {
                inner.Accept(writer);
            }

            return emitted;
        }

        public override bool EmitWithContext(ILWriter writer, BoxingSite site)
        {
            // The object is created by the base, kept (in a temporary when it was left on the
            // stack, else in site) as emitted for inner's member assignments, then left as the value.
            bool onStack = base.EmitWithContext(writer, site);
            if (inner.IsEmpty())
            {
                return onStack;
            }
            Binding.Binder temporary = onStack ? new Binding.Binder(ResultType) : null;
            if (onStack)
            {
                temporary.Store(writer);
            }
            emitted = onStack ? temporary : site;
            inner.Accept(writer);
            if (onStack)
            {
                temporary.Emit(writer);
            }
            return onStack;
        }

        public override void PrepareEmit(FlowAnalysis.CanHandleContext context)
        {
            base.PrepareEmit(context);
            inner.Traverse(context);
        }

        public override object Accept(NodeVisitor visitor)
        {
            return visitor.Visit(this);
        }

        private sealed class PassthroughNode : ExpressionModel.Expression2, BoxingSite
        {
            private TreeRewriter owner;

            public PassthroughNode(TreeRewriter owner) { this.owner = owner; this.Type = owner.ResultType; }

            /// <summary>
            /// Reads a value that has already been computed, so binding and substitution return it
            /// unchanged and rewriting is unsupported.
            /// </summary>
            public override bool HasSideEffects()
            {
                return false;
            }

            public override ExpressionModel.Expression2 RewriteChildren(OptionSet options)
            {
                throw new System.NotSupportedException(Messages.StringTable.Get(14504));
            }

            protected override ExpressionModel.Expression2 BindScope(OptionSet options)
            {
                return this;
            }

            public override ExpressionModel.Expression2 Substitute(OptionSet options, ExpressionModel.Expression2 replacement)
            {
                return this;
            }

            /// <summary>
            /// Emit, Unwrap and EmitWithTarget all forward to the owner's emitted site, so they work
            /// only after EmitSegmentCore has run.
            /// </summary>
            public override void Emit(ILWriter writer)
            {
                ((ExpressionModel.Expression2)owner.emitted).Emit(writer);
            }

            public override ExpressionModel.Expression2 Unwrap(ILWriter writer)
            {
                return (ExpressionModel.Expression2)owner.emitted;
            }

            public void EmitWithTarget(ILWriter writer, EmitFlags flags)
            {
                owner.emitted.EmitWithTarget(writer, flags);
            }
        }
    }
}
