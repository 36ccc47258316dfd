/*
 * Defines an operand that passes through unchanged: call-site conversion and assignment both
 * return the operand itself, and store, load, jump and field emission do nothing. It inherits
 * OperandBase's empty body emission, self-resolution and non-constant answer, and a single shared
 * Instance is exposed.
 */
using System.Linq.Expressions;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using Context;
using Data.Options;
using App.Visitors;
using ExpressionModel;
using ModelTypes;
using Modes;
using Constants;
using ILWriting;
using Flags;

namespace Emit.Operands.Identity
{
    public class IdentityOperand : OperandBase
    {
        public static readonly IdentityOperand Instance = new IdentityOperand();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Expression2 VisitCallSite(OptionSet a)
        {
            // This overrides OperandBase's throwing behaviour, so the operand survives call-site
            // conversion.
            return this;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Expression2 Assign(OptionSet a, Expression2 b)
        {
            // The assigned value b is ignored, whereas ProxyOperand reports error 206 in the same
            // situation.
            return this;
        }

        /// <summary>
        /// The empty emitters below mean that store, load, jump and field access on this operand
        /// produce no IL.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void EmitStore(OptionSet a, Expression2 b)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void EmitLoad(OptionSet a, EmitMode b, SourceLocation c)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void EmitJump(OptionSet a, TypeInfo b, bool c)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void EmitField(OptionSet a, SourceLocation b, string c, TypeInfo e)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override object Accept(NodeVisitor a)
        {
            return a.Visit(this);
        }
    }

}
