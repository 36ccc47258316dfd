/*
 * A property declaration: a named member of a type, of the given type, read through its get
 * accessor (Get). Defining it defines the accessor and the property on the declaring type's
 * builder, with the accessor as its getter. NamedNode names it in diagnostics.
 */
using System.Reflection;
using System.Reflection.Emit;

namespace PropertyDeclarations
{
    public partial class IdentifierNode : PropertyDeclarationBases.CodeLengthSet
    {
        private PropertyBuilder builder;

        public IdentifierNode(Emit.Generated.ProxyTypeBase parent, Syntax.ExpressionNode type, ModifierFlags.ModifierFlags modifiers, MemberNames.CacheOptions name, ItemRegistry.ItemCollection attributes)
            : base(parent, type, modifiers, name, attributes)
        {
        }

        public override System.AttributeTargets GetAttributeTargets()
        {
            return System.AttributeTargets.Property;
        }

        public override void WriteDefinition(EmitSupport.EmitContext attribute, ModelMethods.AttributeBuilderSource constructor, byte[] data, AttributeEmission.AttributeRegistry registry)
        {
            builder.SetCustomAttribute(constructor.GetConstructor(), data);
        }

        /// <summary>
        /// Defines the get accessor, then the property with it as getter; false when the accessor
        /// cannot be defined.
        /// </summary>
        public override bool Define()
        {
            if (!base.Define() || Get == null || !Get.DefineBuilder())
            {
                return false;
            }
            LihWrgMHvn = Get.zceao9qtbu6();
            builder = ContainingType.Builder.DefineProperty(GetName(), PropertyAttributes.None, LihWrgMHvn.GetSystemType(), System.Type.EmptyTypes);
            builder.SetGetMethod(Get.GetMethodBuilder());
            return true;
        }
    }
}
