/*
 * An event imported from a reflected type: its add and remove accessors and, once found, the
 * field of the same name that backs it.
 */
namespace AHMLp9olY5x4AnKLJ0y
{
    public class ImportedEvent : Storage2.ArrayNode
    {
        private readonly System.Reflection.EventInfo eventInfo;
        private readonly Metadata2.AttributeBuilderSource adder;
        private readonly Metadata2.AttributeBuilderSource remover;
        private qthUJsKbGN9FWN4iZfm.CallbackHandle backingField;

        public ImportedEvent(System.Reflection.EventInfo eventInfo, Descriptors2.TypeInfo declaringType, Metadata2.AttributeBuilderSource adder, Metadata2.AttributeBuilderSource remover)
        {
            this.eventInfo = eventInfo;
            this.adder = adder;
            this.remover = remover;
            SetName(eventInfo.Name);
            SetDeclaringType(declaringType);
        }

        public string MemberName()
        {
            return eventInfo.Name;
        }

        /// <summary>
        /// Links the field that stores the event's delegate.
        /// </summary>
        public void Xhg4XPA8LPO(qthUJsKbGN9FWN4iZfm.CallbackHandle field)
        {
            backingField = field;
        }
    }
}
