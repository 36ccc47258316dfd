/*
 * Models an interface declaration whose emitted type always carries the Abstract and Interface
 * flags. When the ComImport attribute is written, it is emitted only if NameChecker contains the
 * Guid attribute; otherwise a missing GUID is reported and the attribute is dropped. After the base member
 * validation passes, each base interface that is not CLS compliant draws warning 3027 at level 1.
 */
namespace InterfaceModel
{
    public sealed class InterfaceTypeDefinition : Emit.Generated.ProxyTypeBase
    {
        public override System.AttributeTargets GetAttributeTargets()
        {
            return System.AttributeTargets.Interface;
        }

        protected override System.Reflection.TypeAttributes GetTypeAttributes()
        {
            return base.GetTypeAttributes() | System.Reflection.TypeAttributes.Abstract | System.Reflection.TypeAttributes.Interface;
        }

        public override void Accept(App.Visitors.NodeVisitor visitor)
        {
            visitor.Visit(this);
        }

        public override void WriteDefinition(EmitSupport.EmitContext attribute, ModelMethods.AttributeBuilderSource constructor, byte[] data, AttributeEmission.AttributeRegistry registry)
        {
            // The while(true) serves as a breakable block: a break falls through to emission,
            // while the return skips it.
            while (true)
            {
                if (attribute.AttributeType != registry.ComImportAttribute) break;

                if (NameChecker.Contains(registry.GuidAttribute))
                {
                    break;
                }

                // The base WriteDefinition is not called here, so the attribute is not emitted.
                attribute.ReportMissingGuid();
                return;
            }

            base.WriteDefinition(attribute, constructor, data, registry);
        }

        protected override bool ValidateMembers()
        {
            if (!base.ValidateMembers()) return false;
            // With no base interfaces there is nothing to check, and validation succeeds.
            if (ChildTypes == null) return true;

            for (int index = 0; index < ChildTypes.Length; ++index)
            {
                var childType = ChildTypes[index];
                if (childType.IsClsCompliant()) continue;
                // The non-compliant base interface is added to the report as a related symbol just
                // before its warning.
                GetReport().AddRelatedSymbol(childType);
                GetReport().Warning(3027, 1, GetLocation(), Messages.StringTable.GetString(33950), MapName(), childType.MapName());
            }

            return true;
        }
    }
}
