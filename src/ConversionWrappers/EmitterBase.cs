/*
 * Base of nodes that wrap one operand and add instructions after it (conversions): the operand
 * is kept in jkbymJGGYM, WriteTo emits it, the flow pass and cloning go through to it.
 */
using ModelTypes;
using ILWriting;
using TreeCloning;
using ExpressionModel;
using FlowAnalysis;

namespace ConversionWrappers
{
	public abstract class EmitterBase : Expression2
	{
		protected Expression2 jkbymJGGYM;

		// The operand under the name the array index cast reads it by.
		protected Expression2 expr { get { return jkbymJGGYM; } }

		protected EmitterBase(Expression2 operand, TypeInfo type) : base(operand.GetLocation())
		{
			jkbymJGGYM = operand;
			this.type = type;
		}

		public override void WriteTo(ILWriter writer)
		{
			jkbymJGGYM.Emit(writer);
		}

		public override void Analyze(CanHandleContext context)
		{
			jkbymJGGYM.Analyze(context);
		}

		protected override void CloneInto(CloneContext context, Expression2 target)
		{
			((EmitterBase)target).jkbymJGGYM = jkbymJGGYM.Clone(context);
		}
	}
}
