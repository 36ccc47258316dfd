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

namespace Syntax.Identifiers
{
  /// <summary>
  /// Defines the identifier node that QualifiedIdentifierNode extends. It holds no state of its own
  /// and overrides only the name lookup and visitor dispatch, so visitors get separate overloads
  /// for plain identifiers and qualified identifiers.
  /// </summary>
  public class IdentifierNode : ResolverBase
  {
    public IdentifierNode(Diagnostics.Reporting.ErrorReporter reporter, ExpressionModel.Expression2 expression)
      : base(reporter, expression, expression.GetLocation())
    {
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected override string GetName()
    {
      return StringTable.GetString(203738);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public override object Accept(NodeVisitor visitor)
    {
      return (object) visitor.Visit(this);
    }
  }
}
