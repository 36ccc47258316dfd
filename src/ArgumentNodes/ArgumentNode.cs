/*
 * The pointer indirection (*p, and the p of p->Name) as the parser builds it: the pointer
 * expression and the place it was written. Pointers are used only in an unsafe context, which the
 * REPL's code never is (214 is reported, as for the address-of operator); the operand must be a
 * pointer (193) to a type other than void (242), whose value the node loads. The visitor
 * (App.Visitors.NodeVisitor) has a handler for it.
 */
namespace ArgumentNodes
{
    public class ArgumentNode : global::ExpressionModel.Expression2
    {
        private readonly ExpressionModel.Expression2 operand;

        public ArgumentNode(ExpressionModel.Expression2 operand, Context.SourceLocation location)
        {
            this.operand = operand;
            this.location = location;
        }

        /// <summary>
        /// The expression the node applies to; null where the parser recovered from a missing one.
        /// </summary>
        public ExpressionModel.Expression2 GetOperand()
        {
            return operand;
        }

        protected override ExpressionModel.Expression2 ResolveNode(Data.Options.OptionSet options)
        {
            if (operand == null)
            {
                return null;
            }
            ExpressionModel.Expression2 pointer = operand.Resolve(options);
            if (pointer == null)
            {
                return null;
            }
            ReportContextError(options.GetSiblingCursor(), location);
            if (pointer.Type == null || !pointer.Type.IsPointer())
            {
                options.GetSiblingCursor().Error(193, location, "");
                return null;
            }
            type = pointer.Type.GetElementType();
            if (type.Kind == MemberKinds.TypeKind.Void)
            {
                options.GetSiblingCursor().Error(242, location, "");
                return null;
            }
            resolvedPointer = pointer;
            state = ExpressionModel.EmitState.Variable;
            return this;
        }

        private ExpressionModel.Expression2 resolvedPointer;

        // The pointer, then the value it points to.
        public override void Emit(ILWriting.ILWriter writer)
        {
            resolvedPointer.Emit(writer);
            writer.EmitLoadIndirect(type);
        }
    }
}
