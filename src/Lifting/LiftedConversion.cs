/*
 * A conversion between two nullable types: when the source has a value it is unwrapped, converted
 * with the underlying conversion and wrapped again; a source without a value gives a target without
 * a value. The unwrapped source (an ExpressionWrapper) keeps the source in a temporary: its HasValue
 * is tested, then the conversion reads the value from that temporary.
 */
using System.Reflection.Emit;
using ModelTypes;
using ILWriting;
using ExpressionModel;

namespace Lifting
{
    public class LiftedConversion : Expression2
    {
        private readonly Expression2 conversion;
        private readonly Expression2 unwrapped;

        public LiftedConversion(Expression2 conversion, Expression2 unwrapped, TypeInfo type)
        {
            this.conversion = conversion;
            this.unwrapped = unwrapped;
            Type = type;
            location = conversion.GetLocation();
            State = EmitState.Value;
        }

        public override void Emit(ILWriter writer)
        {
            Label noValue = writer.DefineLabel();
            Label end = writer.DefineLabel();
            ((ExpressionWrappers.ExpressionWrapper)unwrapped).EmitWithCache(writer);
            writer.EmitBranch(OpCodes.Brfalse, noValue);
            conversion.Emit(writer);
            writer.RoPW0xsPgn(OpCodes.Newobj, ReflectionHelpers.BindingHelpers.CastToExpression(Type));
            writer.EmitBranch(OpCodes.Br, end);
            writer.MarkLabel(noValue);
            writer.EmitDefault(Type);
            writer.MarkLabel(end);
        }
    }
}
