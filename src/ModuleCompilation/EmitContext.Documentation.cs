/*
 * The documentation writer of a module made to parse documentation cross-references: the parser
 * reading one hands what it reads to this writer (MetadataBuilder.GetCurrent()). Comes into the
 * build with XmlBundling.XmlBundleWriter.
 */
namespace ModuleCompilation
{
    public partial class EmitContext
    {
        private XmlBundling.XmlBundleWriter documentation;

        internal void SetDocumentation(XmlBundling.XmlBundleWriter writer)
        {
            documentation = writer;
        }

        internal XmlBundling.XmlBundleWriter GetCurrent()
        {
            return documentation;
        }

        internal XmlBundling.XmlBundleWriter irX45q8JHbY()
        {
            return documentation;
        }
    }
}
