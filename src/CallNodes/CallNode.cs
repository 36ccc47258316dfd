/*
 * The is operator: a test of a value against a type (e is T, e is T x), true when the value is
 * a non-null instance of the type, which the declared variable then receives; or a pattern test
 * against a constant (e is 3, the case label of a switch on a value that is not of a switchable
 * type), true when object.Equals holds for the two, both boxed.
 */
using System.Reflection.Emit;
using Context;
using Data.Options;
using ILWriting;
using ExpressionModel;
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

		/// <summary>
		/// The type tested for, when the pattern is a type (null for a constant pattern).
		/// </summary>
		private ModelTypes.TypeInfo probeType;

		public override Expression2 Resolve(OptionSet options)
		{
			value = value.Resolve(options);
			// A name stands for a type or for a constant, whichever it names; other type syntax
			// (a predefined type, an array type) is a type.
			Expression2 probe = pattern;
			bool isType = pattern is Syntax.ExpressionNode;
			NameExpressions.NamedNode name = pattern as NameExpressions.NamedNode;
			if (name != null)
			{
				probe = name.Resolve(options, ExpressionFlags.Standalone | ExpressionFlags.AllowType);
				if (probe == null || probe is global::Emit.Operands.Identity.IdentityOperand)
				{
					return null;
				}
				isType = probe is Typing.TypedNode;
			}
			if (isType)
			{
				probeType = probe.Hj4a66XJ3g6(options, false);
				if (value == null || probeType == null)
				{
					return null;
				}
				if (binding != null)
				{
					binding.Type = probeType;
				}
				Type = options.GetSelection().Boolean;
				return this;
			}
			pattern = probe.Resolve(options);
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
			if (probeType != null)
			{
				// isinst leaves the instance or null; the declared variable takes a non-null one.
				writer.Emit(OpCodes.Isinst, probeType);
				if (binding != null)
				{
					System.Reflection.Emit.Label failed = writer.DefineLabel();
					writer.Emit(OpCodes.Dup);
					writer.Emit(OpCodes.Brfalse, failed);
					writer.Emit(OpCodes.Dup);
					writer.Emit(OpCodes.Unbox_Any, probeType);
					binding.EmitStore(writer);
					writer.MarkLabel(failed);
				}
				writer.Emit(OpCodes.Ldnull);
				writer.Emit(OpCodes.Cgt_Un);
				return;
			}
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
