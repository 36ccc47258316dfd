/*
 * ElementDescriptor's constructor: an operator declaration of the given kind, named by the kind's
 * row of the name table.
 */
using Context;

namespace Metadata.Descriptors
{
    public partial class ElementDescriptor
    {
        public ElementDescriptor(Emit.Generated.ProxyTypeBase owner, ElementDescriptor.NodeKind kind, Syntax.ExpressionNode returnType, ModifierFlags.ModifierFlags modifiers, global::Signatures.MethodSignature parameters, ItemRegistry.ItemCollection attributes, SourceLocation location)
            : base(owner, returnType, modifiers, new MemberNames.CacheOptions(GetName(kind), location), parameters, attributes)
        {
            this.Kind = kind;
        }
    }
}
