/*
 * Defines an inert operand node and a set of shared singleton instances, all built with
 * TypeDescriptor.Quinary. The node resolves to itself, emits no IL for its body, branches or end,
 * never counts as constant, and throws when asked for call-site conversion. Cloning copies nothing
 * beyond what the base does. A nested private subclass backs ProxyOperand and differs only by
 * reporting error 206 when something is assigned to it. Visitors reach it through Accept.
 */
using System.Linq.Expressions;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using Context;
using Data.Options;
using App.Visitors;
using ExpressionModel;
using Descriptors;
using ModelTypes;
using TreeCloning;
using Modes;
using ILWriting;
using Flags;
using System;

namespace Constants
{

    public class OperandBase : Expression2
    {
        /// <summary>
        /// The singletons below are separate instances with the same type, so only reference
        /// identity tells them apart.
        /// </summary>
        public static readonly OperandBase Empty = new OperandBase(TypeDescriptor.Quinary);

        public static readonly OperandBase Pending = new OperandBase(TypeDescriptor.Quinary);

        public static readonly OperandBase Skipped = new OperandBase(TypeDescriptor.Quinary);

        public static readonly OperandBase Ignored = new OperandBase(TypeDescriptor.Quinary);

        public static readonly OperandBase Placeholder = new OperandBase(TypeDescriptor.Quinary);

        public static readonly OperandBase Blank = new OperandBase(TypeDescriptor.Quinary);

        /// <summary>
        /// Terminal is declared as Expression2 rather than OperandBase, although it is built the
        /// same way.
        /// </summary>
        public static readonly Expression2 Terminal = new OperandBase(TypeDescriptor.Quinary);

        /// <summary>
        /// ProxyOperand is the only singleton whose Assign reports an error instead of using the
        /// inherited behaviour.
        /// </summary>
        public static readonly OperandBase ProxyOperand = new CallOperand(TypeDescriptor.Quinary);

        public OperandBase(TypeInfo a)
        {
            type = a;
        }

        protected OperandBase()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void VisitNode(CloneContext a, Expression2 b)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool IsConstant()
        {
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Expression2 VisitCallSite(OptionSet a)
        {
            // This always throws; subclasses such as the identity operand override it to return a
            // node instead.
            throw new NotSupportedException(Messages.StringTable.Get(14504));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Expression2 Resolve(OptionSet a)
        {
            // Resolution returns the same instance, so a shared singleton is never replaced by a
            // resolved copy.
            return this;
        }

        /// <summary>
        /// The empty emitters below mean this node contributes no IL for its body, branches or end.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void EmitBody(ILWriter a)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void EmitBranch(ILWriter a, Label b, bool c)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void EmitEnd(ILWriter a)
        {
        }

        /// <returns><paramref name="a"/>.Visit(<see langword="this"/>)</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override object Accept(NodeVisitor a)
        {
            return a.Visit(this);
        }

        private sealed class CallOperand : OperandBase
        {

            [MethodImpl(MethodImplOptions.NoInlining)]
            public CallOperand(TypeInfo a) : base(a)
            {
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override Expression2 Assign(OptionSet a, Expression2 b)
            {
                // The error is placed at the assigned value's location rather than this operand's.
                // The null result signals that no assignment node was produced.
                a.GetSiblingCursor().Error(206, b.GetLocation(), Messages.StringTable.Get(120952));
                return null;
            }
        }
    }

}
