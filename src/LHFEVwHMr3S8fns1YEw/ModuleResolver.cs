/*
 * The null value of a pointer type: a zero that takes the pointer type it is converted to
 * (ldc.i4.0, conv.u).
 */
using System.Reflection.Emit;
using Context;
using Descriptors2;
using DQt3pIdq8jZQtE08W4t;
using Trees2;

namespace LHFEVwHMr3S8fns1YEw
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
