/*
 * The documentation pass over a container: its own documentation, then that of each member it
 * holds, in declaration order. Comes into the build with XmlBundling.XmlBundleWriter.
 */
using MemberModel;

namespace TypeContainers
{
	public abstract partial class ArrayType
	{
		internal override void Accept(XmlBundling.XmlBundleWriter writer)
		{
			base.Accept(writer);
			foreach (CacheBackend node in childNodes)
			{
				node.Accept(writer);
			}
		}
	}
}
