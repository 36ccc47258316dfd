/*
 * A field that the compiler declares on a generated type, such as a hoisted local or a cache for a
 * lambda: a field declaration made from code rather than from source text.
 */
using Checksums;
using MemberNames;
using Emit.Generated;
using ItemRegistry;
using Syntax;

namespace AttributeRecords
{
    public class AccessorMethod : ChecksumCalculator
    {
        public AccessorMethod(ProxyTypeBase owner, ExpressionNode type, ModifierFlags.ModifierFlags modifiers, CacheOptions name, ItemCollection attributes)
            : base(owner, type, modifiers, name, attributes)
        {
        }

        // Defines the field on the declaring type, under the name a proxy method builder calls.
        public bool DefineBuilder()
        {
            return Define();
        }
    }
}
