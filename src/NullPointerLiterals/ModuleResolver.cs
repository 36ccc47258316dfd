/*
 * The null value of a pointer type: a zero that takes the pointer type it is converted to
 * (ldc.i4.0, conv.u).
 */
using System.Reflection.Emit;
using Context;
using ModelTypes;
using ILWriting;
using ExpressionModel;

namespace NullPointerLiterals
{
    public class ModuleResolver : Expression2
    {
        public ModuleResolver(TypeInfo type, SourceLocation location)
        {
            Type = type;
            this.location = location;
            State = EmitState.Value;
        }

        public override void Emit(ILWriter writer)
        {
            writer.EmitInt(0);
            writer.Emit(OpCodes.Conv_U);
        }
    }
}
