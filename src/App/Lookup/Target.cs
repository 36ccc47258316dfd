/*
 * An event declared like a field: its storage is a field of the delegate type, and calling it calls
 * that delegate, whose type is its descriptor.
 */
using Checksums;
using ModelTypes;
using MemberNames;
using Emit.Generated;
using ItemRegistry;
using Syntax;

namespace App.Lookup
{
    public abstract class Target : ChecksumCalculator
    {
        protected Target(ProxyTypeBase owner, ExpressionNode type, ModifierFlags.ModifierFlags modifiers, CacheOptions name, ItemCollection attributes)
            : base(owner, type, modifiers, name, attributes)
        {
        }

        /// <summary>
        /// The delegate type that a call of the event goes through.
        /// </summary>
        public abstract TypeInfo GetDescriptor();
    }
}
