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
using Messages;

namespace Syntax.Values
{
  /// <summary>
  /// Defines the literal node that IntegerLiteralNode extends. It holds no state and overrides only
  /// the string-table name lookup and visitor dispatch, and IntegerLiteralNode overrides both of
  /// these again.
  /// </summary>
  public class LiteralNode : ResolverBase
  {
    public LiteralNode(Diagnostics.Reporting.ErrorReporter reporter, ExpressionModel.Expression2 expression)
      : base(reporter, expression, expression.GetLocation())
    {
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected override string GetName()
    {
      return StringTable.GetString(203720);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public override object Accept(NodeVisitor visitor)
    {
      return (object) visitor.Visit(this);
    }
  }
}
