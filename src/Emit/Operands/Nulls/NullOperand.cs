/*
 * Represents the null value as a single shared node. Resolve fixes its emit state to Mem and its
 * type to the selection's NullType. It emits no IL for its body or in a void context, returns null
 * from call-site conversion, and never reports itself as constant.
 */
using System.Linq.Expressions;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using StatementExpressions;
using Data.Options;
using App.Visitors;
using ExpressionModel;
using ILWriting;
using Flags;

namespace Emit.Operands.Nulls
{
    public sealed class NullOperand : BaseHandler
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool IsConstant()
        {
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Expression2 VisitCallSite(OptionSet a)
        {
            // No call-site node is produced; null is returned rather than an exception being
            // thrown.
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void VisitVoid(ILWriter a)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Expression2 Resolve(OptionSet a)
        {
            state = EmitState.Mem;
            // The type is set only here, so it stays unset until Resolve has run.
            type = a.GetSelection().NullType;
            return this;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void EmitBody(ILWriter a)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override object Accept(NodeVisitor a)
        {
            return a.Visit(this);
        }

        /// <summary>
        /// This one instance is shared, and each Resolve call overwrites its state and type.
        /// </summary>
        public static readonly NullOperand Shared = new NullOperand();
    }

}
