/*
 * ProxyTypeEmitter's constructor and the conversion step of its value: a constant field is a
 * field declaration whose initialiser must reduce to a constant of the field's type. Enum members
 * override ResolveMember to keep their value enum-typed.
 */
using Data.Options;
using Dynamic.Conversion;

namespace DynamicEmit
{
    public partial class ProxyTypeEmitter
    {
        public ProxyTypeEmitter(Emit.Generated.ProxyTypeBase owner, Syntax.ExpressionNode type, ModifierFlags.ModifierFlags modifiers, MemberNames.CacheOptions name, ItemRegistry.ItemCollection attributes)
            : base(owner, type, modifiers, name, attributes)
        {
            // A constant belongs to its type, not to an instance.
            this.modifiers |= ModifierFlags.ModifierFlags.STATIC;
        }

        /// <summary>
        /// The constant value converted to the field's type; null when no conversion exists.
        /// </summary>
        public override ValueNode ResolveMember(OptionSet options, ValueNode value)
        {
            return value.GetOrCreateConversion(options, GetMemberType());
        }
    }
}
