/*
 * The discard name as an assignment target: it takes the type of the value given to it, and the
 * value is dropped from the stack where a variable would store it.
 */
using System.Reflection.Emit;
using Context;
using Data.Options;
using ILWriting;
using ExpressionModel;

namespace Resolvers
{
	public class DiscardNode : Expression2
	{
		public DiscardNode(SourceLocation location) : base(location)
		{
		}

		public override Expression2 Evaluate(OptionSet options)
		{
			state = EmitState.Variable;
			return this;
		}

		public override Expression2 Assign(OptionSet options, Expression2 value)
		{
			type = value.Type;
			return this;
		}

		public override void Assign(ILWriter writer)
		{
			writer.Emit(OpCodes.Pop);
		}
	}
}
