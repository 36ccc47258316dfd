/*
 * Base of property and indexer declarations: a member reached through accessor methods. Its
 * AccessorMethod is the declaration of one accessor (get or set), a method declaration that may
 * carry an access modifier of its own, narrower than the property's.
 */
namespace PropertyDeclarationBases
{
    public abstract class CodeLengthSet : MemberDeclarations.AttributeSpec
    {
        /// <summary>
        /// The type as written.
        /// </summary>
        protected readonly Syntax.ExpressionNode typeExpression;

        /// <summary>
        /// The get accessor; null when the member has none.
        /// </summary>
        public GetAccessor Get;

        protected CodeLengthSet()
        {
        }

        protected CodeLengthSet(Emit.Generated.ProxyTypeBase parent, Syntax.ExpressionNode type, ModifierFlags.ModifierFlags modifiers, MemberNames.CacheOptions name, ItemRegistry.ItemCollection attributes)
            : base(parent, type, modifiers, 0, name, attributes)
        {
            typeExpression = type;
        }

        /// <summary>
        /// The get accessor of a property: a parameterless method of the property's type, named
        /// after the property with the CLR's getter prefix, whose body is given with vWDagmd6Acw.
        /// </summary>
        public class GetAccessor : AccessorMethod
        {
            public GetAccessor(CodeLengthSet property, ModifierFlags.ModifierFlags modifiers, ItemRegistry.ItemCollection attributes, Context.SourceLocation location)
                : base(property.ContainingType, property.typeExpression, modifiers | (property.GetModifiers() & ~ModifierFlags.ModifierFlags.AccessibilityMask) | ((modifiers & ModifierFlags.ModifierFlags.AccessibilityMask) != 0 ? 0 : property.GetModifiers() & ModifierFlags.ModifierFlags.AccessibilityMask), new MemberNames.CacheOptions("get_" + property.GetName(), location), Signatures.MethodSignature.Empty, attributes)
            {
                Body = new Targets.AttributeTarget(property.ContainingType, Signatures.MethodSignature.Empty, location, 0);
                // The getter implements the interface accessor where the property implements the
                // interface's property.
                explicitInterface = property.GetDeclaredName() == null ? null : property.GetDeclaredName().ExplicitInterface;
                IsExplicitImpl = explicitInterface != null;
            }
        }

        public abstract class AccessorMethod : MethodDeclarations.DescriptorBase
        {
            protected AccessorMethod(Emit.Generated.ProxyTypeBase owner, Syntax.ExpressionNode returnType, ModifierFlags.ModifierFlags modifiers, MemberNames.CacheOptions name, Signatures.MethodSignature parameters, ItemRegistry.ItemCollection attributes)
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
