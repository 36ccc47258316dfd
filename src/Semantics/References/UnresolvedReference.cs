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
using Data.Options;
using Messages;
using ConditionalNodes;
using ExpressionModel;

namespace Semantics.References
{
  /// <summary>
  /// Defines a conditional node for a name that cannot be resolved. Resolving it reports a
  /// diagnostic at the node's location through the options' sibling cursor, with the node's name as
  /// the argument, and then yields null instead of an expression.
  /// </summary>
  internal sealed class UnresolvedReference : ConditionalNode
  {
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public UnresolvedReference(Expression2 expression, string name)
      : base(expression, name)
    {
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public override Expression2 Resolve(
      OptionSet options,
      Expression2 expression)
    {
      options.GetSiblingCursor().Report(1947, this.Location, StringTable.GetString(204258), (object) this.Name());
      // A null result means that no expression was produced, and the report above carries the
      // reason.
      return (Expression2) null;
    }
  }
}
