/*
 * The documentation pass over a member (XmlBundling.XmlBundleWriter): a member with documentation
 * text has it written into the documentation file. Comes into the build with XmlBundleWriter.
 */
namespace MemberModel
{
    public abstract partial class CacheBackend
    {
        internal virtual void Accept(XmlBundling.XmlBundleWriter writer)
        {
            if (GetRawContent() != null)
            {
                writer.ProcessDocumentNodes(this);
            }
        }
    }
}
