/*
 * Expression node that hands constant checks, evaluation checks, walking, dispatch and writing
 * straight to its inner expression, with subclasses supplying NodeName. Cloning fills the target's
 * inner and Parent through QYLa6n1wXyt, and BindTarget stores the type Hj4a66XJ3g6 gives for
 * Parent.
 */
using System.Runtime.CompilerServices;
using TreeCloning;
using Data.Options;
using ModelTypes;
using Emission;
using ILWriting;
using ExpressionModel;
using FlowAnalysis;

namespace Expressions.Wrapping
{
	public abstract class DelegatingExpression : Expression2
	{
		public Expression2 Parent;

		protected Expression2 inner;

		/// <summary>
		/// Set only by BindTarget, so it stays null until that runs.
		/// </summary>
		protected TypeInfo parentType;

		protected DelegatingExpression(Expression2 inner, Expression2 parent, Context.SourceLocation location) : base(location)
		{
			this.inner = inner;
			Parent = parent;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool IsConstant()
		{
			return inner.IsConstant();
		}

		// Resolves inner, then the type named by Parent; null when either fails.
		protected Expression2 ResolveOperand(OptionSet options)
		{
			inner = inner.Resolve(options);
			if (inner == null)
			{
				return null;
			}
			BindTarget(options);
			return parentType == null ? null : this;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void BindTarget(OptionSet options)
		{
			// Parent must be non-null here, or this throws.
			parentType = Parent.Hj4a66XJ3g6(options, false);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Walk(ILWriter writer)
		{
			inner.Walk(writer);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Dispatch(ILWriter writer)
		{
			inner.Dispatch(writer);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Write(CanHandleContext context)
		{
			inner.Write(context);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool CanEvaluate()
		{
			return inner.CanEvaluate();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void CopyTo(CloneContext context, Expression2 target)
		{
			// Throws InvalidCastException unless target is a DelegatingExpression.
			DelegatingExpression copy = (DelegatingExpression)target;
			// Both inner and Parent must be non-null; parentType is not copied, so a clone needs
			// BindTarget again.
			copy.inner = inner.QYLa6n1wXyt(context);
			copy.Parent = Parent.QYLa6n1wXyt(context);
		}

		[SpecialName]
		protected abstract string NodeName();

		[SpecialName]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Expression2 GetInner()
		{
			return inner;
		}
	}
}
