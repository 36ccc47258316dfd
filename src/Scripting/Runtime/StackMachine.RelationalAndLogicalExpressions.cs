/*
 * Reduce actions for the partial StackMachine. Each one reads slots near the top of operandStack
 * and stores a single new tree node in the shared result field. Binary rules take the left operand
 * two slots below stackTop and the right operand at stackTop. Invocation rules reach four or five
 * slots down for the call target. Each FlushAndEmit variant first calls ReportError(depth), then
 * builds the same node with a null last operand. The access checks on calls and argument arrays
 * only report an error and never skip building the node.
 */
using ExpressionRewriting;

namespace Scripting.Runtime
{
    partial class StackMachine
    {
        /// <summary>
        /// With stackTop at 7, the left operand comes from slot 5 and the right operand from slot
        /// 7. Slot 6 is not read here, and every plain binary emit below uses this same layout.
        /// </summary>
        private void EmitRightShift2()
        {
            result = new BinaryExpression(BinaryExpression.BinaryOperator.RightShift, (ExpressionModel.Expression2)operandStack[stackTop - 2], (ExpressionModel.Expression2)operandStack[stackTop]);
        }

        /// <summary>
        /// Reports an error at the current depth and builds a left-shift node whose right operand
        /// is null. The left operand still comes from stackTop-2, so that slot must hold an
        /// Expression2 or the cast throws after the error is already reported.
        /// </summary>
        private void FlushAndEmitLeftShift()
        {
            ReportError(depth);
            result = new BinaryExpression(BinaryExpression.BinaryOperator.LeftShift, (ExpressionModel.Expression2)operandStack[stackTop - 2], null);
        }

        private void FlushAndEmitRightShift()
        {
            ReportError(depth);
            result = new BinaryExpression(BinaryExpression.BinaryOperator.RightShift, (ExpressionModel.Expression2)operandStack[stackTop - 2], null);
        }

        /// <summary>
        /// Every comparison emit builds a plain BinaryExpression, and only the operator value
        /// differs. Swapping two of these methods would invert a comparison without any other
        /// visible change.
        /// </summary>
        private void EmitLessThan()
        {
            result = new BinaryExpression(BinaryExpression.BinaryOperator.LessThan, (ExpressionModel.Expression2)operandStack[stackTop - 2], (ExpressionModel.Expression2)operandStack[stackTop]);
        }

        private void EmitGreaterThan()
        {
            result = new BinaryExpression(BinaryExpression.BinaryOperator.GreaterThan, (ExpressionModel.Expression2)operandStack[stackTop - 2], (ExpressionModel.Expression2)operandStack[stackTop]);
        }

        private void EmitLessThanOrEqual()
        {
            result = new BinaryExpression(BinaryExpression.BinaryOperator.LessThanOrEqual, (ExpressionModel.Expression2)operandStack[stackTop - 2], (ExpressionModel.Expression2)operandStack[stackTop]);
        }

        private void EmitGreaterThanOrEqual()
        {
            result = new BinaryExpression(BinaryExpression.BinaryOperator.GreaterThanOrEqual, (ExpressionModel.Expression2)operandStack[stackTop - 2], (ExpressionModel.Expression2)operandStack[stackTop]);
        }

        /// <summary>
        /// ReportError runs before the cast and construction, so the depth error is recorded even
        /// if reading the left slot then throws.
        /// </summary>
        private void FlushAndEmitLessThan()
        {
            ReportError(depth);
            result = new BinaryExpression(BinaryExpression.BinaryOperator.LessThan, (ExpressionModel.Expression2)operandStack[stackTop - 2], null);
        }

        private void FlushAndEmitGreaterThan()
        {
            ReportError(depth);
            result = new BinaryExpression(BinaryExpression.BinaryOperator.GreaterThan, (ExpressionModel.Expression2)operandStack[stackTop - 2], null);
        }

        private void FlushAndEmitLessThanOrEqual()
        {
            ReportError(depth);
            result = new BinaryExpression(BinaryExpression.BinaryOperator.LessThanOrEqual, (ExpressionModel.Expression2)operandStack[stackTop - 2], null);
        }

        private void FlushAndEmitGreaterThanOrEqual()
        {
            ReportError(depth);
            result = new BinaryExpression(BinaryExpression.BinaryOperator.GreaterThanOrEqual, (ExpressionModel.Expression2)operandStack[stackTop - 2], null);
        }

        /// <summary>
        /// Equality and inequality use the same two-slot layout as the comparisons above.
        /// </summary>
        private void EmitEquality()
        {
            result = new BinaryExpression(BinaryExpression.BinaryOperator.Equality, (ExpressionModel.Expression2)operandStack[stackTop - 2], (ExpressionModel.Expression2)operandStack[stackTop]);
        }

        private void EmitInequality()
        {
            result = new BinaryExpression(BinaryExpression.BinaryOperator.Inequality, (ExpressionModel.Expression2)operandStack[stackTop - 2], (ExpressionModel.Expression2)operandStack[stackTop]);
        }

        private void FlushAndEmitEquality()
        {
            ReportError(depth);
            result = new BinaryExpression(BinaryExpression.BinaryOperator.Equality, (ExpressionModel.Expression2)operandStack[stackTop - 2], null);
        }

        private void FlushAndEmitInequality()
        {
            ReportError(depth);
            result = new BinaryExpression(BinaryExpression.BinaryOperator.Inequality, (ExpressionModel.Expression2)operandStack[stackTop - 2], null);
        }

        /// <summary>
        /// BitwiseAnd and LogicalAnd both build BinaryExpression here and differ only in the
        /// operator value passed.
        /// </summary>
        private void EmitBitwiseAnd2()
        {
            result = new BinaryExpression(BinaryExpression.BinaryOperator.BitwiseAnd, (ExpressionModel.Expression2)operandStack[stackTop - 2], (ExpressionModel.Expression2)operandStack[stackTop]);
        }

        private void FlushAndEmitBitwiseAnd()
        {
            ReportError(depth);
            result = new BinaryExpression(BinaryExpression.BinaryOperator.BitwiseAnd, (ExpressionModel.Expression2)operandStack[stackTop - 2], null);
        }

        /// <summary>
        /// Exclusive-or follows the same left-at-stackTop-2, right-at-stackTop layout.
        /// </summary>
        private void EmitExclusiveOr()
        {
            result = new BinaryExpression(BinaryExpression.BinaryOperator.ExclusiveOr, (ExpressionModel.Expression2)operandStack[stackTop - 2], (ExpressionModel.Expression2)operandStack[stackTop]);
        }

        private void FlushAndEmitExclusiveOr()
        {
            ReportError(depth);
            result = new BinaryExpression(BinaryExpression.BinaryOperator.ExclusiveOr, (ExpressionModel.Expression2)operandStack[stackTop - 2], null);
        }

        private void EmitBitwiseOr()
        {
            result = new BinaryExpression(BinaryExpression.BinaryOperator.BitwiseOr, (ExpressionModel.Expression2)operandStack[stackTop - 2], (ExpressionModel.Expression2)operandStack[stackTop]);
        }

        private void FlushAndEmitBitwiseOr()
        {
            ReportError(depth);
            result = new BinaryExpression(BinaryExpression.BinaryOperator.BitwiseOr, (ExpressionModel.Expression2)operandStack[stackTop - 2], null);
        }

        /// <summary>
        /// The logical operators build the same node type as the bitwise ones. Nothing in these
        /// methods separates them beyond the enum value.
        /// </summary>
        private void EmitLogicalAnd()
        {
            result = new BinaryExpression(BinaryExpression.BinaryOperator.LogicalAnd, (ExpressionModel.Expression2)operandStack[stackTop - 2], (ExpressionModel.Expression2)operandStack[stackTop]);
        }

        private void FlushAndEmitLogicalAnd()
        {
            ReportError(depth);
            result = new BinaryExpression(BinaryExpression.BinaryOperator.LogicalAnd, (ExpressionModel.Expression2)operandStack[stackTop - 2], null);
        }

        private void EmitLogicalOr()
        {
            result = new BinaryExpression(BinaryExpression.BinaryOperator.LogicalOr, (ExpressionModel.Expression2)operandStack[stackTop - 2], (ExpressionModel.Expression2)operandStack[stackTop]);
        }

        private void FlushAndEmitLogicalOr()
        {
            ReportError(depth);
            result = new BinaryExpression(BinaryExpression.BinaryOperator.LogicalOr, (ExpressionModel.Expression2)operandStack[stackTop - 2], null);
        }

        /// <summary>
        /// The access check relies on enum order: any accessMode ordered before Calls triggers the
        /// report. The report is positioned at whatever ResolveTarget returns for the middle slot,
        /// stackTop-1. The method does not return after reporting, so a CallExpression is still
        /// built from stackTop-2 and stackTop.
        /// </summary>
        private void EmitCallSequence()
        {
            if (accessMode < AccessModes.AccessMode.Calls)
            {
                ReportErrorAt(ResolveTarget(operandStack[stackTop - 1]), Messages.StringTable.Get(56396));
            }

            result = new CallExpressions.CallExpression((ExpressionModel.Expression2)operandStack[stackTop - 2], (ExpressionModel.Expression2)operandStack[stackTop]);
        }

        /// <summary>
        /// Uses a five-slot layout. stackTop-4 is wrapped in a CallTarget, and stackTop-3 goes
        /// through ResolveTarget to give the last constructor argument. stackTop-2 and stackTop
        /// fill the two operand positions, so with stackTop at 9 it reads slots 5, 6, 7 and 9.
        /// </summary>
        private void EmitInvocation2()
        {
            result = new Invocations.InvocationNode(new CallTargets.CallTarget((ExpressionModel.Expression2)operandStack[stackTop - 4]), (ExpressionModel.Expression2)operandStack[stackTop - 2], (ExpressionModel.Expression2)operandStack[stackTop], ResolveTarget(operandStack[stackTop - 3]));
        }

        /// <summary>
        /// Uses a six-slot layout. The expression at stackTop is wrapped in an ArrayNode positioned
        /// by ResolveTarget of stackTop-1, and that ArrayNode fills the third operand position. In
        /// the five-slot invocations that position is taken straight from the stack. The target
        /// comes from stackTop-5 and the resolved argument from stackTop-4.
        /// </summary>
        private void EmitScopedExpression()
        {
            // Below the Arrays level the error is reported, but the ArrayNode and the invocation
            // are still built.
            if (accessMode < AccessModes.AccessMode.Arrays)
            {
                ReportErrorAt(ResolveTarget(operandStack[stackTop - 1]), Messages.StringTable.Get(56324));
            }

            ThrowExpressions.ArrayNode arguments = new ThrowExpressions.ArrayNode((ExpressionModel.Expression2)operandStack[stackTop], ResolveTarget(operandStack[stackTop - 1]));
            result = new Invocations.InvocationNode(new CallTargets.CallTarget((ExpressionModel.Expression2)operandStack[stackTop - 5]), (ExpressionModel.Expression2)operandStack[stackTop - 3], arguments, ResolveTarget(operandStack[stackTop - 4]));
        }

        /// <summary>
        /// Reads exactly the same slots as EmitInvocation2 and builds the same node from them.
        /// </summary>
        private void EmitInvocationDirect()
        {
            result = new Invocations.InvocationNode(new CallTargets.CallTarget((ExpressionModel.Expression2)operandStack[stackTop - 4]), (ExpressionModel.Expression2)operandStack[stackTop - 2], (ExpressionModel.Expression2)operandStack[stackTop], ResolveTarget(operandStack[stackTop - 3]));
        }

        /// <summary>
        /// Reads one slot lower than FlushAndEmitInvocation. The target is at stackTop-3, the
        /// resolved slot at stackTop-2 and the operand at stackTop-1, so the topmost slot is not
        /// read. The third operand is null after the depth error.
        /// </summary>
        private void FlushAndEmitParameter()
        {
            ReportError(depth);
            result = new Invocations.InvocationNode(new CallTargets.CallTarget((ExpressionModel.Expression2)operandStack[stackTop - 3]), (ExpressionModel.Expression2)operandStack[stackTop - 1], null, ResolveTarget(operandStack[stackTop - 2]));
        }

        /// <summary>
        /// Uses the same offsets as EmitInvocation2, but the third operand is null and the depth
        /// error is reported first.
        /// </summary>
        private void FlushAndEmitInvocation()
        {
            ReportError(depth);
            result = new Invocations.InvocationNode(new CallTargets.CallTarget((ExpressionModel.Expression2)operandStack[stackTop - 4]), (ExpressionModel.Expression2)operandStack[stackTop - 2], null, ResolveTarget(operandStack[stackTop - 3]));
        }

        /// <summary>
        /// Reports a fixed error code instead of the depth, then builds the invocation with a null
        /// third operand. After the node is built, it pushes character 125 back onto tokenSource,
        /// so the next read returns that character again.
        /// </summary>
        private void EmitStatementSequence()
        {
            ReportError(374);
            result = new Invocations.InvocationNode(new CallTargets.CallTarget((ExpressionModel.Expression2)operandStack[stackTop - 4]), (ExpressionModel.Expression2)operandStack[stackTop - 2], null, ResolveTarget(operandStack[stackTop - 3]));
            tokenSource.UnreadChar(125);
        }

        /// <summary>
        /// The indexed expression comes from stackTop-2 and the index from stackTop, the same slots
        /// a binary operator uses.
        /// </summary>
        private void EmitArrayIndex()
        {
            result = new Indexing.IndexNode((ExpressionModel.Expression2)operandStack[stackTop - 2], (ExpressionModel.Expression2)operandStack[stackTop]);
        }

        /// <summary>
        /// Arithmetic operators build ArithmeticNode rather than BinaryExpression. They still take
        /// their operator value from BinaryExpression.BinaryOperator and read the same two slots.
        /// </summary>
        private void EmitMultiply()
        {
            result = new Arithmetic.ArithmeticNode(BinaryExpression.BinaryOperator.Multiply, (ExpressionModel.Expression2)operandStack[stackTop - 2], (ExpressionModel.Expression2)operandStack[stackTop]);
        }

        /// <summary>
        /// Only the operator value separates division from multiplication here. No check is made on
        /// the right operand at parse time.
        /// </summary>
        private void EmitDivision()
        {
            result = new Arithmetic.ArithmeticNode(BinaryExpression.BinaryOperator.Division, (ExpressionModel.Expression2)operandStack[stackTop - 2], (ExpressionModel.Expression2)operandStack[stackTop]);
        }

        /// <summary>
        /// Modulus shares the ArithmeticNode layout, with left at stackTop-2 and right at stackTop.
        /// </summary>
        private void EmitModulus()
        {
            result = new Arithmetic.ArithmeticNode(BinaryExpression.BinaryOperator.Modulus, (ExpressionModel.Expression2)operandStack[stackTop - 2], (ExpressionModel.Expression2)operandStack[stackTop]);
        }

        /// <summary>
        /// Addition and subtraction use the same constructor and slots as the multiplicative
        /// operators. Any difference in precedence is decided by which reduce runs, not by these
        /// methods.
        /// </summary>
        private void EmitAddition()
        {
            result = new Arithmetic.ArithmeticNode(BinaryExpression.BinaryOperator.Addition, (ExpressionModel.Expression2)operandStack[stackTop - 2], (ExpressionModel.Expression2)operandStack[stackTop]);
        }

        private void EmitSubtraction()
        {
            result = new Arithmetic.ArithmeticNode(BinaryExpression.BinaryOperator.Subtraction, (ExpressionModel.Expression2)operandStack[stackTop - 2], (ExpressionModel.Expression2)operandStack[stackTop]);
        }
    }
}
