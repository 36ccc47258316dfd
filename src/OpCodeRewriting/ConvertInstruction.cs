/*
 * Stands for a numeric conversion node whose output is the base class's instructions followed by
 * the conversion for its stored kind; visiting leaves it unchanged.
 */
using System.Runtime.CompilerServices;
using Data.Options;
using ILWriting;
using ConversionWrappers;
using Messages;
using ExpressionModel;

namespace OpCodeRewriting
{
    public partial class ConvertInstruction : EmitterBase
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Expression2 Visit(OptionSet options)
        {
            // Options are ignored and no new node is built, so callers get this same instance
            // back.
            return this;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ToString()
        {
            return string.Format(StringTable.XXj41KveaYT(86444), kind, jkbymJGGYM);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void WriteTo(ILWriter writer)
        {
            base.WriteTo(writer);
            EmitConversion(writer, kind);
        }

        /// <summary>
        /// Picks which conversion EmitConversion writes in WriteTo.
        /// </summary>
        private ConversionKind kind;
    }
}
