/*
 * A model member that has a definition of its own to read attributes from (properties,
 * generated types); it marks them for the attribute writers.
 */
namespace CustomAttributeSources
{
    public interface ICustomAttributeSource
    {
        /// <summary>The type the member belongs to.</summary>
        ModelTypes.TypeInfo GetOwner();
        /// <summary>The member's own name, as attribute blobs write it.</summary>
        string Suffix();
    }
}
