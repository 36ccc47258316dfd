/*
 * An event imported from a reflected type: its add and remove accessors and, once found, the
 * field of the same name that backs it.
 */
namespace ImportedEvents
{
    public class ImportedEvent : ModelMembers.ArrayNode
    {
        private readonly System.Reflection.EventInfo eventInfo;
        private readonly ModelMethods.AttributeBuilderSource adder;
        private readonly ModelMethods.AttributeBuilderSource remover;
        private ModelFields.CallbackHandle backingField;

        public ImportedEvent(System.Reflection.EventInfo eventInfo, ModelTypes.TypeInfo declaringType, ModelMethods.AttributeBuilderSource adder, ModelMethods.AttributeBuilderSource remover)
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
        public void SetBackingField(ModelFields.CallbackHandle field)
        {
            backingField = field;
        }
    }
}
