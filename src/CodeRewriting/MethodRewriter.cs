/*
 * Pairs one inner layout node with an ordered instruction list and a source location, which goes
 * to the base rewriter. The constructor sets all state, the accessors only read it, and
 * AcceptVisitor passes this node to a visitor.
 */
namespace CodeRewriting
{
    public class MethodRewriter : Rewriting5.BaseRewriter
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
        public override object AcceptVisitor(
            App.Visitors.NodeVisitor visitor)

        {
            // Calls the visitor's Visit overload that accepts this node and returns its result as
            // it is.
            return visitor.Visit(this);
        }
    }
}
