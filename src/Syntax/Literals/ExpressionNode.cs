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
using Compiler.Core;
using Context;
using Diagnostics.Reporting;
using Messages;
using ExpressionModel;

namespace Syntax.Literals
{
  /// <summary>
  /// Defines an expression literal node on ResolverBase. Its constructor passes the reporter,
  /// expression and location through unchanged, and it adds no state of its own. It differs from
  /// its sibling nodes only in the string-table entry it reports as its name and in the Visit
  /// overload it dispatches to.
  /// </summary>
  public class ExpressionNode : ResolverBase
  {
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public ExpressionNode(
      Diagnostics.Reporting.ErrorReporter reporter,
      Expression2 expression,
      SourceLocation location)
      : base(reporter, expression, location)
    {
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected override string GetName()
    {
      return StringTable.GetString(203706);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public override object Accept(NodeVisitor visitor)
    {
      return (object) visitor.Visit(this);
    }
  }
}
