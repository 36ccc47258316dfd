/*
 * Defines a check node on ResolverBase whose constructor passes the reporter, expression and
 * location through unchanged. Its own logic is IsTypeMismatch, which compares the node's target
 * with an argument by name. LoopNode looks for this node as a parent and splices it out.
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
using Compiler.Core;
using Context;
using Diagnostics.Reporting;
using Messages;
using Resolvers;
using ExpressionModel;
using ParameterDeclarations;

namespace Syntax.Checks
{
  public class TypeMismatchNode : ResolverBase
  {
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public TypeMismatchNode(
      Diagnostics.Reporting.ErrorReporter reporter,
      Expression2 expression,
      SourceLocation location)
      : base(reporter, expression, location)
    {
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public bool IsTypeMismatch(Argument argument)
    {
      // This is true when Target is not a ScopedResolver, including when it is null, because the
      // is-pattern fails on null. It is also true when the names differ. For example, a scoped
      // resolver named x checked against argument x gives false, and against y gives true.
      return !((object) this.eFdfHgXVif is ScopedResolver scopedResolver) || scopedResolver.Name() != argument.GetName();
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected override string GetName()
    {
      return StringTable.GetString(203690);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public override object Accept(NodeVisitor visitor)
    {
      return (object) visitor.Visit(this);
    }
  }
}
