/*
 * Defines an integer literal node as a LiteralNode whose constructor passes only a reporter and an
 * expression to the base, with no source location.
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
using Diagnostics.Reporting;
using Messages;
using ExpressionModel;

namespace Syntax.Integers
{
  public class IntegerLiteralNode : LiteralNode
  {
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public IntegerLiteralNode(Diagnostics.Reporting.ErrorReporter reporter, Expression2 expression)
      : base(reporter, expression)
    {
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected override string GetName()
    {
      return StringTable.GetString(203776);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public override object Accept(NodeVisitor visitor)
    {
      // Because this overload is chosen by the static type IntegerLiteralNode, visitors handle
      // integer literals apart from other literals instead of through the LiteralNode overload.
      return (object) visitor.Visit(this);
    }
  }
}
