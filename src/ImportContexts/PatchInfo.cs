/*
 * What importing reflected members needs: the importer, and the check for marker attributes
 * that make a member be skipped.
 */
namespace ImportContexts
{
    public class PatchInfo
    {
        /// <summary>
        /// How attribute names are compared.
        /// </summary>
        public static readonly System.StringComparison AttributeNameComparison = System.StringComparison.Ordinal;

        public readonly Attributes.Base.IMemberImporter Importer;

        public PatchInfo(Attributes.Base.IMemberImporter importer)
        {
            Importer = importer;
        }

        /// <summary>
        /// True when one of the attributes has the given type name.
        /// </summary>
        public static bool HasAttributeNamed(System.Collections.Generic.IList<System.Reflection.CustomAttributeData> attributes, string name, System.StringComparison comparison)
        {
            foreach (System.Reflection.CustomAttributeData data in attributes)
            {
                if (string.Equals(data.AttributeType.Name, name, comparison))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
