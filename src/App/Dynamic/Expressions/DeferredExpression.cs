/*
 * Holds a call to the method exposed by owner, along with its argument nodes, as a tree node.
 * VisitExpression either passes an ArgumentEmitter to the optional converter or builds a member
 * call over the arguments. Compile writes the call through MethodCallEmitter, and BuildCall turns
 * it into a System.Linq.Expressions call. ReduceWith returns the node itself, so reduction leaves
 * it in place.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using CallEmission;
using Compilation;
using Context;
using Data.Options;
using Diagnostics;
using ILWriting;
using Flags;
using TreeCloning;
using Messages;
using ModelMethods;
using ExpressionModel;
using FlowAnalysis;

namespace App.Dynamic.Expressions
{
	internal class DeferredExpression : Expression2
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public DeferredExpression(AttributeBuilderSource owner, NodeList arguments, Func<OptionSet, Expression2, Expression2> converter, SourceLocation location)
		{
			this.owner = owner;
			this.arguments = arguments;
			this.converter = converter;
			// The result type is read from owner once, at construction.
			this.resultType = owner.GetReturnType();
			this.emitState = EmitState.Pending;
			this.location = location;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool IsReducible()
		{
			// The node counts as reducible only when AnyItemMatches is true for its argument list.
			return this.arguments.AnyItemMatches();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override Expression2 VisitCallSite(OptionSet options)
		{
			Func<OptionSet, Expression2, Expression2> func = this.converter;
			if (func != null)
			{
				// A converter receives only the options and an ArgumentEmitter for owner and
				// location, never this node's arguments.
				return func(options, new ArgumentEmitter(this.owner, this.location));
			}
			// Without a converter, the arguments are joined with a DiagnosticWriter and an
			// ArgumentEmitter that share this node's location, and the member call is built over
			// that combined list.
			NodeList nodeList = NodeList.CreateBound(options, this.arguments, new Expression2[]
			{
				new DiagnosticWriter(this.location),
				new ArgumentEmitter(this.owner, this.location)
			});
			return this.CreateMemberCall(options, StringTable.Get(103152), nodeList);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void Validate(CloneContext context, Expression2 target)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override Expression2 ReduceWith(OptionSet options)
		{
			return this;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Compile(ILWriter writer)
		{
			MethodCallEmitter emitter = default(MethodCallEmitter);
			// A fresh default emitter is created on every Compile call.
			emitter.Emit(writer, this.owner, this.arguments, this.location);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Dispatch(CanHandleContext context)
		{
			this.arguments.EmitItems(context, null);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override Expression BuildCall(BitFlags flags)
		{
			// If owner.GetMethod does not return a MethodInfo, this cast throws
			// InvalidCastException.
			return Expression.Call((MethodInfo)this.owner.GetMethod(), NodeList.ToExpressionArray(this.arguments, flags));
		}

		protected readonly NodeList arguments;

		protected readonly AttributeBuilderSource owner;

		private readonly Func<OptionSet, Expression2, Expression2> converter;
	}
}
