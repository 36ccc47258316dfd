/*
 * Reduction actions for a stack-driven parser, each reading fixed slots of operandStack counted
 * down from stackTop and storing one syntax node or item list in result. Slots a method skips hold
 * tokens that shape the rule but carry no data into the node. ArgumentSpec slots supply both a
 * Value and a source location for the node they feed. List-building actions grow one
 * List<Expression2> in place across successive reductions. Templated, typed-assignment and
 * reference forms are checked against accessMode before they are built.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using App.Dynamic.Reducers;
using App.MemberSearch;
using App.Resolving;
using Compilation;
using Emit.Expressions;
using Literals.String;
using Placeholders;
using PrefixCompletion;
using QueryExpressions;
using Resolvers;
using Templating;
using Binding4 = TupleLiteralElements.Binding4;
using Expression2 = ExpressionModel.Expression2;
using StringTable = Messages.StringTable;
using TypeGroup = TypeArgumentLists.TypeGroup;
using Hashing;
using BinaryNodes;
using Bindings;
using ConditionalNodes;
using MemberInitializers;
using AccessModes;

namespace Scripting.Runtime
{
    internal partial class StackMachine
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PushArithmetic()
        {
            // The slot two below the top supplies both the bound value and the location, and the
            // top slot is the expression it is bound to.
            ArgumentSpec variable = (ArgumentSpec) operandStack[stackTop - 2];
            result = new Binding4(variable.Value, (Expression2) operandStack[stackTop], variable.GetLocation());
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PushListOperation()
        {
            // Any mode ordered below Extended gets a not-allowed report naming the opening
            // literal, and the CompositeNode is still built afterwards in this method.
            if (accessMode < AccessMode.Extended)
            {
                ReportNotAllowed(ResolveTarget(operandStack[stackTop - 2]), StringTable.Get(54442));
            }
            // Three consecutive slots form the node: an opening literal, the items gathered by
            // CollectListItems and BuildItemList, and a closing literal.
            result = new CompositeNode((StringLiteral) operandStack[stackTop - 2], (List<Expression2>) operandStack[stackTop - 1], (StringLiteral) operandStack[stackTop]);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PushReferenceOnly()
        {
            // Same access check as PushListOperation, applied to a lone literal on top of the
            // stack.
            if (accessMode < AccessMode.Extended)
            {
                ReportNotAllowed(ResolveTarget(operandStack[stackTop]), StringTable.Get(54442));
            }
            // With no items and no closing literal, both trailing parts of the node are null.
            result = new CompositeNode((StringLiteral) operandStack[stackTop], null, null);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CollectListItems()
        {
            // Starts a fresh list that holds a single placeholder, so later BuildItemList steps
            // can append to it.
            List<Expression2> List = new List<Expression2>();
            List.Add((PlaceholderNode) operandStack[stackTop]);
            result = List;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BuildItemList()
        {
            // Appends to the existing list rather than copying it. If the list holds [p1], and the
            // slots above it hold literal s and placeholder p2, the list becomes [p1, s, p2].
            List<Expression2> List = (List<Expression2>) operandStack[stackTop - 2];
            List.Add((StringLiteral) operandStack[stackTop - 1]);
            List.Add((PlaceholderNode) operandStack[stackTop]);
            result = List;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PushFormattedValue()
        {
            // The value sits two below the top; the top slot becomes its inner node, so one
            // placeholder wraps two expressions.
            PlaceholderNode payload = new PlaceholderNode((Expression2) operandStack[stackTop - 2]);
            payload.SetInnerNode((Expression2) operandStack[stackTop]);
            result = payload;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetFormattedValue()
        {
            // The token source's IsDone flag is cleared before the node carrying a format string
            // is built; PushFormattedWithFormat does the same.
            tokenSource.IsDone = false;
            // The value is three slots below the top and the format text is on top, so two tokens
            // between them are skipped.
            result = new PlaceholderNode((Expression2) operandStack[stackTop - 3])
            {
                Format = (string) operandStack[stackTop]
            };
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PushFormattedWithFormat()
        {
            tokenSource.IsDone = false;
            // Widest layout here: value at stackTop-5, inner node at stackTop-3, format string on
            // top.
            PlaceholderNode payload = new PlaceholderNode((Expression2) operandStack[stackTop - 5]);
            payload.SetInnerNode((Expression2) operandStack[stackTop - 3]);
            payload.Format = (string) operandStack[stackTop];
            result = payload;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PushNamedValue()
        {
            // The name is resolved from the slot below the expression, so the operand order is the
            // reverse of the stack order.
            result = new TypeResolver((Expression2) operandStack[stackTop - 1], ResolveTarget(operandStack[stackTop - 2]));
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PushTypedOperation()
        {
            ArgumentSpec argument = (ArgumentSpec) operandStack[stackTop - 1];
            // The operand is three below the top, the ArgumentSpec just below the top gives the
            // value and the location, and the top slot is a TypeGroup.
            result = new ConditionalNode((Expression2) operandStack[stackTop - 3], argument.Value, (TypeGroup) operandStack[stackTop], argument.GetLocation());
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PushTypedOperationInt()
        {
            ArgumentSpec argument = (ArgumentSpec) operandStack[stackTop - 1];
            // Same layout as PushTypedOperation, but the top slot is unboxed as an int and passed
            // to a different ConditionalNode constructor.
            result = new ConditionalNode((Expression2) operandStack[stackTop - 3], argument.Value, (int) operandStack[stackTop], argument.GetLocation());
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PushTypedAssignment()
        {
            // Typed assignment gets its own not-allowed message under restricted modes; the node
            // is still built afterwards.
            if (accessMode < AccessMode.Extended)
            {
                ReportNotAllowed(ResolveTarget(operandStack[stackTop - 3]), StringTable.Get(54486));
            }
            ArgumentSpec variable = (ArgumentSpec) operandStack[stackTop - 1];
            // The target expression sits four below the top, one slot deeper than in the
            // ConditionalNode actions.
            result = new TypedAssignment((Expression2) operandStack[stackTop - 4], variable.Value, (TypeGroup) operandStack[stackTop], variable.GetLocation());
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PushTypedOperationPlain()
        {
            ArgumentSpec argument = (ArgumentSpec) operandStack[stackTop - 1];
            result = new ConditionalNode((Expression2) operandStack[stackTop - 3], argument.Value, (TypeGroup) operandStack[stackTop], argument.GetLocation());
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PushTypedOperationFromText()
        {
            ArgumentSpec argument = (ArgumentSpec) operandStack[stackTop - 1];
            // The operand slot is resolved and wrapped in an ExpressionEmitter instead of being
            // cast to an expression.
            result = new ConditionalNode(new ExpressionEmitter(ResolveTarget(operandStack[stackTop - 3])), argument.Value, (TypeGroup) operandStack[stackTop], argument.GetLocation());
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PushMessageOperation()
        {
            ArgumentSpec argument = (ArgumentSpec) operandStack[stackTop - 1];
            // The ScopedResolver takes a fixed table string and the location of the ArgumentSpec
            // three below the top; that spec's Value is not used.
            result = new ConditionalNode(new ScopedResolver(StringTable.Get(54540), ((ArgumentSpec) operandStack[stackTop - 3]).GetLocation()), argument.Value, (TypeGroup) operandStack[stackTop], argument.GetLocation());
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PushPairOperation()
        {
            ArgumentSpec variable = (ArgumentSpec) operandStack[stackTop - 2];
            ArgumentSpec argument_2 = (ArgumentSpec) operandStack[stackTop - 1];
            // Both ArgumentSpec values feed the node, but only the first one's location is kept.
            result = new BinaryNode(variable.Value, argument_2.Value, (TypeGroup) operandStack[stackTop], variable.GetLocation());
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PushPairOperationInt()
        {
            ArgumentSpec variable = (ArgumentSpec) operandStack[stackTop - 2];
            ArgumentSpec argument_2 = (ArgumentSpec) operandStack[stackTop - 1];
            // The int form of PushPairOperation, with the top slot unboxed as an int.
            result = new BinaryNode(variable.Value, argument_2.Value, (int) operandStack[stackTop], variable.GetLocation());
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PushSimpleOperation()
        {
            ArgumentSpec variable = (ArgumentSpec) operandStack[stackTop - 1];
            // The ArgumentSpec just below the top supplies the member value and the location; the
            // target expression is two slots further down.
            result = new PathResolver((Expression2) operandStack[stackTop - 3], variable.Value, variable.GetLocation());
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PushSimpleOperationUnchecked()
        {
            ArgumentSpec argument = (ArgumentSpec) operandStack[stackTop - 1];
            result = new PathResolver((Expression2) operandStack[stackTop - 3], argument.Value, argument.GetLocation());
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PushScopedOperation()
        {
            // The NodeList comes from just below the top; the top slot itself is skipped.
            result = new BindingNode((Expression2) operandStack[stackTop - 3], (NodeList) operandStack[stackTop - 1]);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PushScopedOperationAfterCheck()
        {
            // Reports an error at the current depth first, then builds the same BindingNode as
            // PushScopedOperation.
            ReportError(depth);
            result = new BindingNode((Expression2) operandStack[stackTop - 3], (NodeList) operandStack[stackTop - 1]);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PushScopedOperationNull()
        {
            ReportError(depth);
            // With one slot fewer, the expression is two below the top and the list is null.
            result = new BindingNode((Expression2) operandStack[stackTop - 2], null);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PushListValue()
        {
            // A null middle slot means no item list was reduced, so the constructor that takes
            // only the resolved target is used.
            if (operandStack[stackTop - 1] != null)
            {
                result = new ExpressionList((IList<Expression2>) (List<Expression2>) operandStack[stackTop - 1], ResolveTarget(operandStack[stackTop - 2]));
            }
            else
            {
                result = new ExpressionList(ResolveTarget(operandStack[stackTop - 2]));
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PushListValueDirect()
        {
            // The item list is two below the top here, one slot deeper than in PushListValue, and
            // is never null-checked.
            result = new ExpressionList((IList<Expression2>) (List<Expression2>) operandStack[stackTop - 2], ResolveTarget(operandStack[stackTop - 3]));
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CollectSingleItems()
        {
            // Starts a list from any expression, unlike CollectListItems, which needs a
            // placeholder.
            List<Expression2> List = new List<Expression2>();
            List.Add((Expression2) operandStack[stackTop]);
            result = List;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CollectItemsFromStack()
        {
            // Appends in place and skips the separator token at stackTop-1.
            List<Expression2> List = (List<Expression2>) operandStack[stackTop - 2];
            List.Add((Expression2) operandStack[stackTop]);
            result = List;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PushPreviousValue()
        {
            ReportError(depth);
            // After the error report, the value just below the top is passed on unchanged as the
            // result.
            result = operandStack[stackTop - 1];
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PushIndexedOperation()
        {
            ArgumentSpec argument = (ArgumentSpec) operandStack[stackTop - 2];
            // The spec two below the top names the field and gives the location; the top slot is
            // the assigned expression.
            result = new FieldAssignment(argument.Value, (Expression2) operandStack[stackTop], argument.GetLocation());
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PushIndexedOperationFromStack()
        {
            // The slot is passed through Unwrap before the cast, unlike PushIndexedOperation.
            ArgumentSpec argument = (ArgumentSpec) Unwrap(operandStack[stackTop - 2]);
            result = new FieldAssignment(argument.Value, (Expression2) operandStack[stackTop], argument.GetLocation());
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PushMemberSearch()
        {
            // The as-cast gives null for any other type, which picks the else branch.
            PrefixCompletionSource Name = operandStack[stackTop - 1] as PrefixCompletionSource;
            if (Name != null)
            {
                result = new MemberListResolver(Name.Prefix, Name.GetCandidates());
            }
            else
            {
                // Without a completion source, the same slot is cast to an expression and wrapped
                // in a FaultException node.
                result = new FaultException((Expression2) operandStack[stackTop - 1]);
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PushItemOperationFromList()
        {
            // As in PushListValue, a null middle slot selects the constructor without an item
            // list.
            if (operandStack[stackTop - 1] != null)
            {
                result = new FaultException((List<Expression2>) operandStack[stackTop - 1], ResolveTarget(operandStack[stackTop - 2]));
            }
            else
            {
                result = new FaultException(ResolveTarget(operandStack[stackTop - 2]));
            }
        }
    }
}
