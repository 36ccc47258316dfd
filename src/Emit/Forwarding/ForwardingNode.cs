/*
 * Wraps an inner expression and applies a single conversion method to it. Resolve checks the
 * method against the inner expression's location and sets the emit state to Mem. EmitBody emits
 * the inner value and then a direct call to the method. ToExpression builds an Expression.Convert
 * node that uses the method as its implementing method, and call-site conversion builds a
 * three-argument call. Constancy and inner emission are delegated to the inner expression.
 */
using System.Linq.Expressions;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using ModelMethods;
using TypeAnalysis;
using Arguments;
using Data.Options;
using Compilation;
using Modes;
using ExpressionModel;
using Ast;
using ArgumentEmission;
using ILWriting;
using FlowAnalysis;
using Flags;
using ArgumentWrappers;

namespace Emit.Forwarding
{
    internal class ForwardingNode : Expression2
    {
        /// <summary>
        /// The same method drives resolution checking, IL emission, the display name and the
        /// expression-tree conversion.
        /// </summary>
        private AttributeBuilderSource method;

        private Expression2 inner;

        public Expression2 Inner
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return inner;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                inner = value;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool IsConstant()
        {
            // The node is constant exactly when the wrapped expression is.
            return inner.IsConstant();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Expression2 VisitCallSite(OptionSet a)
        {
            // The capacity of 3 matches the three arguments: the converted inner expression, a
            // wrapper carrying this node's type, and an emitter for the method.
            NodeList args = new NodeList(3);
            args.Add(new ListItem(inner.VisitCallSite(a)));
            args.Add(new ListItem((Expression2)new ArgumentWrapper(type, loc)));
            args.Add(new ListItem((Expression2)new ArgumentEmitter(method, loc)));
            return CreateCall(a, Messages.StringTable.Get(80378), args);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Expression2 Resolve(OptionSet a)
        {
            // The check uses the inner expression's location, so problems are reported at the
            // operand being converted.
            method.Check(a, inner.GetLocation());
            state = EmitState.Mem;
            return this;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void EmitBody(ILWriter a)
        {
            // The inner value must already be on the stack before the call that consumes it.
            inner.EmitBody(a);
            a.MarkSequencePoint(loc);
            a.EmitCall(OpCodes.Call, method);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void EmitInner(CanHandleContext a)
        {
            inner.EmitInner(a);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DisplayName()
        {
            return TypeHelpers.FormatBoxedReference(method);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Expression ToExpression(BitFlags a)
        {
            // Passing a MethodInfo makes Expression.Convert use that method as the conversion, and
            // it throws if the method is not a suitable static unary method.
            return Expression.Convert(inner.ToExpression(a), type.GetSystemType(), (MethodInfo)method.GetMethodInfo());
        }
    }

}
