/*
 * Defines an operand that differs from OperandBase only by reporting itself as constant; it keeps
 * the empty emission, self-resolution and throwing call-site conversion it inherits.
 */
using System.Linq.Expressions;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using Context;
using Data.Options;
using App.Visitors;
using Modes;
using ExpressionModel;
using ModelTypes;
using Emit.Forwarding;
using Constants;
using ILWriting;
using Flags;

namespace Emit.Operands.Flags
{

    internal sealed class FlagOperand : OperandBase
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FlagOperand(TypeInfo a) : base(a)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool IsConstant()
        {
            // This reverses the base's false answer.
            return true;
        }
    }

}
