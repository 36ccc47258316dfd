/*
 * A bound field as emission sees it: the member model of a field, with the FieldInfo (a
 * FieldBuilder while its type is emitted) that IL and attribute blobs refer to. Its value type is
 * the node's element type.
 */
using System.Reflection;

namespace qthUJsKbGN9FWN4iZfm
{
    public class CallbackHandle : Storage2.ArrayNode
    {
        protected FieldInfo info;

        /// <summary>
        /// The declaration this field was defined from; null for imported fields.
        /// </summary>
        protected readonly MemberModel.CacheBackend definition;

        public CallbackHandle(Descriptors2.TypeInfo declaringType, MemberModel.CacheBackend definition, Descriptors2.TypeInfo memberType, FieldInfo info, ModifierFlags.ModifierFlags modifiers)
        {
            SetDeclaringType(declaringType);
            SetElementType(memberType);
            this.definition = definition;
            this.info = info;
            this.modifiers = modifiers;
        }

        public MemberModel.CacheBackend GetDefinition()
        {
            return definition;
        }

        public void SetInfo(FieldInfo value)
        {
            info = value;
        }

        public FieldInfo GetInfo()
        {
            return info;
        }

        /// <summary>
        /// The type that declares the field.
        /// </summary>
        public Descriptors2.TypeInfo GetTypeInfo()
        {
            return GetDeclaringType();
        }

        public Descriptors2.TypeInfo GetValueType()
        {
            return GetElementType();
        }

        public string Identifier()
        {
            return GetName();
        }

        /// <summary>
        /// Records an access that gives the field a value: the declaration no longer counts as
        /// unused.
        /// </summary>
        public void SetState(Data.Options.OptionSet options, object value)
        {
            Checksums.ChecksumCalculator field = definition as Checksums.ChecksumCalculator;
            if (field != null)
            {
                field.MarkUsed();
            }
        }

        public Descriptors2.TypeInfo GetMemberType()
        {
            return GetElementType();
        }

        /// <summary>
        /// The field's value type.
        /// </summary>
        public Descriptors2.TypeInfo GetOwner()
        {
            return GetElementType();
        }

        /// <summary>
        /// The field's simple name, as attribute blobs write it.
        /// </summary>
        public string Suffix()
        {
            return GetName();
        }
    
        /// <summary>
        /// The field's type (GetMemberType under the name a member's type is read by).
        /// </summary>
        public Descriptors2.TypeInfo zceao9qtbu6()
        {
            return GetMemberType();
        }
    }
}
