/*
 * ValueHolder's constructor: the constant field as a field (declaring type, its declaration, value
 * type, FieldBuilder, modifiers) together with the expression that supplies its value.
 */
using System.Reflection;
using ExpressionModel;

namespace ConstantFields
{
    internal partial class ValueHolder
    {
        public ValueHolder(ModelTypes.TypeInfo declaringType, MemberModel.CacheBackend definition, ModelTypes.TypeInfo memberType, FieldInfo field, ModifierFlags.ModifierFlags modifiers, Expression2 expression)
            : base(declaringType, definition, memberType, field, modifiers)
        {
            this.expression = expression;
        }
    }
}
