/*
 * Grammar reduction actions build syntax nodes from the right-hand-side values on operandStack,
 * read backwards from stackTop (stackTop is the last symbol, -1 the one before it), and store the
 * new node in result. A for-loop is assembled across several reductions: EmitFor creates and
 * appends it, PushForStatement pushes it on stateStack, the condition and iterator rules reach it
 * by Peek, and EmitStatements pops it and sets the body. AttachHandler opens a scope that a later
 * DetachHandler must close. Methods that begin with ReportError(depth) are recovery paths, and
 * some pass null or SourceLocation.Empty for the missing part.
 */
using System;
using System.Runtime.CompilerServices;
using App.Conditions;
using App.Rewriting;
using App.Traversal;
using CodeModel;
using LabelRewriting;
using NoOpNodes;
using Statements;
using Tuples;
using Weaving.Emitters.Branching;
using Weaving.Emitters.Fields;
using ReturnStatements;
using Hashing;
using BindingNodes;
using CallTargets;
using ForStatements;
using NameReferences;
using TypedValues;
using UnaryExpressions;
using AccessModes;
using CallSite = CallSites.CallSite;

namespace Scripting.Runtime;

internal partial class StackMachine
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void PushBinary()
    {
        // The last value is the expression and the symbol before it supplies the location.
        result = new LabelStatement((ExpressionModel.Expression2)operandStack[-1 + stackTop], ResolveTarget(operandStack[-2 + stackTop]));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void PopAndPushBinary()
    {
        // Recovery variant: after reporting, it builds exactly the same node as PushBinary.
        ReportError(depth);
        result = new LabelStatement((ExpressionModel.Expression2)operandStack[-1 + stackTop], ResolveTarget(operandStack[-2 + stackTop]));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void ThrowUnsupported()
    {
        // The warning is issued only below Unrestricted access, but the throw that follows runs in
        // every mode, so this rule never produces a node.
        if (accessMode < AccessMode.Unrestricted)
        {
            WarnUnsupported(ResolveTarget(operandStack[-3 + stackTop]), Messages.StringTable.GetString(56360));
        }
        throw new NotImplementedException(Messages.StringTable.GetString(58568));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void EmitCallExpression()
    {
        // Short-circuit evaluation means a token is read only when the last value is a
        // NoOpCodeNode. The warning also needs that token to equal 373.
        if (operandStack[stackTop] is NoOpCodeNode && tokenSource.ReadNextValue() == 373)
        {
            WarnEmptyStatement(ResolveTarget(operandStack[stackTop]));
        }
        // The rule spans five symbols: location at -4, call target at -2, body at the top.
        result = new ConditionRewriter((CallTarget)operandStack[-2 + stackTop], (CodeNode)operandStack[stackTop], ResolveTarget(operandStack[-4 + stackTop]));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void PopAndEmitCall()
    {
        ReportError(depth);
        // With no body symbol, the offsets move up by one (target at -1, location at -3) and the
        // body is null.
        result = new ConditionRewriter((CallTarget)operandStack[-1 + stackTop], null, ResolveTarget(operandStack[-3 + stackTop]));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void PushTypedMember()
    {
        // The rule spans at least seven symbols: locations at -6 and -4, node at -5, call target
        // at -2.
        result = new BranchRewriter((CodeNode)operandStack[-5 + stackTop], (CallTarget)operandStack[-2 + stackTop], ResolveTarget(operandStack[-6 + stackTop]), ResolveTarget(operandStack[-4 + stackTop]));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void PopAndPushTypedMember()
    {
        ReportError(depth);
        // Only the node and the first location survive here; the target is null and the second
        // location is Empty.
        result = new BranchRewriter((CodeNode)operandStack[-1 + stackTop], null, ResolveTarget(operandStack[-2 + stackTop]), Context.SourceLocation.Empty);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void PopAndPushIndexed()
    {
        ReportError(depth);
        // Every offset is one less than in PushTypedMember, so the recovered rule is one symbol
        // shorter at the end.
        result = new BranchRewriter((CodeNode)operandStack[-4 + stackTop], (CallTarget)operandStack[-1 + stackTop], ResolveTarget(operandStack[-5 + stackTop]), ResolveTarget(operandStack[-3 + stackTop]));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void EmitFor()
    {
        // The scope opened here stays open across the whole loop and is closed by DetachHandler in
        // EmitStatements.
        AttachHandler(ResolveTarget(operandStack[stackTop]));
        Scope.SetExpanded(true);
        ForStatement forStatement = new ForStatement(ResolveTarget(operandStack[-1 + stackTop]));
        // The loop joins the scope before its initializer, condition, iterator or body are set, so
        // those are filled in on this same object later.
        Scope.AppendChild(forStatement);
        result = forStatement;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void PushForStatement()
    {
        ((ForStatement)operandStack[-2 + stackTop]).SetInitializer((CodeNode)operandStack[-1 + stackTop]);
        // Keeping the loop on stateStack lets the condition and iterator rules reach it with Peek,
        // without knowing how deep it sits in operandStack.
        stateStack.Push(operandStack[-2 + stackTop]);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void EmitStatements()
    {
        // The value is discarded, but the cast still throws InvalidCastException unless the symbol
        // at -1 is a location Pair.
        _ = (Pair<Context.SourceLocation, Context.SourceLocation>)operandStack[-1 + stackTop];
        // This pop matches the push in PushForStatement; if skipped, later Peek calls would return
        // this finished loop.
        stateStack.Pop();
        if (operandStack[stackTop] is NoOpCodeNode && tokenSource.ReadNextValue() == 373)
        {
            WarnEmptyStatement(ResolveTarget(operandStack[stackTop]));
        }
        ((ForStatement)operandStack[-5 + stackTop]).SetBody((CodeNode)operandStack[stackTop]);
        // The loop itself sits five symbols down. The rule's result is whatever DetachHandler
        // returns for the location at -3.
        result = DetachHandler(ResolveTarget(operandStack[-3 + stackTop]));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void EmitGlobalValue()
    {
        ReportError(depth);
        // Recovery closes the open handler with Scope.Key instead of a token location.
        result = DetachHandler(Scope.Key);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void SetForCondition()
    {
        ((ForStatement)stateStack.Peek()).Condition = (CallTarget)operandStack[-1 + stackTop];
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void ReportForCondition()
    {
        // The error is reported, but the condition is still stored so parsing can go on. The
        // result is a Pair whose two ends are the same location, which is the shape EmitStatements
        // expects at -1.
        diagnostics.Report(1525, ResolveTarget(operandStack[stackTop]), Messages.StringTable.GetString(58614));
        ((ForStatement)stateStack.Peek()).Condition = (CallTarget)operandStack[-1 + stackTop];
        result = new Pair<Context.SourceLocation, Context.SourceLocation>(ResolveTarget(operandStack[stackTop]), ResolveTarget(operandStack[stackTop]));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void SetForIterator()
    {
        ((ForStatement)stateStack.Peek()).Iterator = (CodeNode)operandStack[-1 + stackTop];
        // The result is the location of the closing symbol, not a node.
        result = ResolveTarget(operandStack[stackTop]);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void SetIteratorAndReport()
    {
        // This does the same as SetForIterator, after reporting code 1525.
        diagnostics.Report(1525, ResolveTarget(operandStack[stackTop]), Messages.StringTable.GetString(58660));
        ((ForStatement)stateStack.Peek()).Iterator = (CodeNode)operandStack[-1 + stackTop];
        result = ResolveTarget(operandStack[stackTop]);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void EmitScopeBinding()
    {
        ArgumentSpec argument = (ArgumentSpec)operandStack[stackTop];
        BindingNode binding = new BindingNode(Scope, argument.Value, argument.GetLocation());
        Scope.ReportError(binding);
        // The binding is already registered with Scope. The group waits in actionQueue until
        // RestoreCurrentValue hands it on.
        actionQueue = new BindingGroup((Syntax.ExpressionNode)operandStack[-1 + stackTop], binding);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void RestoreCurrentValue()
    {
        result = actionQueue;
        _ = operandStack[-1 + stackTop];
        // Clearing the field keeps the next binding rule from seeing a stale group.
        actionQueue = null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void BuildArrayLiteral()
    {
        // This builds a list left-recursively, with the separator at -1. For a, b, c the first
        // reduction creates a composite of a and b, and the second finds that composite at -2 and
        // adds c to it.
        CompositeStatement composite = operandStack[-2 + stackTop] as CompositeStatement;
        if (composite != null)
        {
            composite.Add((CodeNode)operandStack[stackTop]);
        }
        else
        {
            composite = new CompositeStatement((CodeNode)operandStack[-2 + stackTop], (CodeNode)operandStack[stackTop]);
        }
        result = composite;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void EmitCallSite()
    {
        // After reporting code 230, a call site with no binding or parts is still built and
        // appended, so later passes see a node.
        diagnostics.Report(230, ResolveTarget(operandStack[-3 + stackTop]), Messages.StringTable.GetString(58724));
        AttachHandler(ResolveTarget(operandStack[-2 + stackTop]));
        Scope.SetExpanded(true);
        CallSite callSite = new CallSite((ExpressionModel.Expression2)operandStack[-1 + stackTop], null, null, null, null, ResolveTarget(operandStack[-3 + stackTop]));
        Scope.AppendChild(callSite);
        result = DetachHandler(ResolveTarget(operandStack[stackTop]));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void EmitScopedBlock()
    {
        ReportError(depth);
        AttachHandler(ResolveTarget(operandStack[-3 + stackTop]));
        Scope.SetExpanded(true);
        ArgumentSpec argument = (ArgumentSpec)operandStack[-1 + stackTop];
        // The binding is marked Local, Scoped and Deferred before it is registered with Scope.
        BindingNode binding = new BindingNode(Scope, argument.Value, BindingNode.InvocationFlags.Local | BindingNode.InvocationFlags.Scoped | BindingNode.InvocationFlags.Deferred, argument.GetLocation());
        Scope.ReportError(binding);
        CallSite callSite = new CallSite((ExpressionModel.Expression2)operandStack[-2 + stackTop], binding, null, null, null, ResolveTarget(operandStack[-4 + stackTop]));
        Scope.AppendChild(callSite);
        result = DetachHandler(ResolveTarget(operandStack[stackTop]));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void EmitScopedLoop()
    {
        AttachHandler(ResolveTarget(operandStack[-5 + stackTop]));
        Scope.SetExpanded(true);
        ArgumentSpec argument = (ArgumentSpec)operandStack[-3 + stackTop];
        BindingNode binding = new BindingNode(Scope, argument.Value, BindingNode.InvocationFlags.Local | BindingNode.InvocationFlags.Scoped | BindingNode.InvocationFlags.Deferred, argument.GetLocation());
        Scope.ReportError(binding);
        // This returns the binding itself, which PushCallSite later reads at -1. The handler
        // opened here is closed there.
        result = binding;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void PushCallSite()
    {
        if (operandStack[stackTop] is NoOpCodeNode && tokenSource.ReadNextValue() == 373)
        {
            WarnEmptyStatement(ResolveTarget(operandStack[stackTop]));
        }
        // The rule spans at least nine symbols: location at -8, expressions at -6 and -3, binding
        // at -1, body at the top.
        CallSite callSite = new CallSite((ExpressionModel.Expression2)operandStack[-6 + stackTop], (BindingNode)operandStack[-1 + stackTop], (ExpressionModel.Expression2)operandStack[-3 + stackTop], (CodeNode)operandStack[stackTop], Scope, ResolveTarget(operandStack[-8 + stackTop]));
        // The handler is closed, and its return value is dropped in favour of the call site.
        DetachHandler(ResolveTarget(operandStack[-2 + stackTop]));
        result = callSite;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void PushStringLiteral()
    {
        // Only the location of the preceding symbol is carried.
        result = new BranchEmitter(ResolveTarget(operandStack[-1 + stackTop]));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void PushNumberLiteral()
    {
        // PopAndPushNumber builds this same node after reporting.
        result = new FieldEmitter(ResolveTarget(operandStack[-1 + stackTop]));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void PopAndPushNumber()
    {
        ReportError(depth);
        result = new FieldEmitter(ResolveTarget(operandStack[-1 + stackTop]));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void PushTypedValue()
    {
        ArgumentSpec argument = (ArgumentSpec)operandStack[-1 + stackTop];
        // The value comes from the argument at -1 and the location from the symbol at -2.
        result = new TypedValue(argument.Value, ResolveTarget(operandStack[-2 + stackTop]));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void PushUnary()
    {
        // The operand is at -1; the location is taken two symbols further down.
        result = new UnaryExpression((ExpressionModel.Expression2)operandStack[-1 + stackTop], ResolveTarget(operandStack[-3 + stackTop]));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void PushNameReference()
    {
        result = new NameReference(ResolveTarget(operandStack[-2 + stackTop]));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void PushIndexAccess()
    {
        // The expression at -1 and the location at -2 make up this node.
        result = new EmitterBlockBase((ExpressionModel.Expression2)operandStack[-1 + stackTop], ResolveTarget(operandStack[-2 + stackTop]));
    }
}
