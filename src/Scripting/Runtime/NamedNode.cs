/*
 * The parser's node for __refvalue(e, T) (the rule before __reftype and __makeref): the expression,
 * the type expression, and the place the construct was written. The expression is converted to
 * System.TypedReference; the node is the value of type T it refers to (refanyval, then a load).
 * Not a name expression: names are NameExpressions.NamedNode.
 */
namespace Scripting.Runtime
{
    internal class NamedNode : ExpressionModel.Expression2
    {
        private readonly ExpressionModel.Expression2 operand;
        private readonly Syntax.ExpressionNode type;

        public NamedNode(ExpressionModel.Expression2 operand, Syntax.ExpressionNode type, Context.SourceLocation location)
        {
            this.operand = operand;
            this.type = type;
            this.location = location;
        }

        public ExpressionModel.Expression2 GetOperand()
        {
            return operand;
        }

        public Syntax.ExpressionNode GetTypeExpression()
        {
            return type;
        }

        private ExpressionModel.Expression2 reference;

        protected override ExpressionModel.Expression2 ResolveNode(Data.Options.OptionSet options)
        {
            if (operand == null || type == null)
            {
                return null;
            }
            reference = operand.Resolve(options);
            ModelTypes.TypeInfo valueType = this.type.Resolve(options, false);
            if (reference == null || valueType == null)
            {
                return null;
            }
            ModelTypes.TypeInfo typedReference = TypedReferenceType(options, location);
            if (typedReference == null)
            {
                return null;
            }
            reference = BindingSupport.ExpressionBuilder.Convert(options, reference, typedReference, location);
            if (reference == null)
            {
                return null;
            }
            base.type = valueType;
            state = ExpressionModel.EmitState.Value;
            return this;
        }

        public override void Emit(ILWriting.ILWriter writer)
        {
            reference.Emit(writer);
            writer.Emit(System.Reflection.Emit.OpCodes.Refanyval, base.type);
            writer.EmitLoadIndirect(base.type);
        }

        /// <summary>
        /// System.TypedReference as the module imported it (reported as a missing type when it did not).
        /// </summary>
        internal static ModelTypes.TypeInfo TypedReferenceType(Data.Options.OptionSet options, Context.SourceLocation location)
        {
            NamespaceScopes.LookupScope system = options.GetCursor().GetGlobalNamespace().GetNamespace(typeof(System.TypedReference).Namespace, false);
            ModelTypes.TypeInfo found = system == null ? null : system.LookupType(options, typeof(System.TypedReference).Name, 0, Lookup.BindingKind.Default, location);
            if (found == null)
            {
                options.GetSiblingCursor().Error(518, location, "{0}", typeof(System.TypedReference).FullName);
            }
            return found;
        }
    }
}
