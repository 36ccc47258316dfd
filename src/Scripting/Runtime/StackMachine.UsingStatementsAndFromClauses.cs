/*
 * Reduction actions for the console's script parser: each one reads values at fixed offsets below
 * stackTop in operandStack and leaves its product in result. Scope is a shared chain of error
 * reporters. ProcessDelegateCreation, ProcessEventSubscription, ProcessWrapperLoop and
 * ProcessCallSiteBinding push a new ErrorReporter that holds the current text. The Scope.Parent
 * steps in the assignment, chain, restore, close, result-wrap and pending-call reductions store
 * text and pop one level. actionQueue carries a ScopedRewriter from BindHandler to InvokeAndStore
 * and TransferResult, so BindHandler must run first or those two act on null.
 */
using System.Runtime.CompilerServices;
using UnityEngine.UI;
using UnityEngine;

namespace Scripting.Runtime
{
    internal partial class StackMachine
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProcessEntry()
        {
            // The && short-circuits, so ReadNextValue is called only when the top operand is a
            // NoOpCodeNode; when it also returns 373, the body is marked empty before it is used.
            if (operandStack[stackTop] is NoOpNodes.NoOpCodeNode && tokenSource.ReadNextValue() == 373)
            {
                MarkEmptyBody(ResolveTarget(operandStack[stackTop]));
            }
            // The binding kind comes from stackTop-1, the body from the top and the target from
            // stackTop-9, so this reduction spans at least ten stack slots.
            Parameters.ParameterBinding binding = new Parameters.ParameterBinding((Parameters.ParameterBinding.BindingKind)operandStack[stackTop - 1], (CodeModel.CodeNode)operandStack[stackTop], ResolveTarget(operandStack[stackTop - 9]));
            Scope.AppendChild(binding);
            // The binding reaches the tree only through AppendChild; result is whatever
            // DetachHandler returns for the target at stackTop-2.
            result = DetachHandler(ResolveTarget(operandStack[stackTop - 2]));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BindHandler()
        {
            // The target at stackTop-2 is passed to AttachHandler, and the scope is expanded
            // before the binding node is created from it.
            AttachHandler(ResolveTarget(operandStack[stackTop - 2]));
            Scope.SetExpanded(true);
            Hashing.ArgumentSpec spec = (Hashing.ArgumentSpec)operandStack[stackTop];
            // Name and location come from the ArgumentSpec on top, and the node is flagged
            // DeferredBinding.
            BindingNodes.BindingNode bindingNode = new BindingNodes.BindingNode(Scope, spec.Value, BindingNodes.BindingNode.InvocationFlags.DeferredBinding, spec.GetLocation());
            Scope.ReportError(bindingNode);
            // The rewriter goes into actionQueue, not result, so InvokeAndStore can add to it
            // later.
            actionQueue = new Query.Translation.QueryRewriter.ScopedRewriter((Syntax.ExpressionNode)operandStack[stackTop - 1], bindingNode);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void TransferResult()
        {
            // actionQueue is cleared after the handoff, so a later InvokeAndStore with no new
            // BindHandler would call Binding on null.
            result = actionQueue;
            actionQueue = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProcessCatchBlock()
        {
            if (operandStack[stackTop] is NoOpNodes.NoOpCodeNode && tokenSource.ReadNextValue() == 373)
            {
                MarkEmptyBody(ResolveTarget(operandStack[stackTop]));
            }
            // Same shape as ProcessEntry, but a rewriter is built from the ScopedRewriter at
            // stackTop-1, with the target at stackTop-8.
            Query.Translation.QueryRewriter rewriter = new Query.Translation.QueryRewriter((Query.Translation.QueryRewriter.ScopedRewriter)operandStack[stackTop - 1], (CodeModel.CodeNode)operandStack[stackTop], ResolveTarget(operandStack[stackTop - 8]));
            Scope.AppendChild(rewriter);
            result = DetachHandler(ResolveTarget(operandStack[stackTop - 2]));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProcessSwitchBlock()
        {
            if (operandStack[stackTop] is NoOpNodes.NoOpCodeNode && tokenSource.ReadNextValue() == 373)
            {
                MarkEmptyBody(ResolveTarget(operandStack[stackTop]));
            }
            // Unlike ProcessCatchBlock, the rewriter is not appended to Scope; it is returned
            // directly, with the expression at stackTop-2 and the target at stackTop-4.
            result = new Query.Translation.QueryRewriter((ExpressionModel.Expression2)operandStack[stackTop - 2], (CodeModel.CodeNode)operandStack[stackTop], ResolveTarget(operandStack[stackTop - 4]));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProcessNewObject()
        {
            // ReportError(depth) runs before the node is built, as it does in ReleaseFrame.
            ReportError(depth);
            // The explicit null cast picks the constructor overload that takes a CodeNode, giving
            // a rewriter with no body.
            result = new Query.Translation.QueryRewriter((ExpressionModel.Expression2)operandStack[stackTop - 1], (CodeModel.CodeNode)null, ResolveTarget(operandStack[stackTop - 3]));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReleaseFrame()
        {
            // Only reports with the current depth; result is left as it was.
            ReportError(depth);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InvokeAndStore()
        {
            // actionQueue is not cleared here, so repeated calls keep adding expressions to the
            // same rewriter.
            actionQueue.Binding((ExpressionModel.Expression2)operandStack[stackTop]);
            result = actionQueue;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProcessAssignment()
        {
            // AtEnd is reset first; otherwise this matches ProcessChainedCalls.
            tokenSource.AtEnd = false;
            // The as cast yields null when the slot is not a ResolverBase, and the GetRoot call on
            // the next line then throws a NullReferenceException.
            Compiler.Core.ResolverBase resolver = operandStack[stackTop - 1] as Compiler.Core.ResolverBase;
            // The resolver on top is linked as next of the root returned by GetRoot on the lower
            // resolver; that lower resolver stays the result.
            resolver.GetRoot().SetNext((Compiler.Core.ResolverBase)operandStack[stackTop]);
            result = resolver;
            // Text is stored before the pop, so it lands on the scope being closed rather than on
            // its parent.
            Scope.SetText(tokenSource.GetCurrentText());
            Scope = Scope.Parent;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProcessChainedCalls()
        {
            Compiler.Core.ResolverBase resolver = operandStack[stackTop - 1] as Compiler.Core.ResolverBase;
            resolver.GetRoot().SetNext((Compiler.Core.ResolverBase)operandStack[stackTop]);
            result = resolver;
            Scope.SetText(tokenSource.GetCurrentText());
            Scope = Scope.Parent;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProcessScopeRestore()
        {
            tokenSource.AtEnd = false;
            // Passes through the value at stackTop-1 unchanged, after resetting AtEnd and closing
            // the scope.
            result = operandStack[stackTop - 1];
            Scope.SetText(tokenSource.GetCurrentText());
            Scope = Scope.Parent;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProcessScopeClose()
        {
            // Same as ProcessScopeRestore but leaves AtEnd as it was.
            result = operandStack[stackTop - 1];
            Scope.SetText(tokenSource.GetCurrentText());
            Scope = Scope.Parent;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProcessDelegateCreation()
        {
            // The new reporter becomes Scope and stays open after this method returns; the cast on
            // Scope below depends on this line running first.
            Scope = new Diagnostics.Reporting.ErrorReporter(Scope, tokenSource.GetCurrentText());
            Hashing.ArgumentSpec spec = (Hashing.ArgumentSpec)operandStack[stackTop - 2];
            // The path is built from the ArgumentSpec two slots below the top; the target comes
            // from stackTop-3.
            Resolution.PathResolver path = new Resolution.PathResolver(spec.Value, spec.GetLocation());
            Expressions.Defaults.DefaultNodeBuilder item = new Expressions.Defaults.DefaultNodeBuilder((Diagnostics.Reporting.ErrorReporter)Scope, (ExpressionModel.Expression2)operandStack[stackTop], path, ResolveTarget(operandStack[stackTop - 3]));
            result = new Compiler.Resolution.ResolverNode(item);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProcessEventSubscription()
        {
            Scope = new Diagnostics.Reporting.ErrorReporter(Scope, tokenSource.GetCurrentText());
            Hashing.ArgumentSpec spec = (Hashing.ArgumentSpec)operandStack[stackTop - 2];
            Resolution.PathResolver path = new Resolution.PathResolver(spec.Value, spec.GetLocation());
            Expressions.Defaults.DefaultNodeBuilder builder = new Expressions.Defaults.DefaultNodeBuilder((Diagnostics.Reporting.ErrorReporter)Scope, (ExpressionModel.Expression2)operandStack[stackTop], path, ResolveTarget(operandStack[stackTop - 4]));
            // Same as ProcessDelegateCreation, except that a condition sits at stackTop-3, which
            // moves the target down to stackTop-4.
            builder.SetCondition((Syntax.ExpressionNode)operandStack[stackTop - 3]);
            result = new Compiler.Resolution.ResolverNode(builder);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProcessWrapperLoop()
        {
            // Identical in effect to ProcessDelegateCreation.
            Scope = new Diagnostics.Reporting.ErrorReporter(Scope, tokenSource.GetCurrentText());
            Hashing.ArgumentSpec spec = (Hashing.ArgumentSpec)operandStack[stackTop - 2];
            Resolution.PathResolver path = new Resolution.PathResolver(spec.Value, spec.GetLocation());
            Expressions.Defaults.DefaultNodeBuilder item = new Expressions.Defaults.DefaultNodeBuilder((Diagnostics.Reporting.ErrorReporter)Scope, (ExpressionModel.Expression2)operandStack[stackTop], path, ResolveTarget(operandStack[stackTop - 3]));
            result = new Compiler.Resolution.ResolverNode(item);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProcessCallSiteBinding()
        {
            // Identical in effect to ProcessEventSubscription.
            Scope = new Diagnostics.Reporting.ErrorReporter(Scope, tokenSource.GetCurrentText());
            Hashing.ArgumentSpec spec = (Hashing.ArgumentSpec)operandStack[stackTop - 2];
            Resolution.PathResolver path = new Resolution.PathResolver(spec.Value, spec.GetLocation());
            Expressions.Defaults.DefaultNodeBuilder builder = new Expressions.Defaults.DefaultNodeBuilder((Diagnostics.Reporting.ErrorReporter)Scope, (ExpressionModel.Expression2)operandStack[stackTop], path, ResolveTarget(operandStack[stackTop - 4]));
            builder.SetCondition((Syntax.ExpressionNode)operandStack[stackTop - 3]);
            result = new Compiler.Resolution.ResolverNode(builder);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProcessResultWrap()
        {
            Hashing.ArgumentSpec spec = (Hashing.ArgumentSpec)operandStack[stackTop - 3];
            Resolution.PathResolver path = new Resolution.PathResolver(spec.Value, spec.GetLocation());
            // The loop node is built with the inner reporter while it is still Scope, before the
            // pop below.
            result = new Syntax.Loops.LoopNode((Diagnostics.Reporting.ErrorReporter)Scope, path, (ExpressionModel.Expression2)operandStack[stackTop], ResolveTarget(operandStack[stackTop - 4]));
            Scope.SetText(tokenSource.GetCurrentText());
            // After the pop, the path is attached to the enclosing scope, which must also be an
            // ErrorReporter or the cast throws.
            Scope = Scope.Parent;
            ((Diagnostics.Reporting.ErrorReporter)Scope).Attach(path);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProcessPendingCall()
        {
            Hashing.ArgumentSpec spec = (Hashing.ArgumentSpec)operandStack[stackTop - 3];
            Resolution.PathResolver path = new Resolution.PathResolver(spec.Value, spec.GetLocation());
            Syntax.Loops.LoopNode loop = new Syntax.Loops.LoopNode((Diagnostics.Reporting.ErrorReporter)Scope, path, (ExpressionModel.Expression2)operandStack[stackTop], ResolveTarget(operandStack[stackTop - 5]));
            // Like ProcessResultWrap, but the condition at stackTop-4 shifts the target to
            // stackTop-5.
            loop.SetCondition((Syntax.ExpressionNode)operandStack[stackTop - 4]);
            result = loop;
            Scope.SetText(tokenSource.GetCurrentText());
            Scope = Scope.Parent;
            ((Diagnostics.Reporting.ErrorReporter)Scope).Attach(path);
        }
    }
}
