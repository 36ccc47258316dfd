/*
 * The parser's node for __refvalue(e, T) (the rule before __reftype and __makeref): the expression,
 * the type expression, and the place the construct was written. The expression is converted to
 * System.TypedReference; the node is the value of type T it refers to (refanyval, then a load).
 * Not a name expression: names are MLXyVAiHFi9DUA91Lsu.NamedNode.
 */
namespace Scripting.Runtime
{
    internal class NamedNode : Trees2.Expression2
    {
        private readonly Trees2.Expression2 operand;
        private readonly Syntax.ExpressionNode type;

        public NamedNode(Trees2.Expression2 operand, Syntax.ExpressionNode type, Context.SourceLocation location)
        {
            this.operand = operand;
            this.type = type;
            this.location = location;
        }

        public Trees2.Expression2 GetOperand()
        {
            return operand;
        }

        public Syntax.ExpressionNode GetTypeExpression()
        {
            return type;
        }

        private Trees2.Expression2 reference;

        protected override Trees2.Expression2 ResolveNode(Data.Options.OptionSet options)
        {
            if (operand == null || type == null)
            {
                return null;
            }
            reference = operand.Resolve(options);
            Descriptors2.TypeInfo valueType = this.type.Resolve(options, false);
            if (reference == null || valueType == null)
            {
                return null;
            }
            Descriptors2.TypeInfo typedReference = TypedReferenceType(options, location);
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
            state = Trees2.EmitState.Value;
            return this;
        }

        public override void Emit(DQt3pIdq8jZQtE08W4t.ILWriter writer)
        {
            reference.Emit(writer);
            writer.Emit(System.Reflection.Emit.OpCodes.Refanyval, base.type);
            writer.EmitLoadIndirect(base.type);
        }

        /// <summary>
        /// System.TypedReference as the module imported it (reported as a missing type when it did not).
        /// </summary>
        internal static Descriptors2.TypeInfo TypedReferenceType(Data.Options.OptionSet options, Context.SourceLocation location)
        {
            VVWfsQTRl5ZQW3oEKJ1.LookupScope system = options.GetCursor().GetGlobalNamespace().GM24DvPV06m(typeof(System.TypedReference).Namespace, false);
            Descriptors2.TypeInfo found = system == null ? null : system.LookupType(options, typeof(System.TypedReference).Name, 0, Lookup.BindingKind.Default, location);
            if (found == null)
            {
                options.GetSiblingCursor().Error(518, location, "{0}", typeof(System.TypedReference).FullName);
            }
            return found;
        }
    }
}
