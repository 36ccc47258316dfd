/*
 * Base for nodes that turn their children plus one extra value into a built expression and then
 * emit it. BindAssignmentTarget receives the value, builds and caches the element list and expression when
 * the options allow it, and marks the emit state. Render, ApplyFlags and RenderDeferred then pass
 * the cached expression to a shared emit helper, except that when binderExpression is set, Render and
 * ApplyFlags leave the work to the base class.
 */
using System.Runtime.CompilerServices;
using Abstractions;
using Ast;
using Compilation;
using Constants;
using Data.Options;
using ILWriting;
using ExpressionModel;
using VisitableNodes;

namespace Elements
{
   internal abstract class NodeBase : Annotation, IVisitable, IStateTracked
   {
      /// <summary>
      /// Both fields stay null until BindAssignmentTarget builds them, so the emit paths below pass null
      /// until then.
      /// </summary>
      private Expression2 builtExpression;
      private NodeList elements;

      protected NodeBase()
      {
      }

      protected NodeBase(NodeList arguments, Context.SourceLocation location) : base(arguments, location)
      {
      }

      protected abstract Expression2 BuildElements(OptionSet options, NodeList arguments, bool isDeferred);

      [MethodImpl(MethodImplOptions.NoInlining)]
      public Expression2 BuildElements(OptionSet options, NodeList arguments)
      {
         return BuildElements(options, arguments, false);
      }

      protected override Expression2 CreateCallSiteBinder(OptionSet options, NodeList arguments)
      {
         return BuildElements(options, arguments, false);
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      protected virtual NodeList CreateElementList(OptionSet options, Expression2 value)
      {
         // Copies the children in order and puts the value last; for example, three children give
         // a list of four with the value at index 3.
         NodeList list = new NodeList(GetArguments().Count + 1);
         list.AppendList(GetArguments());
         list.Add(new ListItem(value));
         return list;
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      public override Expression2 BindAssignmentTarget(OptionSet options, Expression2 value)
      {
         // The shared ProxyOperand is handed this node instead, and no expression is returned.
         if (ReferenceEquals(value, OperandBase.ProxyOperand))
         {
            value.BindAssignmentTarget(options, this);
            return null;
         }
         if (mfjI6PIW9c(options))
         {
            elements = CreateElementList(options, value);
            // Built with isDeferred set to true, unlike the public overload, which passes false,
            // and resolved here (a failed binder lookup has been reported and leaves it null).
            builtExpression = BuildElements(options, elements, true).Resolve(options);
         }
         NODyITWjuS = (EmitState)2;
         return this;
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      public override void Render(ILWriter writer)
      {
         if (binderExpression != null)
         {
            base.Render(writer);
            return;
         }
         // Render passes false and ApplyFlags passes true as the last argument; both emit the
         // children alone, while RenderDeferred passes the cached list that also holds the value.
         EmitDynamicCall(writer, builtExpression, GetArguments(), false);
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      public override void ApplyFlags(ILWriter writer)
      {
         if (binderExpression != null)
         {
            base.ApplyFlags(writer);
            return;
         }
         EmitDynamicCall(writer, builtExpression, GetArguments(), true);
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      public void RenderDeferred(ILWriter writer, Expression2 value, bool isDeferred, bool force)
      {
         EmitDynamicCall(writer, builtExpression, elements, !isDeferred);
      }
   }
}
