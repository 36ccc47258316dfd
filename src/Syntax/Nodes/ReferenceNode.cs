/*
 * Defines a syntax node on top of the ordered-collection node. It hands its base a stored path
 * resolver as the root resolver, looks up its display name in the string table, and dispatches
 * visitors to the Visit overload for ReferenceNode.
 */
using DevConsole;
using UnityEngine;
using UnityEngine.UI;
using Syntax.Statements;
using Syntax.Checks;
using Syntax.Loops;
using Syntax.Literals;
using Syntax.Values;
using Syntax.Identifiers;
using Syntax.Integers;
using Syntax.Qualified;
using App.Visitors;
using Collections.Ordered;
using Messages;
using Resolution;

namespace Syntax.Nodes
{
  public class ReferenceNode : OrderedCollectionNode
  {
    /// <summary>
    /// Readonly, so it can only be set during construction. GetRootResolver returns it as it is.
    /// </summary>
    private readonly PathResolver rootResolver;

    public ReferenceNode(Diagnostics.Reporting.ErrorReporter block, PathResolver resolver, ExpressionModel.Expression2 expression, Diagnostics.Reporting.ErrorReporter firstItem, Diagnostics.Reporting.ErrorReporter lastItem, PathResolver rootResolver, Context.SourceLocation location)
      : base(block, resolver, expression, firstItem, lastItem, location)
    {
      this.rootResolver = rootResolver;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected override PathResolver GetRootResolver()
    {
      return this.rootResolver;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected override string GetName()
    {
      return StringTable.GetString(203668);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public override object Accept(NodeVisitor visitor)
    {
      // The static type of this picks the ReferenceNode overload of Visit, and the visitor's
      // result is boxed to object.
      return (object) visitor.Visit(this);
    }
  }
}
