/*
 * Reduces the inner expression with implicit conversion switched off. If the result is a wrapping
 * ValueNode that is not a DiagnosticWriter, it is rebuilt as a typed node that holds the unwrapped
 * value. Rewrites go straight to inner, and results are never cached.
 */
using System;
using System.Runtime.CompilerServices;
using App.Visitors;
using Data.Options;
using Diagnostics;
using Dynamic.Conversion;
using ExpressionModel;

namespace App.Dynamic.Reducers
{
	public class TypeResolver : ExpressionVisitor
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override Expression2 ResolveTarget(OptionSet options)
		{
			Expression2 expression;
			// Disposing the scope limits the flag to this one reduction, even if Reduce throws.
			using (options.EnterScope(OptionSet.OptionFlags.NoImplicitConversion, false))
			{
				expression = this.inner.Reduce(options);
			}
			ValueNode valueNode = expression as ValueNode;
			if (valueNode == null || !valueNode.IsWrapper() || expression is DiagnosticWriter)
			{
				return expression;
			}
			// The type is taken from the reduced expression rather than from the unwrapped value,
			// so the converted type survives, and the location comes from inner.
			return ValueNode.CreateTypedNode(expression.Type, valueNode.GetValue(), this.inner.GetLocation());
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override Expression2 Rewrite(OptionSet options, Expression2 node)
		{
			return this.inner.Rewrite(options, node);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override object Accept(NodeVisitor visitor)
		{
			return visitor.Visit(this);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool CanCache()
		{
			return false;
		}

		/// <summary>
		/// Reduces inner, the operand written at location.
		/// </summary>
		public TypeResolver(Expression2 inner, Context.SourceLocation location) : base(inner)
		{
			this.location = location;
		}
	}
}
