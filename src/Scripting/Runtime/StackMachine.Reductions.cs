/*
 * Reduction actions for a stack-based parser: each method reads values near the top of
 * operandStack, counting back from stackTop, and builds one tree node, list or fragment. It stores
 * that value in result. Source positions come from ResolveTarget applied to a stack slot, or from
 * an ArgumentSpec's GetPosition. Several actions compare accessMode against a level and call
 * ReportUnsupportedFeature, but they still build the node, so parsing carries on after the
 * message. The WithReport variants call ReportError(depth) and build a node with a null operand,
 * so a partial tree is still produced.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using AccessModes;
using App.InitializedCreations;
using ArgumentNodes;
using ArgumentWrappers;
using CallNodes;
using CallResolution;
using Casts;
using TypeArgumentLists;
using CodeWrapping;
using ConditionalNodes;
using Conversions;
using Messages;
using NewArrays;
using Resolvers;
using Syntax;
using Text.Chaining;
using ExpressionModel;
using Hashing;
using DefaultValueExpressions;
using Blocks;
using Syntax.Initializers;
using Ast;
using TypedNodes;
using CallNode = Calls.CallNode;

namespace Scripting.Runtime
{
    internal partial class StackMachine
    {
        /// <summary>
        /// Reads four slots: the position source at stackTop-3, the callee at -2, a fragment at -1
        /// and a block on top. The loop body runs at most once because of the break, so a null
        /// block gives a single diagnostic. The CallNode is then built with that null block and
        /// marked inferred.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BuildCallExpression()
        {
            while (operandStack[stackTop] == null)
            {
                diagnostics.Report(1586, ResolveTarget(operandStack[-3 + stackTop]), StringTable.GetString(54968));
                break;
            }
            CallNode call = new CallNode((ExpressionNode)operandStack[-2 + stackTop], (Fragment)operandStack[-1 + stackTop], (CompiledBlock)operandStack[stackTop], ResolveTarget(operandStack[-3 + stackTop]));
            call.SetInferred(true);
            result = call;
        }

        /// <summary>
        /// At Standard level or below, the construct is reported as unsupported, but the
        /// ExpressionRewriter is still built. Its fragment comes from -1, its block from the top
        /// and its position from -2.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BuildAssignment()
        {
            if (accessMode <= AccessMode.Standard)
            {
                ReportUnsupportedFeature(ResolveTarget(operandStack[-2 + stackTop]), StringTable.GetString(55084));
            }
            result = new ExpressionRewriter((Fragment)operandStack[-1 + stackTop], (CompiledBlock)operandStack[stackTop], ResolveTarget(operandStack[-2 + stackTop]));
        }

        /// <summary>
        /// Reaches six slots deep. The diagnostic points at the position from stackTop-1, while the
        /// CallNode takes its expression from -5 and its position from -6, and it gets no block.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReportAndBuildNode()
        {
            diagnostics.Report(178, ResolveTarget(operandStack[-1 + stackTop]), StringTable.GetString(55134));
            result = new CallNode((ExpressionNode)operandStack[-5 + stackTop], (CompiledBlock)null, ResolveTarget(operandStack[-6 + stackTop]));
        }
        /// <summary>
        /// ReportError is given the current depth. The CallEmitter then gets the expression at -1,
        /// a null second argument and the position from -2.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BuildNewObject()
        {
            ReportError(depth);
            result = new CallEmitter((ExpressionNode)operandStack[-1 + stackTop], null, ResolveTarget(operandStack[-2 + stackTop]));
        }

        /// <summary>
        /// Steps tokenSource.Column back by one before passing the top value through unchanged, so
        /// any later read of Column sees the lower value.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PopPendingReference()
        {
            tokenSource.Column--;
            result = operandStack[stackTop];
        }

        /// <summary>
        /// The item list is at -1 and the position source at -3; the slot at -2 is not read. Owner
        /// is passed to the initializer.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BuildListInitializer()
        {
            if (accessMode <= AccessMode.Standard)
            {
                ReportUnsupportedFeature(ResolveTarget(operandStack[-3 + stackTop]), StringTable.GetString(55226));
            }
            result = new ListInitializerNode((List<ListItem>)operandStack[-1 + stackTop], Owner, ResolveTarget(operandStack[-3 + stackTop]));
        }

        /// <summary>
        /// Starts a new item list holding only the top item. For items a, b, c, this action makes
        /// [a], and two calls to AppendListItems2 then return that same list as [a, b, c].
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CollectListItems2()
        {
            List<ListItem> items = new List<ListItem>(4);
            items.Add((ListItem)operandStack[stackTop]);
            result = items;
        }

        /// <summary>
        /// The existing list is two slots below the new item, and the slot between is skipped. The
        /// list is mutated and returned as the same instance, not copied.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendListItems2()
        {
            List<ListItem> items = (List<ListItem>)operandStack[-2 + stackTop];
            items.Add((ListItem)operandStack[stackTop]);
            result = items;
        }

        /// <summary>
        /// The ArgumentSpec at -2 supplies the item's name value and position, and the value
        /// expression is on top.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BuildKeyValueNode()
        {
            ArgumentSpec spec = (ArgumentSpec)operandStack[-2 + stackTop];
            result = new ListItem((Expression2)operandStack[stackTop], spec.Value, spec.GetPosition());
        }
        /// <summary>
        /// With only a spec on top, the value expression is a ScopedResolver built from that spec's
        /// value and position. The item's name, value and position therefore all come from one
        /// spec.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BuildKeyValueWithCopy()
        {
            ArgumentSpec spec = (ArgumentSpec)operandStack[stackTop];
            result = new ListItem((Expression2)new ScopedResolver(spec.Value, spec.GetPosition()), spec.Value, spec.GetPosition());
        }

        /// <summary>
        /// The ConditionalNode serves as the item's value and also supplies its name and position.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BuildMemberAccess()
        {
            ConditionalNode node = (ConditionalNode)operandStack[stackTop];
            result = new ListItem((Expression2)node, node.Name(), node.GetPosition());
        }
        /// <summary>
        /// Takes its position from the token source rather than from a stack slot, and leaves
        /// result null so no item is produced.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReportInitializerError()
        {
            diagnostics.Report(746, tokenSource.CurrentPosition(), StringTable.GetString(55260));
            result = null;
        }

        /// <summary>
        /// Calls SetNext on the fragment at -1 with the top fragment, then returns the fragment at
        /// -1. The result is therefore the earlier of the two fragments.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AssignIndexedValue()
        {
            ((Fragment)operandStack[-1 + stackTop]).SetNext((Fragment)operandStack[stackTop]);
            result = operandStack[-1 + stackTop];
        }

        /// <summary>
        /// Always passes a first argument of 1, whereas BuildStringLiteral reads that int from the
        /// stack slot at -1.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BuildIntegerLiteral()
        {
            result = Fragment.Create(1, ResolveTarget(operandStack[-1 + stackTop]));
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BuildStringLiteral()
        {
            result = Fragment.Create((int)operandStack[-1 + stackTop], ResolveTarget(operandStack[-2 + stackTop]));
        }

        /// <summary>
        /// Passes 0 where BuildBlockNode passes an expression list, and attaches actionQueue in the
        /// same way.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BuildEmptyBlock()
        {
            CompiledBlock block = new CompiledBlock(0, ResolveTarget(operandStack[-1 + stackTop]));
            block.Attach(actionQueue);
            result = block;
        }
        /// <summary>
        /// The expression list is at -2 and the position at -3; the top slot is not read.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BuildBlockNode()
        {
            CompiledBlock block;
            block = new CompiledBlock((List<Expression2>)operandStack[-2 + stackTop], ResolveTarget(operandStack[-3 + stackTop]));
            block.Attach(actionQueue);
            result = block;
        }

        /// <summary>
        /// Starts an argument list with capacity 4 holding the top expression; AppendArguments then
        /// grows this same instance.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BuildArgumentList()
        {
            List<Expression2> arguments = new List<Expression2>(4);
            arguments.Add((Expression2)operandStack[stackTop]);
            result = arguments;
        }

        /// <summary>
        /// As with list items, the list sits two slots below the new argument and is returned
        /// without copying.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendArguments()
        {
            List<Expression2> arguments = (List<Expression2>)operandStack[-2 + stackTop];
            arguments.Add((Expression2)operandStack[stackTop]);
            result = arguments;
        }
        /// <summary>
        /// Wraps the expression at -1 in an ArgumentWrapper, taking the position from -3.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BuildUnaryNode()
        {
            result = new ArgumentWrapper((ExpressionNode)operandStack[-1 + stackTop], ResolveTarget(operandStack[-3 + stackTop]));
        }
        /// <summary>
        /// Reports a syntax error at the token source's current position and yields null instead of
        /// a node.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReleaseAndClear()
        {
            ReportSyntaxError(tokenSource.CurrentPosition());
            result = null;
        }

        /// <summary>
        /// Only levels strictly below Standard are reported here, unlike the &lt;= test in
        /// BuildAssignment. The top value is passed through unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReportUnknownSymbol()
        {
            if (accessMode < AccessMode.Standard)
            {
                ReportUnsupportedFeature(ResolveTarget(operandStack[stackTop]), StringTable.GetString(53990));
            }
            result = operandStack[stackTop];
        }
        /// <summary>
        /// Reports only when accessMode equals Basic exactly; the spec at -1 is returned at every
        /// level.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProcessTokenSequence()
        {
            ArgumentSpec spec = (ArgumentSpec)operandStack[-1 + stackTop];
            if (accessMode == AccessMode.Basic)
            {
                ReportUnsupportedFeature(spec.GetPosition(), StringTable.GetString(55530));
            }
            result = spec;
        }

        /// <summary>
        /// Uses the same layout as BuildConversionNode and BuildCastNode: the operand at -1 and the
        /// position at -3.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BuildTypedNode()
        {
            result = new TypedNode((Expression2)operandStack[-1 + stackTop], ResolveTarget(operandStack[-3 + stackTop]));
        }

        /// <summary>
        /// Unlike the WithReport variants of ConversionNode and CastNode, this one still reads its
        /// operand from -1 and its position from -3.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BuildTypedNodeWithReport()
        {
            ReportError(depth);
            result = new TypedNode((Expression2)operandStack[-1 + stackTop], ResolveTarget(operandStack[-3 + stackTop]));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BuildConversionNode()
        {
            result = new ConversionNode((Expression2)operandStack[-1 + stackTop], ResolveTarget(operandStack[-3 + stackTop]));
        }
        /// <summary>
        /// Passes a null operand and reads the position from -1, so only two slots are expected
        /// here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BuildConversionNodeWithReport()
        {
            ReportError(depth);
            result = new ConversionNode(null, ResolveTarget(operandStack[-1 + stackTop]));
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BuildCastNode()
        {
            result = new CastNode((Expression2)operandStack[-1 + stackTop], ResolveTarget(operandStack[-3 + stackTop]));
        }

        /// <summary>
        /// Mirrors BuildConversionNodeWithReport: ReportError(depth), a null operand and the
        /// position from -1.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BuildCastNodeWithReport()
        {
            ReportError(depth);
            result = new CastNode(null, ResolveTarget(operandStack[-1 + stackTop]));
        }

        /// <summary>
        /// Reads four slots. The expression at -3 is wrapped in an ArgumentNode positioned by -2,
        /// the spec at -1 gives the name and position, and the TypeGroup is on top.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BuildBinaryNode()
        {
            ArgumentSpec spec = (ArgumentSpec)operandStack[-1 + stackTop];
            result = new ConditionalNode((Expression2)new ArgumentNode((Expression2)operandStack[-3 + stackTop], ResolveTarget(operandStack[-2 + stackTop])), spec.Value, (TypeGroup)operandStack[stackTop], spec.GetPosition());
        }

        /// <summary>
        /// Resets state to its default value before passing the value at -1 through.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ClearStateAndStore()
        {
            state = default(ExecutionState);
            result = operandStack[-1 + stackTop];
        }

        /// <summary>
        /// Reports below Standard but still builds a ChainedResolver from the expression at -1,
        /// with the position from -3.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BuildIndexerNode()
        {
            if (accessMode < AccessMode.Standard)
            {
                ReportUnsupportedFeature(ResolveTarget(operandStack[-3 + stackTop]), StringTable.GetString(55584));
            }
            result = new ChainedResolver((Expression2)operandStack[-1 + stackTop], ResolveTarget(operandStack[-3 + stackTop]));
        }

        /// <summary>
        /// Needs Extended level; any lower level is reported, yet the NewArrayNode is still built
        /// from the top slot's position alone.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BuildNewArrayNode()
        {
            if (accessMode < AccessMode.Extended)
            {
                ReportUnsupportedFeature(ResolveTarget(operandStack[stackTop]), StringTable.GetString(55636));
            }
            result = new NewArrayNode(ResolveTarget(operandStack[stackTop]));
        }

        /// <summary>
        /// Builds a CallResolver from the expression node at -2 and the expression on top,
        /// positioned by -3; the slot at -1 is not read.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BuildConditionalNode()
        {
            result = new CallResolver((ExpressionNode)operandStack[-2 + stackTop], (Expression2)operandStack[stackTop], ResolveTarget(operandStack[-3 + stackTop]));
        }
    }
}
