/*
 * Picks a conversion node for a compiled expression and target type by trying rules in a fixed
 * order. The standard conversion comes first. Nullable targets and sources come next, and the
 * nullable-to-nullable case converts the underlying values recursively and then lifts the result.
 * The user-defined conversion is tried last, and it is also reached when a nullable branch finds
 * nothing.
 */
using System.Reflection.Emit;
using System.Runtime.CompilerServices;

namespace BindingSupport
{
	internal static partial class ExpressionBuilder
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static ExpressionModel.Expression2 EmitConversion(object options, object expression, object targetType, Context.SourceLocation location)
		{
			ExpressionModel.Expression2 result = TryEmitStandardConversion(options, expression, targetType, location);
			if (result != null)
			{
				// An unchanged expression means an identity conversion, but a float or double
				// target still gets an explicit conv.r4 or conv.r8 so the stack value has that
				// precision.
				if (result != expression)
				{
					return result;
				}
				if (((ModelTypes.TypeInfo)targetType).TypeCode() == FieldDescriptor.FieldTypeCode.Single)
				{
					return new Instructions.ConvertInstruction((ExpressionModel.Expression2)expression, (ModelTypes.TypeInfo)targetType, OpCodes.Conv_R4);
				}
				if (((ModelTypes.TypeInfo)targetType).TypeCode() == FieldDescriptor.FieldTypeCode.Double)
				{
					return new Instructions.ConvertInstruction((ExpressionModel.Expression2)expression, (ModelTypes.TypeInfo)targetType, OpCodes.Conv_R8);
				}
				return result;
			}

			ModelTypes.TypeInfo sourceType = ((ExpressionModel.Expression2)expression).Type;
			if (((ModelTypes.TypeInfo)targetType).IsNullable())
			{
				if (sourceType.IsNullable())
				{
					ModelTypes.TypeInfo targetUnderlyingType = ReflectionHelpers.BindingHelpers.GetFirstArgument(targetType);
					ExpressionModel.Expression2 wrapped = ExpressionWrappers.ExpressionWrapper.Create(expression);
					// The recursive call does its own error reporting, so a null here is passed on
					// without a second report.
					result = EmitConversion(options, wrapped, targetUnderlyingType, ((ExpressionModel.Expression2)expression).GetLocation());
					if (result != null)
					{
						return new Lifting.LiftedConversion(result, wrapped, (ModelTypes.TypeInfo)targetType).Build((Data.Options.OptionSet)options);
					}
					return null;
				}

				if (sourceType.TypeCode() == FieldDescriptor.FieldTypeCode.Null)
				{
					return new Conversions.NullableConversion((ExpressionModel.Expression2)expression, (ModelTypes.TypeInfo)targetType);
				}

				// For example, int to int? first tries the standard int-to-int conversion and then
				// wraps the result as nullable.
				ModelTypes.TypeInfo targetElementType = TypeAnalysis.TypeHelpers.GetChildren(targetType)[0];
				result = TryEmitStandardConversion(options, expression, targetElementType, location);
				if (result != null)
				{
					// A reference-type source keeps the original expression and does not wrap the
					// converted one.
					if (ModelTypes.TypeInfo.IsReferenceType(((ExpressionModel.Expression2)expression).Type))
					{
						return new Conversions.NullableConversion((ExpressionModel.Expression2)expression, (ModelTypes.TypeInfo)targetType);
					}
					return Nullables.NullableWrapper.Create(result, targetType);
				}
			}
			else if (sourceType.IsNullable())
			{
				// A nullable source first tries a conversion from its underlying type before
				// falling back to the wrapped value.
				result = TryEmitUnwrappedConversion(expression, ReflectionHelpers.BindingHelpers.GetFirstArgument(sourceType), targetType);
				if (result != null)
				{
					return result;
				}
				result = ExpressionWrappers.ExpressionWrapper.Create(expression, false);
				result = TryEmitStandardConversion(options, result, targetType, location);
				if (result != null)
				{
					return Bindings.BindingFactory.Create(result, targetType);
				}
			}

			result = TryEmitUserDefinedConversion(options, expression, targetType, location);
			if (result != null)
			{
				return result;
			}
			((ExpressionModel.Expression2)expression).ReportConversionError((Data.Options.OptionSet)options, (ModelTypes.TypeInfo)targetType, true);
			return null;
		}
	}
}
