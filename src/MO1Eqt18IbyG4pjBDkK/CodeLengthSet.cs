/*
 * Base of property and indexer declarations: a member reached through accessor methods. Its
 * AccessorMethod is the declaration of one accessor (get or set), a method declaration that may
 * carry an access modifier of its own, narrower than the property's.
 */
namespace MO1Eqt18IbyG4pjBDkK
{
    public abstract class CodeLengthSet : agZypmd0NLwhnKu75fo.AttributeSpec
    {
        public abstract class AccessorMethod : HrPCc1TyuJdlOR1vNAA.DescriptorBase
        {
            protected AccessorMethod(Emit.Generated.ProxyTypeBase owner, Syntax.ExpressionNode returnType, ModifierFlags.ModifierFlags modifiers, eDFXroMjh9sgJBrG4ao.CacheOptions name, Signatures.MethodSignature parameters, ItemRegistry.ItemCollection attributes)
                : base(owner, returnType, modifiers, name, parameters, attributes)
            {
            }

            /// <summary>
            /// True when the accessor was declared with its own access modifier (as in
            /// "private set").
            /// </summary>
            public bool HasCustomAccessModifier()
            {
                return (modifiers & ModifierFlags.ModifierFlags.AccessibilityMask) != 0;
            }
        }
    }
}
