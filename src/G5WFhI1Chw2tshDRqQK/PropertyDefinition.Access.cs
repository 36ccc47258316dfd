/*
 * What property accesses ask of a property: whether it can be written, its backing field (for
 * auto-properties), the name of its type, accessibility, and use marking.
 */
namespace G5WFhI1Chw2tshDRqQK
{
    public partial class PropertyDefinition
    {
        /// <summary>
        /// The field declaration behind an auto-property; null for other properties.
        /// </summary>
        private object backingField;

        public bool CanWrite()
        {
            return HasSetter();
        }

        public object GetBackingField()
        {
            return backingField;
        }

        /// <summary>
        /// The declaration behind the property's storage (the backing field of an
        /// auto-property).
        /// </summary>
        public object GetDefinition()
        {
            return backingField;
        }

        public bool CanRead()
        {
            return HasGetter();
        }

        /// <summary>
        /// A setter or a backing field to store into.
        /// </summary>
        public bool IsWritable()
        {
            return HasSetter() || backingField != null;
        }

        public string GetTypeName()
        {
            return ownerType == null ? GetName() : ownerType.GetDisplayName();
        }

        public bool IsAccessible(Data.Options.OptionSet options)
        {
            return (modifiers & ModifierFlags.ModifierFlags.PRIVATE) == 0;
        }

        public void MarkUsed(Data.Options.OptionSet options, Context.SourceLocation location)
        {
            State |= NodeState.Used;
        }

        /// <summary>
        /// Without a backing field every access goes through the accessors.
        /// </summary>
        public bool RequiresAccessorCall()
        {
            return backingField == null;
        }
    }
}
