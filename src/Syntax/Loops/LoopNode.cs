/*
 * Defines a loop node that, while collecting items, turns the loop into an emitted method. If no
 * list was passed, it first lets the base collect using the next argument. It then builds a
 * default-value parameter from the root resolver's key name and pending result. A TypeMismatchNode
 * parent supplies the expression and reporter and is spliced out of the tree. Otherwise a new
 * scoped collection expression and a new reporter spanning Start to End are made. The result is
 * one list item holding a MethodEmitter that is hosted by that reporter and emits a try block.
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
using Ast;
using Codegen;
using Compilation;
using Context;
using Data.Options;
using DefaultValueEmit;
using Diagnostics.Reporting;
using Expressions.Builders;
using Messages;
using Resolution;
using Resolvers;
using ExpressionBodyReturns;
using ExpressionModel;
using ParameterDeclarations;

namespace Syntax.Loops
{
  public class LoopNode : NodeBuilderBase
  {
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public LoopNode(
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
      // If the caller passed no list, the current node, when there is one, first wraps Target. The
      // base then collects with the argument after this one and may fill items.
      if (items == null)
      {
        if (this.GetCurrentNode() != null)
          this.eFdfHgXVif = this.WrapNode(this.eFdfHgXVif);
        base.CollectItems(options, argument.GetNext(), ref items);
      }
      PathResolver resolver = this.GetRootResolver();
      DefaultValueParameter parameter = new DefaultValueParameter(resolver.GetKeyName(), resolver.GetPendingResult());
      Expression2 expression;
      Diagnostics.Reporting.ErrorReporter reporter;
      // Reusing the check node means its reporter gets the argument and parameter as a two-item
      // signature. Parent then becomes the grandparent, so the check node drops out of the chain.
      if ((object) this.Next is TypeMismatchNode)
      {
        expression = this.Next.GetExpression();
        reporter = this.Next.Owner;
        reporter.SetItems(argument, parameter);
        this.Next = this.Next.Next;
      }
      else
      {
        expression = NodeBuilderBase.BuildCollectionNode(options, argument, resolver, new ScopedResolver(resolver.GetKeyName(), resolver.GetPendingResult()));
        reporter = new Diagnostics.Reporting.ErrorReporter(this.GetLocation(), this.GetLocation());
        reporter.SetItems(argument, parameter);
      }
      MethodEmitter emitter = new MethodEmitter(this.GetLocation());
      // The reporter must become the host before Emit, because the try block is emitted through
      // Host.
      emitter.Host = reporter;
      emitter.Host.Emit(new TryBlockEmitter(expression));
      items.Add(new ListItem((Expression2) emitter));
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected override string GetName()
    {
      return StringTable.GetString(203086);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public override object Accept(NodeVisitor visitor)
    {
      return (object) visitor.Visit(this);
    }
  }
}
