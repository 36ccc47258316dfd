/*
 * A pattern test of a value against a constant (the case label of a switch on a value that is
 * not of a switchable type): true when object.Equals holds for the two, both boxed.
 */
using System.Reflection.Emit;
using Context;
using Data.Options;
using DQt3pIdq8jZQtE08W4t;
using Trees2;
namespace CallNodes
{
	public class CallNode : Expression2
	{
		private Expression2 value;

		private Expression2 pattern;

		public CallNode(Expression2 value, Expression2 pattern, SourceLocation location)
		{
			this.value = value;
			this.pattern = pattern;
			this.location = location;
		}

		public override Expression2 Resolve(OptionSet options)
		{
			value = value.Resolve(options);
			pattern = pattern.Resolve(options);
			if (value == null || pattern == null)
			{
				return null;
			}
			Type = options.GetSelection().Boolean;
			return this;
		}

		public override void Emit(ILWriter writer)
		{
			EmitBoxed(writer, value);
			EmitBoxed(writer, pattern);
			writer.Emit(OpCodes.Call, typeof(object).GetMethod("Equals", new System.Type[] { typeof(object), typeof(object) }));
		}

		private static void EmitBoxed(ILWriter writer, Expression2 operand)
		{
			operand.Emit(writer);
			if (operand.Type != null && operand.Type.IsValueType())
			{
				writer.Emit(OpCodes.Box, operand.Type);
			}
		}

		private BindingNodes.BindingNode binding;

		/// <summary>
		/// The variable the pattern declares (e is T x).
		/// </summary>
		public void AddBinding(BindingNodes.BindingNode variable)
		{
			binding = variable;
		}

		public BindingNodes.BindingNode GetBinding()
		{
			return binding;
		}
	}
}
