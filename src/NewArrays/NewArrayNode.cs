/*
 * The default literal (default with no type, a construct of the Extended access level) as the
 * parser builds it: the place it was written. It resolves to a value of the compiler's default
 * type (Descriptors.TypeDescriptor.Denary), which converts to any type as that type's default
 * value (default(T)); the conversion to the type the literal is used as gives its value. A
 * constant's initializer of this kind fails conversion without a report of its own.
 */
using Context;
using ExpressionModel;

namespace NewArrays
{
	public class NewArrayNode : Expression2
	{
		public NewArrayNode(SourceLocation location) : base(location)
		{
		}

		protected override Expression2 ResolveNode(Data.Options.OptionSet options)
		{
			type = Descriptors.TypeDescriptor.Denary;
			state = EmitState.Value;
			return this;
		}
	}
}
