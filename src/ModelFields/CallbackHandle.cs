/*
 * A bound field as emission sees it: the member model of a field, with the FieldInfo (a
 * FieldBuilder while its type is emitted) that IL and attribute blobs refer to. Its value type is
 * the node's element type.
 */
using System.Reflection;

namespace ModelFields
{
    public class CallbackHandle : ModelMembers.ArrayNode
    {
        protected FieldInfo info;

        /// <summary>
        /// The declaration this field was defined from; null for imported fields.
        /// </summary>
        protected readonly MemberModel.CacheBackend definition;

        public CallbackHandle(ModelTypes.TypeInfo declaringType, MemberModel.CacheBackend definition, ModelTypes.TypeInfo memberType, FieldInfo info, ModifierFlags.ModifierFlags modifiers)
        {
            SetDeclaringType(declaringType);
            SetElementType(memberType);
            this.definition = definition;
            this.info = info;
            this.modifiers = modifiers;
            // Filed under the declared name, which lookups of the name find it by.
            if (definition != null)
            {
                SetName(definition.GetName());
            }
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
            if (info == null && constructedFrom != null && constructedFrom.GetInfo() != null)
            {
                info = OnConstructedType(constructedFrom.GetInfo(), GetDeclaringType().TypeFromHandle());
            }
            return info;
        }

        /// <summary>
        /// The type that declares the field.
        /// </summary>
        public ModelTypes.TypeInfo GetTypeInfo()
        {
            return GetDeclaringType();
        }

        public ModelTypes.TypeInfo GetValueType()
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

        public ModelTypes.TypeInfo GetMemberType()
        {
            return GetElementType();
        }

        /// <summary>
        /// The field's value type.
        /// </summary>
        public ModelTypes.TypeInfo GetOwner()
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
        public ModelTypes.TypeInfo zceao9qtbu6()
        {
            return GetMemberType();
        }

        /// <summary>
        /// The field of the generic definition this one is the copy of, as a member of a
        /// constructed type (Substitute); null otherwise.
        /// </summary>
        private CallbackHandle constructedFrom;

        /// <summary>
        /// The copy of this field as a member of a constructed type: its type takes the type
        /// arguments, and its FieldInfo is the field of the constructed runtime type (its
        /// declaring type's), read on first use.
        /// </summary>
        public override ModelMembers.ArrayNode Substitute(Metadata.Signatures.MethodSignature signature)
        {
            CallbackHandle copy = (CallbackHandle)base.Substitute(signature);
            copy.info = null;
            copy.constructedFrom = this;
            return copy;
        }

        private static FieldInfo OnConstructedType(FieldInfo open, System.Type constructed)
        {
            if (ModelMethods.AttributeBuilderSource.IsRuntimeType(constructed))
            {
                return FieldInfo.GetFieldFromHandle(open.FieldHandle, constructed.TypeHandle);
            }
            return System.Reflection.Emit.TypeBuilder.GetField(constructed, open);
        }
    }
}
