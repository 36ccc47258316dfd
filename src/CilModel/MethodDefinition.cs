/*
 * Base of class and struct declarations: what both add to a type declaration, namely instance
 * fields with initializers, primary constructor parameters and the default constructor the
 * compiler generates when a declaration needs one.
 */
using System.Collections.Generic;

namespace CilModel
{
    public abstract class MethodDefinition : Emit.Generated.ProxyTypeBase
    {
        /// <summary>
        /// Instance fields declared with an initializer; null when there are none.
        /// </summary>
        protected List<AttributeRecords.AccessorMethod> initializedFields;

        /// <summary>
        /// The default constructor made by DefineDefaultConstructor, if any.
        /// </summary>
        protected AttributeModel.BindingOptions generatedConstructor;

        protected Signatures.MethodSignature primaryConstructorParameters;

        protected MethodDefinition()
        {
        }

        protected MethodDefinition(TypeContainers.ArrayType owner, ModifierFlags.ModifierFlags modifiers, MemberNames.CacheOptions name, ItemRegistry.ItemCollection attributes)
            : base(owner, modifiers, name, attributes)
        {
        }

        public override System.AttributeTargets GetAttributeTargets()
        {
            return System.AttributeTargets.Class;
        }

        public Signatures.MethodSignature GetPrimaryConstructorParameters()
        {
            return primaryConstructorParameters;
        }

        /// <summary>
        /// Declares a parameterless constructor, public (protected for abstract classes), static
        /// when isStatic holds, and adds it to the members; the caller defines it.
        /// </summary>
        protected virtual AttributeModel.BindingOptions DefineDefaultConstructor(bool isStatic)
        {
            ModifierFlags.ModifierFlags access = (modifiers & ModifierFlags.ModifierFlags.ABSTRACT) != 0 ? ModifierFlags.ModifierFlags.PROTECTED : ModifierFlags.ModifierFlags.PUBLIC;
            if (isStatic)
            {
                access = ModifierFlags.ModifierFlags.STATIC | ModifierFlags.ModifierFlags.PRIVATE;
            }
            AttributeModel.BindingOptions constructor = new AttributeModel.BindingOptions(this, AttributeModel.BindingOptions.bBN4VDSnwgN, access, null, new Signatures.MethodSignature(new SignatureParameters.TypeReference[0], new ModelTypes.TypeInfo[0]), GetLocation());
            childNodes.Add(constructor);
            return constructor;
        }
    }
}
