/*
 * Increment or decrement of a variable (++x, --x, x++, x--): Kind bit 1 selects decrement, bit 2
 * the postfix form. Resolving the operation (ResolveOperation) checks that the operand is a numeric
 * value and takes its type; the operation itself (EmitAddOrSubtractOne) adds or subtracts one from the
 * value on the stack, and the emit stores the result through the operand as an assignment does.
 * Lifted (nullable) forms override both around the unwrapped value.
 */
using System.Reflection.Emit;
using Context;
using ILWriting;
using ExpressionModel;
namespace IncrementOperators
{
	public class NumericNode : StatementExpressions.BaseHandler
	{
		public enum NumericKind
		{
			Zero,
			One
		}

		public readonly NumericKind Kind;

		public Expression2 Operand;

		public NumericNode(NumericKind kind, Expression2 operand, SourceLocation location)
		{
			Kind = kind;
			Operand = operand;
			this.location = location;
		}

		public bool IsDecrement()
		{
			return ((int)Kind & 1) != 0;
		}

		public bool IsPostfix()
		{
			return ((int)Kind & 2) != 0;
		}

		protected override Expression2 ResolveNode(Data.Options.OptionSet options)
		{
			Operand = Operand.Resolve(options);
			if (Operand == null)
			{
				return null;
			}
			Expression2 result = ResolveOperation(options);
			if (result == null && Operand.Type != null)
			{
				ReportOperatorError(options, location, Describe(), Operand.Type);
			}
			return result;
		}

		// The operand must be numeric, decimal excepted (its ++ and -- are operator methods that
		// are not looked up), or an enum, stepped in its underlying type; the result has the
		// operand's type.
		protected virtual Expression2 ResolveOperation(Data.Options.OptionSet options)
		{
			stepType = Operand.Type != null && Operand.Type.IsEnum() ? BindingSupport.ExpressionBuilder.GetEnumUnderlyingType(options, Operand.Type) : Operand.Type;
			if (stepType == null || !stepType.IsNumeric() || stepType.TypeCode() == FieldDescriptor.FieldTypeCode.Decimal)
			{
				return null;
			}
			Type = Operand.Type;
			return this;
		}

		// The type the step is computed in: the operand's, or an enum's underlying type.
		private ModelTypes.TypeInfo stepType;

		/// <summary>
		/// The value form: the stored value (prefix) or the value before the step (postfix).
		/// </summary>
		public override void Emit(ILWriter writer)
		{
			EmitStep(writer, true);
		}

		/// <summary>
		/// The statement form: stores the stepped value and leaves nothing.
		/// </summary>
		public override void VisitVoid(ILWriter writer)
		{
			EmitStep(writer, false);
		}

		// Stores the stepped value through the operand as a compound assignment does (the
		// operand's instance and indexes are evaluated once); for a postfix value the old value
		// is kept in a temporary and loaded after the store.
		private void EmitStep(ILWriter writer, bool leaveValue)
		{
			Binding.Binder old = leaveValue && IsPostfix() ? new Binding.Binder(Operand.Type) : null;
			Indexing.IndexNode store = new StepStore(Operand, new SteppedValue(this, old), location);
			if (leaveValue && old == null)
			{
				store.Emit(writer);
			}
			else
			{
				store.EmitStatement(writer);
			}
			if (old != null)
			{
				old.Emit(writer);
			}
		}

		// The store of the stepped value: a compound one, as its value reads the operand.
		private sealed class StepStore : Indexing.IndexNode
		{
			public StepStore(Expression2 target, Expression2 source, SourceLocation location) : base(target, source, location)
			{
			}

			protected override bool IsCompound()
			{
				return true;
			}
		}

		// The operand's value with one added or subtracted; when old is given, the value before
		// the step is first saved in it.
		private sealed class SteppedValue : Expression2
		{
			private readonly NumericNode node;

			private readonly Binding.Binder old;

			public SteppedValue(NumericNode node, Binding.Binder old)
			{
				this.node = node;
				this.old = old;
				Type = node.Operand.Type;
			}

			public override void EmitIl(ILWriter writer)
			{
				node.Operand.Emit(writer);
				if (old != null)
				{
					writer.Emit(OpCodes.Dup);
					old.Store(writer);
				}
				node.EmitAddOrSubtractOne(writer);
			}
		}

		// Adds or subtracts one, in the operand type's width, from the value on the stack; a
		// result of a type narrower than int is converted back to that type. In a checked context
		// an integer step that leaves the type's range throws OverflowException.
		protected virtual void EmitAddOrSubtractOne(ILWriter writer)
		{
			bool isChecked = writer.HasFlag(Flags.BitFlags.EmitFlag.Checked);
			switch (stepType.TypeCode())
			{
				case FieldDescriptor.FieldTypeCode.Int64:
				case FieldDescriptor.FieldTypeCode.UInt64:
					writer.EmitLong(1L);
					break;
				case FieldDescriptor.FieldTypeCode.Single:
					writer.EmitSingle(OpCodes.Ldc_R4, 1f);
					break;
				case FieldDescriptor.FieldTypeCode.Double:
					writer.EmitDouble(OpCodes.Ldc_R8, 1.0);
					break;
				default:
					writer.Emit(OpCodes.Ldc_I4_1);
					break;
			}
			switch (isChecked ? stepType.TypeCode() : FieldDescriptor.FieldTypeCode.Single)
			{
				case FieldDescriptor.FieldTypeCode.Single:
				case FieldDescriptor.FieldTypeCode.Double:
					writer.Emit(IsDecrement() ? OpCodes.Sub : OpCodes.Add);
					break;
				case FieldDescriptor.FieldTypeCode.UInt32:
				case FieldDescriptor.FieldTypeCode.UInt64:
					writer.Emit(IsDecrement() ? OpCodes.Sub_Ovf_Un : OpCodes.Add_Ovf_Un);
					break;
				default:
					writer.Emit(IsDecrement() ? OpCodes.Sub_Ovf : OpCodes.Add_Ovf);
					break;
			}
			switch (stepType.TypeCode())
			{
				case FieldDescriptor.FieldTypeCode.SByte:
					writer.Emit(isChecked ? OpCodes.Conv_Ovf_I1 : OpCodes.Conv_I1);
					break;
				case FieldDescriptor.FieldTypeCode.Byte:
					writer.Emit(isChecked ? OpCodes.Conv_Ovf_U1 : OpCodes.Conv_U1);
					break;
				case FieldDescriptor.FieldTypeCode.Int16:
					writer.Emit(isChecked ? OpCodes.Conv_Ovf_I2 : OpCodes.Conv_I2);
					break;
				case FieldDescriptor.FieldTypeCode.UInt16:
				case FieldDescriptor.FieldTypeCode.Char:
					writer.Emit(isChecked ? OpCodes.Conv_Ovf_U2 : OpCodes.Conv_U2);
					break;
			}
		}
	}
}
