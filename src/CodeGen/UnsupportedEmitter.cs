/*
 * Rejects a construct during emission: emitting reports diagnostic 429 with a fixed string-table
 * message at the node's location instead of writing IL. Visiting the unsupported path throws
 * NotSupportedException. Label and branch emission write nothing to the writer.
 */
using System;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;

namespace CodeGen
{
    internal class UnsupportedEmitter : ExpressionModel.Expression2
    {
        public UnsupportedEmitter(ExpressionModel.Expression2 inner)
        {
            location = inner.GetLocation();
        }

        #region Indirect Callers

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override ExpressionModel.Expression2 VisitUnsupported(
          Data.Options.OptionSet options)
        {
            throw new NotSupportedException();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void EmitOpcode(FlowAnalysis.CanHandleContext context)
        {
            // Nothing is written to any IL writer here, so the diagnostic alone records that this
            // construct could not be emitted.
            context.GetDiagnostics().Report(429, 4, location, Messages.StringTable.Get(
                                                                                                       83098));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void VisitLabel(ILWriting.ILWriter writer)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void EmitBranch(
          ILWriting.ILWriter writer,
          Label label,
          bool condition)
        {
        }

        #endregion
    }
}
