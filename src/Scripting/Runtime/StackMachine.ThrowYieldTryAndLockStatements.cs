/*
 * Reduction steps for the parser. Each method reads values already pushed on operandStack, where
 * operandStack[stackTop] is the most recent and stackTop - n lies n slots deeper, and stores the
 * node it builds in result for the parser to take. ResolveTarget turns a stack slot into the
 * source location stored on the node. Variants that begin with ReportError(depth) build the same
 * kind of node as their plain twins, so an error path still yields a node. ProcessPendingUpdate
 * parks its binding in actionQueue rather than in result, and FlushActionQueue later hands that
 * binding out and clears it, so the two must run in that order.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using App.Traversal;
using App.Tree;
using ArgumentLexing;
using CodeModel;
using CodeRewriting;
using IlEmit;
using NoOpNodes;
using Syntax;
using Hashing;
using BindingNodes;
using EmitNodes;
using ReturnStatements;
using ExpressionModel;
using Instructions;
using Parameters;
using AccessModes;
using Context;
using Messages;

namespace Scripting.Runtime
{
    using ParameterBinding = global::Parameters.ParameterBinding;

    internal partial class StackMachine
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void NewValueFromStack()
        {
            // The expression is one slot below the top and the slot beneath it supplies the
            // location; the top slot itself is not read.
            result = new EmitterBlockBase((Expression2)operandStack[stackTop - 1], ResolveTarget(operandStack[stackTop - 2]));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void NewValueAfterError()
        {
            ReportError(depth);
            result = new EmitterBlockBase((Expression2)operandStack[stackTop - 1], ResolveTarget(operandStack[stackTop - 2]));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void NewValueWithoutType()
        {
            ReportError(depth);
            // With no expression on the stack the layout shrinks by one, so the location moves up
            // to stackTop - 1 and the expression is passed as null.
            result = new EmitterBlockBase(null, ResolveTarget(operandStack[stackTop - 1]));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void NewWrappedRef()
        {
            // Same two-slot layout as NewValueFromStack, but the result is a WrappedReference
            // instead of an EmitterBlockBase.
            result = new WrappedReference((Expression2)operandStack[stackTop - 1], ResolveTarget(operandStack[stackTop - 2]));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void NewWrappedRefWithoutType()
        {
            result = new WrappedReference(null, ResolveTarget(operandStack[stackTop - 1]));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void NewWrappedRefAfterSync()
        {
            ReportError(depth);
            result = new WrappedReference((Expression2)operandStack[stackTop - 1], ResolveTarget(operandStack[stackTop - 2]));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void NewWrappedRefWithoutTypeAfterError()
        {
            ReportError(depth);
            result = new WrappedReference(null, ResolveTarget(operandStack[stackTop - 1]));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProcessStatusCheck()
        {
            // Layout: spec at stackTop - 3, optional expression at stackTop - 1, and the top slot,
            // used only to locate the missing-expression report.
            ArgumentSpec spec = (ArgumentSpec)operandStack[stackTop - 3];
            // The checks form an else-if chain, so at most one diagnostic comes out per call, and
            // the node below is built whichever branch ran.
            if (spec.Value != StringTable.Get(58848))
            {
                diagnostics.Report(1003, spec.GetLocation(), StringTable.Get(58544));
            }
            else if (operandStack[stackTop - 1] == null)
            {
                diagnostics.Report(1627, ResolveTarget(operandStack[stackTop]), StringTable.Get(58862));
            }
            else if (accessMode == AccessMode.Restricted)
            {
                ReportWarning(spec.GetLocation(), StringTable.Get(58942));
            }
            // The root scope is invalidated on every path, including after a diagnostic.
            Scope.Root.Invalidate();
            result = new StatusCheckNode((Expression2)operandStack[stackTop - 1], spec.GetLocation());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProcessStatusCheckAlternate()
        {
            // Reports the parser error first, then follows exactly the same steps as
            // ProcessStatusCheck.
            ReportError(depth);
            ArgumentSpec spec = (ArgumentSpec)operandStack[stackTop - 3];
            if (spec.Value != StringTable.Get(58848))
            {
                diagnostics.Report(1003, spec.GetLocation(), StringTable.Get(58544));
            }
            else if (operandStack[stackTop - 1] == null)
            {
                diagnostics.Report(1627, ResolveTarget(operandStack[stackTop]), StringTable.Get(58862));
            }
            else if (accessMode == AccessMode.Restricted)
            {
                ReportWarning(spec.GetLocation(), StringTable.Get(58942));
            }
            Scope.Root.Invalidate();
            result = new StatusCheckNode((Expression2)operandStack[stackTop - 1], spec.GetLocation());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ResetFlagsAndAssign()
        {
            // Only two slots matter here: the spec at stackTop - 2, and no expression operand is
            // read.
            ArgumentSpec spec = (ArgumentSpec)operandStack[stackTop - 2];
            if (spec.Value != StringTable.Get(58848))
            {
                diagnostics.Report(1003, spec.GetLocation(), StringTable.Get(58544));
            }
            else if (accessMode == AccessMode.Restricted)
            {
                ReportWarning(spec.GetLocation(), StringTable.Get(58942));
            }
            // The context state is marked modified on every path, even when a diagnostic was
            // reported above.
            Scope.Context.GetState().SetModified(true);
            result = new FlagResetNode(spec.GetLocation());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void NewTripleArgValue()
        {
            // Location comes from stackTop - 3, the code node from stackTop - 2 and the node type
            // from the top; stackTop - 1 is skipped.
            result = new EmitNode((CodeNode)operandStack[stackTop - 2], (EmitNodeType)operandStack[stackTop], ResolveTarget(operandStack[stackTop - 3]));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void NewListBackedValue()
        {
            // The layout node and instruction list are first wrapped in a MethodRewriter with no
            // location and a true flag; the EmitNode's own location sits four slots down.
            result = new EmitNode(new MethodRewriter((LayoutNode)operandStack[stackTop - 3], (List<Instruction>)operandStack[stackTop - 2], SourceLocation.None, true), (EmitNodeType)operandStack[stackTop], ResolveTarget(operandStack[stackTop - 4]));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void NewNullableWrapper()
        {
            ReportErrorAt(1524, depth);
            // On this error path the list is null, the flag is false, and the MethodRewriter
            // itself becomes the result rather than being wrapped in an EmitNode.
            result = new MethodRewriter((LayoutNode)operandStack[stackTop - 1], null, ResolveTarget(operandStack[stackTop - 2]), false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BuildListFromStack()
        {
            // Starts a new instruction list holding only the top item; CollectLastListItems then
            // appends to this same list object.
            List<Instruction> list = new List<Instruction>(2);
            list.Add((Instruction)operandStack[stackTop]);
            result = list;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CollectLastListItems()
        {
            List<Instruction> list = (List<Instruction>)operandStack[stackTop - 1];
            Instruction item = (Instruction)operandStack[stackTop];
            // The list is never empty here because BuildListFromStack always seeds it with one
            // item; if that last item is terminal with no next, the report is placed at the new
            // item, which is still appended.
            Instruction last = list[list.Count - 1];
            if (last.IsTerminal() && last.GetNext() == null)
            {
                diagnostics.Report(1017, item.Target, StringTable.Get(58964));
            }
            list.Add(item);
            result = list;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BuildItemWithArgument()
        {
            // Type from the top, entry from stackTop - 1, location from stackTop - 2.
            Instruction instruction = new Instruction((EmitNodeType)operandStack[stackTop], ResolveTarget(operandStack[stackTop - 2]));
            instruction.AddEntry((KeyedEntry)operandStack[stackTop - 1]);
            result = instruction;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BuildTrackedItem()
        {
            // The handler is attached at the stackTop - 3 location before the instruction is
            // built.
            AttachHandler(ResolveTarget(operandStack[stackTop - 3]));
            Instruction instruction = new Instruction((EmitNodeType)(object)Scope, ResolveTarget(operandStack[stackTop - 4]));
            instruction.SetExpression((ExpressionNode)operandStack[stackTop - 2]);
            // The slot at stackTop - 1 is optional; when it is null the instruction gets no
            // binding and nothing is passed to the scope.
            if (operandStack[stackTop - 1] != null)
            {
                ArgumentSpec spec = (ArgumentSpec)operandStack[stackTop - 1];
                instruction.AddBinding(new BindingNode(Scope, spec.Value, spec.GetLocation()));
                Scope.ReportError(instruction.GetBinding());
            }
            result = instruction;
            // The token source flag is set only after the instruction is complete.
            tokenSource.IsBoolean = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InvokeItemMethodOnStack()
        {
            ((Instruction)operandStack[stackTop - 1]).AddEntry((KeyedEntry)operandStack[stackTop]);
            // The same instruction object is mutated and returned, so repeated reductions keep
            // adding entries to it.
            result = operandStack[stackTop - 1];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void NewItemFromStack()
        {
            // Depth 378 gets its own diagnostic at the current token location; every other depth
            // falls back to the generic error.
            if (depth != 378)
            {
                ReportError(depth);
            }
            else
            {
                diagnostics.Report(1015, tokenSource.GetLocation(), StringTable.Get(59060));
            }
            // Built with a null node type so parsing can continue past the error.
            result = new Instruction((EmitNodeType)null, ResolveTarget(operandStack[stackTop - 2]));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ClearAndSetNull()
        {
            // The handler is detached before the error is reported, and result is cleared so no
            // node is produced.
            DetachHandler(SourceLocation.None);
            ReportError(depth);
            result = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void NewKeyedEntry()
        {
            // Because the comparison uses enum order, every mode at or below Extended gets the
            // warning; the warning and the entry both use the stackTop - 4 location.
            if (accessMode <= AccessMode.Extended)
            {
                ReportWarning(ResolveTarget(operandStack[stackTop - 4]), StringTable.Get(59214));
            }
            result = new KeyedEntry((Expression2)operandStack[stackTop - 1], ResolveTarget(operandStack[stackTop - 4]));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReportIfNotEnabled()
        {
            // Only a report is made; result is left as it was.
            if (!Options2.IsEnabled)
            {
                ReportUnsupported(ResolveTarget(operandStack[stackTop]));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CreateTypedCast()
        {
            // Short-circuit evaluation means ReadNextValue is called only when the operand is a
            // NoOpCodeNode; the cast node is built whether or not the report is made.
            if (operandStack[stackTop] is NoOpCodeNode && tokenSource.ReadNextValue() == 373)
            {
                ReportRedundantCast(ResolveTarget(operandStack[stackTop]));
            }
            result = new TypedCastNode((Expression2)operandStack[stackTop - 2], (CodeNode)operandStack[stackTop], ResolveTarget(operandStack[stackTop - 4]));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void NewValueWithNullArg()
        {
            ReportError(depth);
            // Error variant: no code node is on the stack, so the expression is at stackTop - 1,
            // the location at stackTop - 3, and the code argument is null.
            result = new TypedCastNode((Expression2)operandStack[stackTop - 1], null, ResolveTarget(operandStack[stackTop - 3]));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProcessPendingUpdate()
        {
            // The handler is attached and the scope expanded before the binding is created with
            // the PendingUpdate flag.
            AttachHandler(ResolveTarget(operandStack[stackTop - 2]));
            Scope.SetExpanded(true);
            ArgumentSpec spec = (ArgumentSpec)operandStack[stackTop];
            BindingNode binding = new BindingNode(Scope, spec.Value, BindingNode.InvocationFlags.PendingUpdate, spec.GetLocation());
            Scope.ReportError(binding);
            // result is not set here; the pair waits in actionQueue until FlushActionQueue runs.
            actionQueue = new ParameterBinding.BindingKind((ExpressionNode)operandStack[stackTop - 1], binding);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void FlushActionQueue()
        {
            // Clearing the queue after reading it means a second flush yields null instead of the
            // same binding again.
            result = actionQueue;
            actionQueue = null;
        }
    }
}
