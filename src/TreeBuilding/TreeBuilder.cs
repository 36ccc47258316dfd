/*
 * Collects the debugging information of one method body while it is written, for the source file
 * it comes from, and records it in the symbol archive under the method's metadata token.
 */
using App.ResourceArchive;
using ModuleArchive;

namespace TreeBuilding
{
    public class TreeBuilder
    {
        private readonly ResourceIndex source;

        public TreeBuilder(ResourceIndex source)
        {
            this.source = source;
        }

        /// <summary>
        /// Adds the method's record to the archive; the archive keeps it in its section list.
        /// </summary>
        public void RunCore(ModuleArchive2 archive, int token)
        {
            archive.CreateMethodRecord(source, token, null, null, null, null, null, default, 0);
        }
    }
}
