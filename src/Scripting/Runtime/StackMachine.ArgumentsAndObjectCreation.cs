/*
 * Parser reduction actions that each read the operand stack and leave one value in result: a list,
 * a list item, a syntax node or a call. operandStack[stackTop] holds the newest symbol, and
 * negative offsets reach older symbols of the same rule. List actions come in pairs: one creates a
 * list from the top operand, and another appends the top operand to the list found two slots down.
 * Mode checks compare accessMode with fixed thresholds and report problems without stopping, so
 * the node is still built after any report.
 */
using System;
using System.Collections.Generic;
using Hashing;
using BindingNodes;
using Blocks;
using ParameterArrays;
using Scanning;
using Markers;
using CallNode = Calls.CallNode;

namespace Scripting.Runtime
{
    internal partial class StackMachine
    {
        /// <summary>
        /// Builds a CallFrame from the list three slots down and the top expression. The slot four
        /// down serves as both the location of any report and the frame's own location.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void BuildFrameFromOperands()
        {
            if ((int)accessMode < 6)
            {
                ReportUnsupportedFeature(ResolveTarget(operandStack[-4 + stackTop]), Messages.StringTable.Get(54554));
            }
            result = new CallFrame((Compilation.NodeList)operandStack[-3 + stackTop], (ExpressionModel.Expression2)operandStack[stackTop], ResolveTarget(operandStack[-4 + stackTop]));
        }

        /// <summary>
        /// Reports diagnostic 1920 at the location resolved from the slot below the top, then wraps
        /// that same location in a FaultException as the result.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ReportFaultAndWrap()
        {
            diagnostics.Report(1920, ResolveTarget(operandStack[-1 + stackTop]), Messages.StringTable.Get(54602));
            result = new FaultException(ResolveTarget(operandStack[-1 + stackTop]));
        }

        /// <summary>
        /// Starts an argument list that holds only the top list item. A later append action grows
        /// it from two slots down.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CollectArguments()
        {
            Compilation.NodeList list = new Compilation.NodeList(4);
            list.Add((Ast.ListItem)operandStack[stackTop]);
            result = list;
        }

        /// <summary>
        /// Appends the top item to the list two slots down. When accessMode is below 72 and the
        /// list's current last item is a Sentinel, that sentinel is reported before the append,
        /// whatever the new item is. The list is assumed to already hold at least one item.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CollectUntilSentinel()
        {
            Compilation.NodeList list = (Compilation.NodeList)operandStack[-2 + stackTop];
            if ((int)accessMode < 72 && list[list.Count - 1] is Sentinel)
            {
                ReportSentinelNotLast((Sentinel)list[list.Count - 1]);
            }
            list.Add((Ast.ListItem)operandStack[stackTop]);
            result = list;
        }

        /// <summary>
        /// Appends a Sentinel and reports each earlier Sentinel with the same name at that earlier
        /// sentinel's location. For example, adding Sentinel x to [item, Sentinel x] gives one
        /// report and a three-item list, because the duplicate is still added.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void MatchBindingsInSegments()
        {
            Compilation.NodeList list = (Compilation.NodeList)operandStack[-2 + stackTop];
            Sentinel sentinel = (Sentinel)operandStack[stackTop];
            for (int i = 0; i < list.Count; i++)
            {
                Sentinel existing = list[i] as Sentinel;
                if (existing != null && existing.Name == sentinel.Name)
                {
                    diagnostics.ReportFormat(1740, existing.GetLocation(), Messages.StringTable.Get(54682), existing.Name);
                }
            }
            list.Add(sentinel);
            result = list;
        }

        /// <summary>
        /// When tokenSource.kind is -1, character code 41 is pushed back into the reader before the
        /// error is reported at the current depth. The value two slots down passes through
        /// unchanged as the result.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void DrainReader()
        {
            if (tokenSource.kind == -1)
            {
                tokenSource.UnreadChar(41);
            }
            ReportError(depth);
            result = operandStack[-2 + stackTop];
        }

        /// <summary>
        /// Reports diagnostic 839 at the resolved location and clears result, so this rule produces
        /// no value.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ReportFaultAndClear()
        {
            diagnostics.Report(839, ResolveTarget(operandStack[-1 + stackTop]), Messages.StringTable.Get(54776));
            result = null;
        }

        /// <summary>
        /// Wraps the top expression as a Ref-kind list item.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void PushFirstArgument()
        {
            result = new Ast.ListItem((ExpressionModel.Expression2)operandStack[stackTop], Ast.ListItem.ArgumentKind.Ref);
        }

        /// <summary>
        /// Wraps the top expression as an Out-kind list item.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void PushSecondArgument()
        {
            result = new Ast.ListItem((ExpressionModel.Expression2)operandStack[stackTop], Ast.ListItem.ArgumentKind.Out);
        }

        /// <summary>
        /// Builds a ParameterArraySource from the list one slot down, located at the slot three
        /// down, and wraps it as a list item.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void PushWrappedValue()
        {
            result = new Ast.ListItem(new ParameterArraySource((Compilation.NodeList)operandStack[-1 + stackTop], ResolveTarget(operandStack[-3 + stackTop])));
        }

        /// <summary>
        /// Builds a ParameterArraySource that has only a location, taken from the slot two down.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void PushSingleWrappedValue()
        {
            result = new Ast.ListItem(new ParameterArraySource(ResolveTarget(operandStack[-2 + stackTop])));
        }

        /// <summary>
        /// Reports the feature when accessMode is below 7, then binds the top ArgumentSpec's value
        /// and position as a BindingNode in Scope. Scope.ReportError receives the binding before
        /// the ScanResult pairs it with the expression one slot down.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ApplySegmentRecords()
        {
            if ((int)accessMode < 7)
            {
                ReportUnsupportedFeature(ResolveTarget(operandStack[-1 + stackTop]), Messages.StringTable.Get(54824));
            }
            ArgumentSpec spec = (ArgumentSpec)operandStack[stackTop];
            BindingNode binding = new BindingNode(Scope, spec.Value, spec.GetPosition());
            Scope.ReportError(binding);
            result = new ScanResult((Syntax.ExpressionNode)operandStack[-1 + stackTop], binding);
        }

        /// <summary>
        /// Builds a ProxyNode from the expression three slots down and the list on top, located at
        /// the slot two down.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CreateContinuationFromOperands()
        {
            result = new App.Lookup.ProxyNode((ExpressionModel.Expression2)operandStack[-3 + stackTop], (Compilation.NodeList)operandStack[-1 + stackTop], ResolveTarget(operandStack[-2 + stackTop]));
        }

        /// <summary>
        /// Uses the same layout as the plain continuation but shifted by one slot: the expression
        /// is four down, and the slot three down gives the location of the accessMode-below-6
        /// report. The node is then marked Strict.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CreateGuardedContinuation()
        {
            if ((int)accessMode < 6)
            {
                ReportUnsupportedFeature(ResolveTarget(operandStack[-3 + stackTop]), Messages.StringTable.Get(54486));
            }
            App.Lookup.ProxyNode node = new App.Lookup.ProxyNode((ExpressionModel.Expression2)operandStack[-4 + stackTop], (Compilation.NodeList)operandStack[-1 + stackTop], ResolveTarget(operandStack[-2 + stackTop]));
            node.Strict = true;
            result = node;
        }

        /// <summary>
        /// Reports an error at the current depth, then builds the same three-operand ProxyNode as
        /// the plain continuation.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void RestoreAndCreateContinuation()
        {
            ReportError(depth);
            result = new App.Lookup.ProxyNode((ExpressionModel.Expression2)operandStack[-3 + stackTop], (Compilation.NodeList)operandStack[-1 + stackTop], ResolveTarget(operandStack[-2 + stackTop]));
        }

        /// <summary>
        /// Reports at the current depth and builds a ProxyNode with no list. The expression is two
        /// slots down and the location is one slot down.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CreateUnguardedContinuation()
        {
            ReportError(depth);
            result = new App.Lookup.ProxyNode((ExpressionModel.Expression2)operandStack[-2 + stackTop], null, ResolveTarget(operandStack[-1 + stackTop]));
        }

        /// <summary>
        /// Starts a plain List of expressions for StartExecution, which reads it back later as its
        /// argument list.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void BuildValueList()
        {
            List<ExpressionModel.Expression2> values = new List<ExpressionModel.Expression2>(4);
            values.Add((ExpressionModel.Expression2)operandStack[stackTop]);
            result = values;
        }

        /// <summary>
        /// Appends the top expression to the list two slots down and returns the same list
        /// instance.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AppendToValueList()
        {
            List<ExpressionModel.Expression2> values = (List<ExpressionModel.Expression2>)operandStack[-2 + stackTop];
            values.Add((ExpressionModel.Expression2)operandStack[stackTop]);
            result = values;
        }

        /// <summary>
        /// Same shape as CollectArguments: a new NodeList holding only the top list item.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void BuildSegmentList()
        {
            Compilation.NodeList list = new Compilation.NodeList(4);
            list.Add((Ast.ListItem)operandStack[stackTop]);
            result = list;
        }

        /// <summary>
        /// Differs from CollectUntilSentinel in one way: a trailing Sentinel is reported only when
        /// the incoming item is not itself a Sentinel. For example, [a, S] plus S2 gives no report,
        /// while [a, S] plus b reports S; both cases append.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ProcessSegments()
        {
            Compilation.NodeList list = (Compilation.NodeList)operandStack[-2 + stackTop];
            if ((int)accessMode < 72 && list[list.Count - 1] is Sentinel && !(operandStack[stackTop] is Sentinel))
            {
                ReportSentinelNotLast((Sentinel)list[list.Count - 1]);
            }
            list.Add((Ast.ListItem)operandStack[stackTop]);
            result = list;
        }

        /// <summary>
        /// Wraps the location three slots down in an ExpressionEmitter and uses it as the
        /// ProxyNode's expression.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CreateNamedContinuation()
        {
            result = new App.Lookup.ProxyNode(new Emit.Expressions.ExpressionEmitter(ResolveTarget(operandStack[-3 + stackTop])), (Compilation.NodeList)operandStack[-1 + stackTop], ResolveTarget(operandStack[-2 + stackTop]));
        }

        /// <summary>
        /// Reports at the current depth and builds a ProxyNode that has only a location.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CreateEmptyContinuation()
        {
            ReportError(depth);
            result = new App.Lookup.ProxyNode(null, null, ResolveTarget(operandStack[-1 + stackTop]));
        }

        /// <summary>
        /// Takes the branch from the top operand. When it is null, the result is a CallEmitter and
        /// no mode check runs. Otherwise accessMode at or below 2 is reported and a TreeRewriter
        /// also receives the top ExpressionList. Both branches read the expression four down, the
        /// list two down and the location five down.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CreateProcedureCalls()
        {
            if (operandStack[stackTop] == null)
            {
                result = new CodeWrapping.CallEmitter((Syntax.ExpressionNode)operandStack[-4 + stackTop], (Compilation.NodeList)operandStack[-2 + stackTop], ResolveTarget(operandStack[-5 + stackTop]));
                return;
            }
            if ((int)accessMode <= 2)
            {
                ReportUnsupportedFeature(ResolveTarget(operandStack[-5 + stackTop]), Messages.StringTable.Get(54876));
            }
            result = new InitializedCreations.TreeRewriter((Syntax.ExpressionNode)operandStack[-4 + stackTop], (Compilation.NodeList)operandStack[-2 + stackTop], (QueryExpressions.ExpressionList)operandStack[stackTop], ResolveTarget(operandStack[-5 + stackTop]));
        }

        /// <summary>
        /// Handles the rewriter form that has no argument list: it passes null for the list and
        /// reads the expression and location one slot closer to the top.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CreateRewriterWithoutArguments()
        {
            if ((int)accessMode <= 2)
            {
                ReportUnsupportedFeature(ResolveTarget(operandStack[-2 + stackTop]), Messages.StringTable.Get(54918));
            }
            result = new InitializedCreations.TreeRewriter((Syntax.ExpressionNode)operandStack[-1 + stackTop], null, (QueryExpressions.ExpressionList)operandStack[stackTop], ResolveTarget(operandStack[-2 + stackTop]));
        }

        /// <summary>
        /// Reads seven slots, with the call's location six down. The Fragment is sized to the
        /// argument count, so three arguments give a count of 3. It is chained to the fragment one
        /// slot down before the CallNode is built and marked explicit.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void StartExecution()
        {
            Syntax.ExpressionNode target = (Syntax.ExpressionNode)operandStack[-5 + stackTop];
            List<ExpressionModel.Expression2> arguments = (List<ExpressionModel.Expression2>)operandStack[-3 + stackTop];
            Text.Chaining.Fragment fragment = new Text.Chaining.Fragment(arguments.Count, ResolveTarget(operandStack[-4 + stackTop]));
            fragment.SetNext((Text.Chaining.Fragment)operandStack[-1 + stackTop]);
            CallNode call = new CallNode(target, arguments, fragment, (CompiledBlock)operandStack[stackTop], ResolveTarget(operandStack[-6 + stackTop]));
            call.SetExplicit(true);
            result = call;
        }
    }
}
