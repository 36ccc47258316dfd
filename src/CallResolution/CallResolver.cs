/*
 * An explicit conversion written as (T)e: the type expression names the target type, and
 * resolving yields the converted operand.
 */
using Context;
using Data.Options;
using Trees2;
namespace CallResolution
{
	public class CallResolver : Expression2
	{
		private readonly Expression2 typeExpression;

		private Expression2 operand;

		public CallResolver(Expression2 typeExpression, Expression2 operand, SourceLocation location)
		{
			this.typeExpression = typeExpression;
			this.operand = operand;
			this.location = location;
		}

		public override Expression2 Resolve(OptionSet options)
		{
			Syntax.ExpressionNode typeName = typeExpression as Syntax.ExpressionNode;
			Descriptors2.TypeInfo target = typeName != null ? typeName.Resolve(options, false) : typeExpression.Type;
			operand = operand.Resolve(options);
			if (target == null || operand == null)
			{
				return null;
			}
			return BindingSupport.ExpressionBuilder.Convert(options, operand, target, location);
		}
	}
}
