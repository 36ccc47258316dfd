/*
 * Resolves the wrapped statement at most once, caches the resulting handler and records how much
 * deeper the resolving context went than the caller's context. Resolution runs through a private
 * context subclass built from the checksum and the caller's emit context. When visited, it marks
 * its source location if scoped marking is on, then emits through the base statement when the
 * handler is itself, or through the cached handler otherwise. Nothing is emitted until Resolve has
 * produced a handler.
 */
using System.Runtime.CompilerServices;
using Statements;
using Context;
using ExpressionModel;
using Data.Options;
using Visitation;
using Emit;
using EmitNodes;
using Flags;
using FlowAnalysis;
using Components;
using StatementExpressions;
using Checksums;
using Dynamic.Conversion;
using ILWriting;

namespace Pipeline
{
    public class CompositeStage : Statement
    {
        private BaseHandler handler;
        private ChecksumCalculator checksum;
        /// <summary>
        /// Difference between the captured context's depth and the caller's depth, set once on
        /// first resolution; for example, depths 5 and 3 give 2.
        /// </summary>
        private int depth;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public CompositeStage(ChecksumCalculator field, Expression2 initializer, SourceLocation location) : base(new ComponentBase(field, location), initializer, location)
        {
            checksum = field;
        }

        public int GetDepth()
        {
            return depth;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetDepth(int value)
        {
            depth = value;
        }

        public ChecksumCalculator Field
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return checksum;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override SourceLocation GetCurrentRoot()
        {
            return Location;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Expression2 Resolve(OptionSet options)
        {
            // With no inner statement there is nothing to resolve, and handler stays null, so
            // EmitStatement emits nothing.
            if (this.Inner == null)
            {
                return null;
            }
            if (this.handler == null)
            {
                // The cast throws if the options are not an emit context.
                EmitContext context = (EmitContext)options;
                CapturedSource captured = new CapturedSource(checksum, context);
                this.handler = base.Resolve(captured) as BaseHandler;
                SetDepth(captured.Depth - context.Depth);
            }
            return this.handler;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void EmitStatement(ILWriter writer)
        {
            if (this.handler == null)
            {
                return;
            }
            // The Scoped flag is switched off only while the location is marked, and the using
            // block restores it before the handler emits.
            if (writer.HasFlag(BitFlags.EmitFlag.Scoped) && writer.IsMarkingEnabled())
            {
                using (BitFlags.FlagScope scope = writer.ApplyFlag(BitFlags.EmitFlag.Scoped, false))
                {
                    writer.MarkLocation(this.Location);
                }
            }
            // Base resolution may return this stage itself, and calling handler.EmitStatement would then
            // recurse without end, so the base emit is used instead.
            if ((object)this.handler == this)
            {
                base.EmitStatement(writer);
            }
            else
            {
                this.handler.EmitStatement(writer);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Propagate(CanHandleContext context)
        {
            Inner.Propagate(context);
            ((ComponentBase)Component).Propagate(context);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool CanMatch()
        {
            ValueNode valueNode = this.Inner as ValueNode;
            if (valueNode == null)
            {
                return false;
            }
            ComponentBase component = (ComponentBase)Component;
            return valueNode.IsCompatibleWith(component.Type);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool IsEmpty()
        {
            return this.Inner.IsEmpty();
        }

        private sealed class CapturedSource : EmitContext
        {
            private readonly EmitNodeType nodeType;

            public CapturedSource(ChecksumCalculator field, EmitContext context) : base(context)
            {
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override EmitNodeType GetSource()
            {
                return this.nodeType;
            }
        }
    }
}
