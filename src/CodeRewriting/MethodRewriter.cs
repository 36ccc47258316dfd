/*
 * Pairs one inner layout node with an ordered instruction list and a source location, which goes
 * to the base rewriter. The constructor sets all state, the accessors only read it, and
 * Accept passes this node to a visitor.
 */
namespace CodeRewriting
{
    public class MethodRewriter : ProtectedRegionStatements.BaseRewriter
    {
        public App.Tree.LayoutNode innerRewriter;

        /// <summary>
        /// The caller's list is stored by reference, not copied, so later changes to it show
        /// through Instructions().
        /// </summary>
        private System.Collections.Generic.List<global::Instructions.Instruction> instructions;

        private readonly bool isTopLevel;

        /// <summary>
        /// The constructor does not set this, so it starts out null.
        /// </summary>
        private System.Collections.Generic.List<global::Instructions.Instruction> outputs;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public MethodRewriter(
            App.Tree.LayoutNode inner,
                        System.Collections.Generic.List<global::Instructions.Instruction> instructionList,
                        Context.SourceLocation location,
                        bool topLevel)
            : base(location)

        {
            innerRewriter = inner;
            instructions = instructionList;
            // Readonly, so the top-level flag is fixed when the node is built.
            isTopLevel = topLevel;
        }

        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public System.Collections.Generic.List<global::Instructions.Instruction> Instructions()

        {
            return instructions;
        }

        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool HasOutput()

        {
            // The cast to object makes this a plain reference check against null.
            return (object)outputs != null;
        }

        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool IsTopLevel()

        {
            return isTopLevel;
        }

        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override bool CanApply(Visitation.EmitContext context)
        {
            // Jumps and returns in the try block and the catch blocks leave them.
            using (context.Set(Data.Options.OptionSet.OptionFlags.Init))
            {
                bool ok = innerRewriter.CanApply(context);
                foreach (global::Instructions.Instruction handler in instructions)
                {
                    ok &= handler.CanApply(context);
                }
                return ok;
            }
        }

        // The end is reached when the end of the try block or of any catch block is.
        public override Reachability.ExpressionNode Transform(Reachability.ExpressionNode state)
        {
            if (state.IsUnreachable())
            {
                return state;
            }
            base.Transform(state);
            Reachability.ExpressionNode end = innerRewriter.Transform(state);
            foreach (global::Instructions.Instruction handler in instructions)
            {
                end &= handler.Transform(state);
            }
            return end;
        }

        // Inside a try-finally the enclosing region already opened the exception block.
        protected override void EmitBody(ILWriting.ILWriter writer)
        {
            if (!isTopLevel)
            {
                writer.BeginExceptionBlock();
            }
            innerRewriter.Generate(writer);
            foreach (global::Instructions.Instruction handler in instructions)
            {
                handler.Generate(writer);
            }
            if (!isTopLevel)
            {
                writer.EndExceptionBlock();
            }
        }

        protected override bool TryMatch(FlowAnalysis.CanHandleContext context)
        {
            bool ok = innerRewriter.Match(context);
            foreach (global::Instructions.Instruction handler in instructions)
            {
                ok &= handler.Match(context);
            }
            return ok;
        }

        protected override void CopyTo(TreeCloning.CloneContext cloneContext, CodeModel.CodeNode target)
        {
            MethodRewriter copy = (MethodRewriter)target;
            copy.innerRewriter = (App.Tree.LayoutNode)innerRewriter.Clone(cloneContext);
            copy.instructions = new System.Collections.Generic.List<global::Instructions.Instruction>(instructions.Count);
            foreach (global::Instructions.Instruction handler in instructions)
            {
                copy.instructions.Add((global::Instructions.Instruction)handler.Clone(cloneContext));
            }
        }

        public override object Accept(
            App.Visitors.NodeVisitor visitor)

        {
            // Calls the visitor's Visit overload that accepts this node and returns its result as
            // it is.
            return visitor.Visit(this);
        }
    }
}
