/*
 * Something that stands for a resource index of a module archive and hands it out.
 */
namespace PacketData
{
    public interface TraceContext
    {
        App.ResourceArchive.ResourceIndex GetResourceIndex();
    }
}
