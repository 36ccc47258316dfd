/*
 * Defines a qualified identifier node as an IdentifierNode whose constructor passes only a
 * reporter and an expression to the base, with no source location.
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

namespace Syntax.Qualified
{
  public class QualifiedIdentifierNode : IdentifierNode
  {
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public QualifiedIdentifierNode(Diagnostics.Reporting.ErrorReporter reporter, Expression2 expression)
      : base(reporter, expression)
    {
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected override string GetName()
    {
      return StringTable.GetString(203792);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public override object Accept(NodeVisitor visitor)
    {
      // The static type QualifiedIdentifierNode selects its own Visit overload, so visitors can
      // treat qualified names differently from plain identifiers even though this class derives
      // from IdentifierNode.
      return (object) visitor.Visit(this);
    }
  }
}
