/*
 * The options a method body (or a block inside it) is resolved and emitted with: an OptionSet
 * over the declaring context that also knows the block being emitted, the method's return type,
 * how deeply it is nested, the statements a break or continue inside it goes to, and the switch
 * whose case labels are being checked.
 */
using ModelTypes;

namespace Visitation
{
    public class EmitContext : Data.Options.OptionSet
    {
        private readonly EmitNodes.EmitNodeType source;
        private readonly TypeInfo returnType;
        private CodeModel.Emitter breakTarget;
        private CodeModel.Emitter continueTarget;
        private Emitting.IEmitState emitState;

        /// <summary>
        /// 0 for a method body; one more for each context built from a parent.
        /// </summary>
        public int Depth;

        /// <summary>
        /// Where the definite-assignment slots of the current body start; a nested lambda body
        /// takes it over from its enclosing context and hands it back after a clean emit.
        /// </summary>
        public int State;

        /// <summary>
        /// The block being checked; a block makes itself current while its statements are
        /// checked and puts the previous one back afterwards. It is the Reference that jumps
        /// (CodeNode.ProcessList, BranchStatement) read.
        /// </summary>
        public App.Tree.LayoutNode CurrentNode { get { return Reference; } set { Reference = value; } }

        public EmitContext(MemberContexts.VisitContext inner, EmitNodes.EmitNodeType source, TypeInfo returnType)
            : base(inner)
        {
            this.source = source;
            this.returnType = returnType;
        }

        /// <summary>
        /// A nested context: same inner context, flags, rewriter, block, return type and loop
        /// targets as parent, one level deeper.
        /// </summary>
        protected EmitContext(EmitContext parent)
            : base(parent.Inner, parent.Flags)
        {
            source = parent.GetSource();
            returnType = parent.returnType;
            breakTarget = parent.breakTarget;
            continueTarget = parent.continueTarget;
            emitState = parent.emitState;
            Node = parent.Node;
            Depth = parent.Depth + 1;
        }

        /// <summary>
        /// The block being emitted.
        /// </summary>
        public virtual EmitNodes.EmitNodeType GetSource()
        {
            return source;
        }

        public TypeInfo GetReturnType()
        {
            return returnType;
        }

        public TypeInfo GetReturnInfo()
        {
            return returnType;
        }

        /// <summary>
        /// The innermost switch statement being checked, which case labels register with.
        /// </summary>
        public Emitting.IEmitState GetEmitState()
        {
            return emitState;
        }

        /// <summary>
        /// Makes value the innermost switch and returns the one it replaces.
        /// </summary>
        public Emitting.IEmitState SetEmitState(Emitting.IEmitState value)
        {
            Emitting.IEmitState previous = emitState;
            emitState = value;
            return previous;
        }

        public CodeModel.Emitter GetBreakTarget()
        {
            return breakTarget;
        }

        public void SetBreakTarget(CodeModel.Emitter value)
        {
            breakTarget = value;
        }

        public CodeModel.Emitter GetContinueTarget()
        {
            return continueTarget;
        }

        public void SetContinueTarget(CodeModel.Emitter value)
        {
            continueTarget = value;
        }

        /// <summary>
        /// The innermost loop (what a continue goes to); copied into a nested lambda's context.
        /// </summary>
        public CodeModel.Emitter GetLabels()
        {
            return continueTarget;
        }

        public void SetLabels(CodeModel.Emitter value)
        {
            continueTarget = value;
        }

        /// <summary>
        /// The innermost loop or switch (what a break goes to).
        /// </summary>
        public CodeModel.Emitter GetLocals()
        {
            return breakTarget;
        }

        public void SetLocals(CodeModel.Emitter value)
        {
            breakTarget = value;
        }

        /// <summary>
        /// The innermost switch being checked.
        /// </summary>
        public Emitting.IEmitState GetFrame()
        {
            return emitState;
        }

        public void SetFrame(Emitting.IEmitState value)
        {
            emitState = value;
        }
    }
}
