/*
 * A conversion to a nullable type from the null literal or from a reference-typed value: the
 * result is the nullable value built from it, without a value for null. The null literal loads
 * the default of the nullable type; a reference is unboxed to it (unbox.any gives no value for a
 * null reference).
 */
using System.Reflection.Emit;
using ModelTypes;
using ILWriting;
using ExpressionModel;

namespace Conversions
{
    public class NullableConversion : Expression2
    {
        private readonly Expression2 child;

        public NullableConversion(Expression2 child, TypeInfo type)
        {
            this.child = child;
            Type = type;
            location = child.GetLocation();
            State = EmitState.Value;
        }

        public override void Emit(ILWriter writer)
        {
            if (child.Type.TypeCode() == FieldDescriptor.FieldTypeCode.Null)
            {
                writer.EmitDefault(Type);
                return;
            }
            child.Emit(writer);
            writer.Emit(OpCodes.Unbox_Any, Type);
        }
    }
}
