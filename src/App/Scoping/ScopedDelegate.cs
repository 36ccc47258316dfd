/*
 * Wraps one layout node and sends checking, matching, transforming and generation to it. It turns
 * on an option flag around the check and an emit flag around generation. Each flag is held in a
 * using block that ends once the wrapped call returns.
 */
using System;
using ILWriting;
using TreeCloning;
using Reachability;

namespace App.Scoping
{
    public class ScopedDelegate : CodeModel.CodeNode
    {
        /// <summary>
        /// The wrapped node that gets every call. Nothing checks it for null, so each method throws
        /// NullReferenceException if it is unset.
        /// </summary>
        public App.Tree.LayoutNode Target4;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override bool CanApply(Visitation.EmitContext a)
        {
            // The result is returned from inside the using block, so the scope is disposed after
            // Target4.CanApply returns.
            using (Data.Options.OptionSet.FlagScope b = a.ogDxdARoUb(Data.Options.OptionSet.OptionFlags.AW4cADSMKqw, true))
            {
                return Target4.CanApply(a);
            }
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void EmitBody(ILWriter a)
        {
            // Generation sets a flag on the writer, not on the context's options, so the check and
            // the emit each set a different flag.
            using (Flags.BitFlags.FlagScope b = a.ApplyFlag(Flags.BitFlags.EmitFlag.If4XWJlJjqkAFKKYdZt, true))
            {
                Target4.Generate(a);
            }
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override bool TryMatch(FlowAnalysis.CanHandleContext a)
        {
            // Matching is forwarded with no flag set.
            return Target4.Match(a);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override ExpressionNode Transform(ExpressionNode a)
        {
            // The base pass runs on a first; the returned node comes only from Target4.Transform.
            base.Transform(a);
            return Target4.Transform(a);
        }
        
        /// <summary>
        /// b is cast to ScopedDelegate, so passing any other node type throws InvalidCastException.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void CopyTo(CloneContext a, CodeModel.CodeNode b)
        {
            ((ScopedDelegate)b).Target4 = a.GetOrClone(Target4);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override object Accept(App.Visitors.NodeVisitor a)
        {
            return a.Visit(this);
        }

        /// <summary>
        /// Wraps the block target, the statement standing at location.
        /// </summary>
        public ScopedDelegate(App.Tree.LayoutNode target, Context.SourceLocation location)
        {
            Target4 = target;
            Target = location;
        }
    }
}
