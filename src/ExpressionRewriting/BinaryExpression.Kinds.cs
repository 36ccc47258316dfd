/*
 * The operator kinds of a binary node and the node's flags, with the constructors and the state
 * fields the other parts of the class share. Each operator carries its family bits (the masks), so
 * one AND tells whether it is a comparison, an equality, a relational, a shift, a bitwise or a
 * logical operator; the low bits tell the operators of a family apart. NullableMask marks the
 * lifted form. The node takes its location from the left operand. MemberEntry gets its full
 * constructor here, and OperatorRule is the pointer-arithmetic entry. EmitOperator and
 * CreateNullResult serve the expression emitter and the lifting rewrites; BindOperator picks an
 * entry of an operator set, BindFallback the first common type of a candidate list and
 * BindUserOperator a user-defined operator of the operand types. ResolveNode is the node's resolve
 * step (operands, then BindBinary) and EmitTo writes the bound operation's value.
 */
using System;
using ModelTypes;
using ExpressionModel;

namespace ExpressionRewriting
{
	public partial class BinaryExpression
	{
		[Flags]
		public enum BinaryOperator
		{
			AdditionMask = 0x40,
			SubtractionMask = 0x80,
			ShiftMask = 0x100,
			ComparisonMask = 0x200,
			RelationalMask = 0x400,
			EqualityMask = 0x800,
			BitwiseMask = 0x1000,
			LogicalMask = 0x2000,
			NullableMask = 0x4000,

			Multiply = 0x20,
			Division = 0x21,
			Modulus = 0x22,
			Addition = 3 | AdditionMask,
			Subtraction = 4 | SubtractionMask,
			LeftShift = 5 | ShiftMask,
			RightShift = 6 | ShiftMask,
			LessThan = 7 | ComparisonMask | RelationalMask,
			GreaterThan = 8 | ComparisonMask | RelationalMask,
			LessThanOrEqual = 9 | ComparisonMask | RelationalMask,
			GreaterThanOrEqual = 10 | ComparisonMask | RelationalMask,
			Equality = 11 | ComparisonMask | EqualityMask,
			Inequality = 12 | ComparisonMask | EqualityMask,
			BitwiseAnd = 13 | BitwiseMask,
			ExclusiveOr = 14 | BitwiseMask,
			BitwiseOr = 15 | BitwiseMask,
			LogicalAnd = 16 | LogicalMask,
			LogicalOr = 17 | LogicalMask
		}

		[Flags]
		public enum NodeFlags
		{
			Checked = 1,
			/// <summary>
			/// User-defined operators are not looked up.
			/// </summary>
			NoUserOperators = 2
		}

		/// <summary>
		/// The type the operands are brought to by RewriteBinary.
		/// </summary>
		private TypeInfo resultType;

		public BinaryExpression(BinaryOperator op, Expression2 left, Expression2 right, NodeFlags flags)
		{
			operatorKind = op;
			leftOperand = left;
			rightOperand = right;
			this.flags = flags;
			location = left.GetLocation();
		}

		public BinaryExpression(BinaryOperator op, Expression2 left, Expression2 right)
			: this(op, left, right, (NodeFlags)0)
		{
		}

		/// <summary>
		/// Emits this node's operator over the two operands already on the stack, choosing the
		/// instruction by the left operand's type.
		/// </summary>
		public void EmitOperator(ILWriting.ILWriter writer, Expression2 left, Expression2 right)
		{
			EmitBinaryOperation(writer, operatorKind, left.Type, right);
		}

		/// <summary>
		/// The result of a lifted operation whose operand is known to be null: the null of the
		/// given type at this node's place.
		/// </summary>
		private Expression2 CreateNullResult(Data.Options.OptionSet options, TypeInfo type)
		{
			return NodeFactory.Create(type, location);
		}

		public partial class MemberEntry
		{
			public MemberEntry(TypeInfo primary, TypeInfo secondary, BinaryOperator kind, TypeInfo result)
			{
				PrimaryOperand = primary;
				SecondaryOperand = secondary;
				OperatorKind = kind;
				ResultType = result;
			}

			/// <summary>
			/// Whether both operands convert implicitly to this entry's operand types (a null
			/// operand type stands for the operand's own type); on success the converted operands
			/// and the result type come back.
			/// </summary>
			internal bool TryApply(Expression2 left, Expression2 right, out Expression2 convertedLeft, out Expression2 convertedRight, out TypeInfo result)
			{
				convertedLeft = BindingSupport.ExpressionBuilder.Convert(left, PrimaryOperand ?? left.Type);
				convertedRight = BindingSupport.ExpressionBuilder.Convert(right, SecondaryOperand ?? right.Type);
				result = ResultType ?? left.Type;
				return convertedLeft != null && convertedRight != null;
			}
		}

		/// <summary>
		/// Binds this operator to the first entry of an operator set that serves its family (the
		/// mask bits) and to whose operand types both operands convert; the sets list their entries
		/// from the narrowest types to the widest, so the first that fits is the best. A lifted
		/// entry (NullableMask) is taken only for lifted equality or a nullable operand. The
		/// operands are replaced by their converted forms and the node takes the entry's result
		/// type. Null when no entry fits.
		/// </summary>
		private Expression2 BindOperator(Data.Options.OptionSet options, object operatorSet, bool liftedEquality)
		{
			System.Collections.Generic.IEnumerable<MemberEntry> entries = operatorSet as System.Collections.Generic.IEnumerable<MemberEntry>;
			if (entries == null)
				return null;
			BinaryOperator family = operatorKind & ~(BinaryOperator)0x1F;
			bool lifted = liftedEquality || leftOperand.Type.IsNullable() || rightOperand.Type.IsNullable();
			foreach (MemberEntry entry in entries)
			{
				if ((entry.OperatorKind & family) == 0)
					continue;
				if ((entry.OperatorKind & BinaryOperator.NullableMask) != 0 && !lifted)
					continue;
				Expression2 left;
				Expression2 right;
				TypeInfo result;
				if (!entry.TryApply(leftOperand, rightOperand, out left, out right, out result))
					continue;
				leftOperand = left;
				rightOperand = right;
				Type = result;
				return this;
			}
			return null;
		}

		/// <summary>
		/// The last resort for operands of built-in types: the first of the candidate types (listed
		/// from the narrowest to the widest) to which both operands convert implicitly becomes the
		/// operation type; comparisons yield Boolean. A shift takes an integral type of at least 32
		/// bits for its left operand and an int count. A candidate set of operator entries is bound
		/// like BindOperator. The flag tells the caller's first pass, for
		/// operands that are not nullable, from the second; both passes try the types the same way.
		/// Null when no type fits.
		/// </summary>
		private Expression2 BindFallback(Data.Options.OptionSet options, object candidateSet, bool primitiveOperands)
		{
			// A set of operator entries is bound as BindOperator does.
			if (candidateSet is System.Collections.Generic.IEnumerable<MemberEntry>)
				return BindOperator(options, candidateSet, false);
			System.Collections.Generic.IEnumerable<TypeInfo> candidates = candidateSet as System.Collections.Generic.IEnumerable<TypeInfo>;
			if (candidates == null)
				return null;
			bool shift = (operatorKind & BinaryOperator.ShiftMask) != 0;
			foreach (TypeInfo candidate in candidates)
			{
				if (candidate == null || shift && (candidate.TypeCode() < FieldDescriptor.FieldTypeCode.Int32 || candidate.TypeCode() > FieldDescriptor.FieldTypeCode.UInt64))
					continue;
				Expression2 left = BindingSupport.ExpressionBuilder.Convert(leftOperand, candidate);
				Expression2 right = BindingSupport.ExpressionBuilder.Convert(rightOperand, shift ? options.GetSelection().Int32 : candidate);
				if (left == null || right == null)
					continue;
				leftOperand = left;
				rightOperand = right;
				Type = (operatorKind & BinaryOperator.ComparisonMask) != 0 ? options.GetSelection().Boolean : candidate;
				return this;
			}
			return null;
		}

		/// <summary>
		/// Looks for user-defined operators of this kind on both operand types. With none, null
		/// comes back and the built-in rules apply. Otherwise the candidates are resolved against
		/// the two operands and the chosen operator method is called through an ExpressionEmitter;
		/// null when none of them applies.
		/// </summary>
		private Expression2 BindUserOperator(Data.Options.OptionSet options, Expression2 left, Expression2 right)
		{
			Metadata.Descriptors.ElementDescriptor.NodeKind kind = GetPrecedence(operatorKind);
			System.Collections.Generic.List<ModelMembers.ArrayNode> candidates = new System.Collections.Generic.List<ModelMembers.ArrayNode>();
			foreach (TypeInfo operandType in new TypeInfo[] { left.Type, ReferenceEquals(left.Type, right.Type) ? null : right.Type })
			{
				if (operandType == null)
					continue;
				System.Collections.Generic.IList<ModelMembers.ArrayNode> found = MemberTables.BindingContext.FindOperator(operandType, kind, false);
				if (found != null)
					candidates.AddRange(found);
			}
			if (candidates.Count == 0)
				return null;
			Compilation.NodeList arguments = new Compilation.NodeList(2);
			arguments.Add(new Ast.ListItem(left));
			arguments.Add(new Ast.ListItem(right));
			OverloadResolution.CollectionNode lookup = new OverloadResolution.CollectionNode(candidates, (OverloadResolution.CollectionNode.ResolutionFlags)0, location);
			ModelMethods.AttributeBuilderSource method = lookup.Resolve(options, ref arguments) as ModelMethods.AttributeBuilderSource;
			if (method == null)
				return null;
			ExpressionCompiling.ExpressionEmitter emitter = new ExpressionCompiling.ExpressionEmitter(this);
			emitter.Left = left;
			emitter.Right = right;
			emitter.Conversion = method;
			return emitter.Resolve(options);
		}

		/// <summary>
		/// The bound result of a numeric bitwise and. No further wrapping of it is known here, so
		/// the result is used as bound.
		/// </summary>
		private Expression2 WrapResult(Expression2 result)
		{
			return result;
		}

		/// <summary>
		/// A built-in operator entry for pointer arithmetic, where a null operand stands for the
		/// pointer type itself.
		/// </summary>
		public class OperatorRule : MemberEntry
		{
			public OperatorRule(TypeInfo primary, TypeInfo secondary, BinaryOperator kind)
				: base(primary, secondary, kind)
			{
			}

			public OperatorRule(TypeInfo primary, TypeInfo secondary, BinaryOperator kind, TypeInfo result)
				: base(primary, secondary, kind, result)
			{
			}

			public OperatorRule(TypeInfo operand, BinaryOperator kind, TypeInfo result)
				: base(operand, kind, result)
			{
			}
		}

		/// <summary>
		/// The resolve step: both operands are resolved, then the operator is bound through
		/// BindBinary, which promotes the operands (a constant operand is converted into a constant
		/// of the promoted type) and gives the node its type. When no operator applies, diagnostic
		/// 19 names the operator and both operand types. A bound bitwise or is checked for
		/// sign-extended operands.
		/// </summary>
		protected override Expression2 ResolveNode(Data.Options.OptionSet options)
		{
			Expression2 left = leftOperand.Resolve(options);
			if (left == null)
				return null;
			Expression2 right = rightOperand.Resolve(options);
			if (right == null)
				return null;
			leftOperand = left;
			rightOperand = right;
			Expression2 result = BindBinary(options);
			if (result == null)
			{
				ValidateOperands(options, left, right);
				return null;
			}
			if (operatorKind == BinaryOperator.BitwiseOr)
				ValidateOperands(options);
			return result;
		}

		/// <summary>
		/// The value of the bound operation: a logical and/or evaluates its right operand only when
		/// the left one does not decide the result; any other operator emits both operands, then
		/// its instruction, then the narrowing that binding recorded (cachedRule).
		/// </summary>
		public override void EmitTo(ILWriting.ILWriter writer)
		{
			if ((operatorKind & BinaryOperator.LogicalMask) != 0)
			{
				System.Reflection.Emit.Label decided = writer.DefineLabel();
				System.Reflection.Emit.Label end = writer.DefineLabel();
				bool isOr = operatorKind == BinaryOperator.LogicalOr;
				leftOperand.EmitBranch(writer, decided, isOr);
				rightOperand.Emit(writer);
				writer.EmitBranch(System.Reflection.Emit.OpCodes.Br, end);
				writer.MarkLabel(decided);
				writer.EmitInt(isOr ? 1 : 0);
				writer.MarkLabel(end);
				return;
			}
			leftOperand.Emit(writer);
			rightOperand.Emit(writer);
			EmitOperator(writer, leftOperand, rightOperand);
			OpCodeRewriting.ConvertInstruction.EmitConversion(writer, cachedRule);
		}
	}
}
