/*
 * Wraps a value of an underlying type into the nullable type that has it, as the implicit
 * conversion from T to T? does: the result always has a value.
 */
using Descriptors2;
using Trees2;

namespace Nullables
{
    public class NullableWrapper : Expression2
    {
        private readonly Expression2 child;

        private NullableWrapper(Expression2 child, TypeInfo type)
        {
            this.child = child;
            Type = type;
            location = child.GetLocation();
        }

        /// <summary>
        /// The target type is typed object and cast here, as the conversion builders pass it.
        /// </summary>
        public static Expression2 Create(Expression2 value, object targetType)
        {
            return new NullableWrapper(value, (TypeInfo)targetType);
        }
    }
}
