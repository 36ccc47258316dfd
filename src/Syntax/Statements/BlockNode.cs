/*
 * Defines a block statement node built on NodeBuilderBase. The constructor passes the reporter,
 * resolver, expression and location to the base unchanged. When the node collects items, it first
 * rebuilds its Target as a collection node from the options, the argument, its resolver and the
 * current Target. Only then does it let the base collect, so the base works on the rebuilt target.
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
using Compilation;
using Context;
using Data.Options;
using Diagnostics.Reporting;
using Expressions.Builders;
using Messages;
using Resolution;
using ExpressionModel;
using ParameterDeclarations;

namespace Syntax.Statements
{
  public class BlockNode : NodeBuilderBase
  {
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public BlockNode(
      Diagnostics.Reporting.ErrorReporter reporter,
      PathResolver resolver,
      Expression2 expression,
      SourceLocation location)
      : base(reporter, resolver, expression, location)
    {
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected override void CollectItems(
      OptionSet options,
      Argument argument,
      ref NodeList items)
    {
      // This runs before the base call, so everything the base does sees the rebuilt Target rather
      // than the old one. The old Target goes in as the last argument.
      this.eFdfHgXVif = NodeBuilderBase.BuildCollectionNode(options, argument, this.Resolver, this.eFdfHgXVif);
      base.CollectItems(options, argument, ref items);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected override string GetName()
    {
      // This string-table entry is the same one TypeMismatchNode uses, so the two nodes report the
      // same name.
      return StringTable.GetString(203690);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public override object Accept(NodeVisitor visitor)
    {
      return (object) visitor.Visit(this);
    }
  }
}
