/*
 * sizeof(T) as the parser builds it: the type expression in parentheses and the place it was
 * written. The size of a predefined type (or of an enum, its underlying type's) is a constant of
 * type int; any other value type gives its size when run (the sizeof opcode); a reference type
 * has no size and is reported.
 */
using Data.Options;
using ModelTypes;
using ILWriting;
using Code = FieldDescriptor.FieldTypeCode;

namespace TypedNodes
{
    public class TypedNode : global::ExpressionModel.Expression2
    {
        private readonly ExpressionModel.Expression2 operand;
        private TypeInfo measured;

        public TypedNode(ExpressionModel.Expression2 operand, Context.SourceLocation location)
        {
            this.operand = operand;
            this.location = location;
        }

        /// <summary>
        /// The expression the node applies to; null where the parser recovered from a missing one.
        /// </summary>
        public ExpressionModel.Expression2 GetOperand()
        {
            return operand;
        }

        public override object AcceptVisitor(App.Visitors.NodeVisitor visitor)
        {
            return visitor.Visit(this);
        }

        // The size in bytes of a predefined type; 0 for any other.
        private static int PredefinedSize(Code code)
        {
            switch (code)
            {
                case Code.Boolean: case Code.SByte: case Code.Byte: return 1;
                case Code.Char: case Code.Int16: case Code.UInt16: return 2;
                case Code.Int32: case Code.UInt32: case Code.Single: return 4;
                case Code.Int64: case Code.UInt64: case Code.Double: return 8;
                case Code.Decimal: return 16;
                default: return 0;
            }
        }

        protected override ExpressionModel.Expression2 ResolveNode(OptionSet options)
        {
            if (operand == null)
            {
                return null;
            }
            measured = operand.Resolve(options, false);
            if (measured == null)
            {
                return null;
            }
            if (!measured.IsValueType())
            {
                options.GetSiblingCursor().Error(208, location, "{0}", measured.GetName());
                return null;
            }
            type = options.GetSelection().Int32;
            System.Type runtime = measured.TypeFromHandle();
            int size = measured.IsEnum() && runtime != null && runtime.IsEnum
                ? System.Runtime.InteropServices.Marshal.SizeOf(System.Enum.GetUnderlyingType(runtime))
                : PredefinedSize(measured.TypeCode());
            if (size != 0)
            {
                return new Int32Literals.Int32Constant(type, size, location);
            }
            return this;
        }

        public override void WriteIL(ILWriter writer)
        {
            writer.Emit(System.Reflection.Emit.OpCodes.Sizeof, measured);
        }
    }
}
