/*
 * ValueHolder's constructor: the constant field as a field (declaring type, its declaration, value
 * type, FieldBuilder, modifiers) together with the expression that supplies its value.
 */
using System.Reflection;
using Trees2;

namespace Resolution4
{
    internal partial class ValueHolder
    {
        public ValueHolder(Descriptors2.TypeInfo declaringType, MemberModel.CacheBackend definition, Descriptors2.TypeInfo memberType, FieldInfo field, ModifierFlags.ModifierFlags modifiers, Expression2 expression)
            : base(declaringType, definition, memberType, field, modifiers)
        {
            this.expression = expression;
        }
    }
}
