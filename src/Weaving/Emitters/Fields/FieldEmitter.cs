/*
 * Emits the continue statement in the same way as the break emitter, but it takes its target from
 * the context's continue target and falls back to the writer's continue label. When the writer has
 * a body emitter, the label is looked up or created for the target's layout node. Transform marks
 * the target as continued unless the node is terminal.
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
using Weaving.Emitters.Base;
using ILWriting;

namespace Weaving.Emitters.Fields
{
    public class FieldEmitter : EmitterBase
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public FieldEmitter(SourceLocation location) : base(location)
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
            // Fallback label, used as is when there is no body emitter.
            Label target = writer.ContinueLabel;
            if (writer.GetBodyEmitter() != null)
            {
                MethodBodyEmitter bodyEmitter = (MethodBodyEmitter)writer.BodyEmitter;
                // The same Enabled flag that chooses leave below is passed in, so the label and
                // the opcode agree.
                target = EmitNode.FindOrCreateLabel(writer, bodyEmitter, target, CurrentEmitter.GetNode() as LayoutNode, Enabled);
            }
            // Leave is needed when the jump exits a try block, and br is used otherwise.
            writer.Emit(Enabled ? OpCodes.Leave : OpCodes.Br, target);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override bool Condition(EmitContext context)
        {
            // Set before the base check, which fails the statement and reports an error when no
            // continue target exists.
            CurrentEmitter = context.GetContinueTarget();
            return base.Condition(context);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override ExpressionNode Transform(ExpressionNode node)
        {
            base.Transform(node);
            if (!node.IsTerminal())
            {
                // Terminal nodes leave the target unmarked.
                CurrentEmitter.MarkContinue();
            }
            return ExpressionNode.CreateEmpty();
        }
    }
}
