/*
 * The parser's statement built from a block (its scope node) and the place it was written: the
 * unchecked block, built by the reduction after the checked one (App.Scoping.ScopedDelegate) and
 * before the unsafe one (App.Retrying.RetryingScopedDelegate). It forwards checking, matching,
 * transforming and generation to the block as the checked statement does, with the same option
 * flag cleared around the check and the same emit flag cleared around generation.
 */
using CodeModel;
using ILWriting;
using TreeCloning;
using Reachability;
using FlowAnalysis;

namespace UncheckedStatements
{
    internal class UncheckedStatement : CodeNode
    {
        private App.Tree.LayoutNode block;

        public UncheckedStatement(App.Tree.LayoutNode block, Context.SourceLocation location)
        {
            this.block = block;
            Target = location;
        }

        public override bool CanApply(Visitation.EmitContext context)
        {
            using (Data.Options.OptionSet.FlagScope scope = context.ogDxdARoUb(Data.Options.OptionSet.OptionFlags.AW4cADSMKqw, false))
            {
                return block.CanApply(context);
            }
        }

        protected override bool TryMatch(CanHandleContext matchContext)
        {
            return block.Match(matchContext);
        }

        public override ExpressionNode Transform(ExpressionNode state)
        {
            base.Transform(state);
            return block.Transform(state);
        }

        protected override void EmitBody(ILWriter writer)
        {
            using (Flags.BitFlags.FlagScope scope = writer.ApplyFlag(Flags.BitFlags.EmitFlag.If4XWJlJjqkAFKKYdZt, false))
            {
                block.Generate(writer);
            }
        }

        protected override void CopyTo(CloneContext cloneContext, CodeNode target)
        {
            ((UncheckedStatement)target).block = (App.Tree.LayoutNode)block.Clone(cloneContext);
        }
    }
}
