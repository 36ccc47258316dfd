/*
 * Emits the break statement. Condition first stores the break target taken from the context, then
 * lets the base check that one exists. EmitBody then jumps to that target's label: if the writer
 * has a body emitter, the label is found or created for the target's layout node, and otherwise
 * the writer's own break label is used. Transform marks the target as broken out of unless the
 * node is terminal.
 */
using System.Reflection.Emit;
using App.Tree;
using App.Visitors;
using Context;
using Reachability;
using IlEmit;
using MethodBodyRewriting;
using Startup;
using Visitation;
using FlowAnalysis;
using Weaving.Emitters.Base;
using ILWriting;

namespace Weaving.Emitters.Branching
{

    public class BranchEmitter : EmitterBase
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public BranchEmitter(SourceLocation location) : base(location)
        {
            Initializer.EnsureInitialized();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override object Accept(NodeVisitor visitor)
        {
            return visitor.Visit(this);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void EmitBody(ILWriter writer)
        {
            // Default label; it is used unchanged when the writer has no body emitter.
            Label target = writer.BreakLabel;
            if (writer.GetBodyEmitter() != null)
            {
                MethodBodyEmitter bodyEmitter = (MethodBodyEmitter)writer.BodyEmitter;
                // Enabled is passed along so the lookup matches the opcode chosen below; its
                // result replaces the default label.
                target = EmitNode.FindOrCreateLabel(writer, bodyEmitter, target, CurrentEmitter.GetNode() as LayoutNode, Enabled);
            }
            // In IL only leave may jump out of a protected try block, while br is the plain
            // branch, so Enabled picks between them.
            writer.Emit(Enabled ? OpCodes.Leave : OpCodes.Br, target);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override bool TryMatch(CanHandleContext context)
        {
            // Matching is delegated to the resolved break target, and this emitter accepts
            // regardless of what the target decides.
            CurrentEmitter.Match(context);
            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override bool Condition(EmitContext context)
        {
            // Must be set before the base Condition runs, because that is where a null target is
            // reported and fails the statement.
            CurrentEmitter = context.GetBreakTarget();
            return base.Condition(context);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override ExpressionNode Transform(ExpressionNode node)
        {
            base.Transform(node);
            // Only a non-terminal node marks the target as having a break.
            if (!node.IsTerminal())
            {
                CurrentEmitter.MarkBreak();
            }
            return ExpressionNode.CreateEmpty();
        }
    }

}
