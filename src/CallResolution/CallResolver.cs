/*
 * An explicit conversion written as (T)e: the type expression names the target type, and
 * resolving yields the converted operand. A constant operand folds to a constant of the target
 * (an overflow is reported when checked); otherwise, or when the constant does not fold, the
 * explicit conversion rules apply.
 */
using Context;
using Data.Options;
using ExpressionModel;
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
			ModelTypes.TypeInfo target = typeName != null ? typeName.Resolve(options, false) : typeExpression.Type;
			operand = operand.Resolve(options);
			if (target == null || operand == null)
			{
				return null;
			}
			Dynamic.Conversion.ValueNode constant = operand as Dynamic.Conversion.ValueNode;
			if (constant != null)
			{
				Dynamic.Conversion.ValueNode converted = constant.ConvertChecked(options, target);
				if (converted != null)
				{
					return converted;
				}
			}
			return BindingSupport.ExpressionBuilder.EmitConversion(options, operand, target, location);
		}
	}
}
