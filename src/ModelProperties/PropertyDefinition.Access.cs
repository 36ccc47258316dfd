/*
 * What property accesses ask of a property: whether it can be written, its backing field (for
 * auto-properties), the name of its type, accessibility, and use marking.
 */
namespace ModelProperties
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

        /// <summary>
        /// Whether code bound with options may use the property: its getter decides, or the
        /// setter of a property without one.
        /// </summary>
        public bool IsAccessible(Data.Options.OptionSet options)
        {
            return Get != null ? Get.IsAccessibleFrom(options) : Set == null || Set.IsAccessibleFrom(options);
        }

        public void MarkUsed(Data.Options.OptionSet options, Context.SourceLocation location)
        {
            State |= NodeState.Used;
        }

        /// <summary>
        /// Whether the property can be used only by calling its accessor methods directly (error
        /// 1546 at each access); the properties described here are all usable as properties.
        /// </summary>
        public bool RequiresAccessorCall()
        {
            return false;
        }

        /// <summary>
        /// An imported property: its reflection object, declaring type, type and the accessors
        /// that were imported.
        /// </summary>
        public PropertyDefinition(System.Reflection.PropertyInfo propertyInfo, ModelTypes.TypeInfo declaringType, ModelTypes.TypeInfo ownerType, ModelMethods.AttributeBuilderSource getter, ModelMethods.AttributeBuilderSource setter)
        {
            this.propertyInfo = propertyInfo;
            this.ownerType = ownerType;
            SetDeclaringType(declaringType);
            if (getter != null)
                Get = getter;
            if (setter != null)
                Set = setter;
            modifiers = (getter ?? setter).kTV0r8li2E();
        }

        /// <summary>
        /// Points a copy made for a constructed type (Substitute) at the copies of its accessors.
        /// </summary>
        public void MapAccessors(System.Func<ModelMethods.AttributeBuilderSource, ModelMethods.AttributeBuilderSource> copyOf)
        {
            if (getter != null)
                getter = copyOf(getter);
            if (setter != null)
                setter = copyOf(setter);
        }
    }
}
