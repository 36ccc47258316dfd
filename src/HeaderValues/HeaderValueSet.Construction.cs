/*
 * Constructor of a named tuple type over its constructed type, and the item-name helpers under
 * the names other files call them by.
 */
namespace HeaderValues
{
    using SCG = System.Collections.Generic;
    using TypeResolution;

    internal partial class HeaderValueSet
    {
        public HeaderValueSet(ConstructedType baseType, SCG.IList<string> names) {
            this.baseType = baseType;
            this.names = names;
            SetConstruction(baseType.GetGenericDefinition(), baseType.GetTypeArguments());
        }

        public static string FieldName(int index) {
            return GetItemName(index);
        }

        public static string ElementName(int index) {
            return GetItemName(index);
        }
    }
}
