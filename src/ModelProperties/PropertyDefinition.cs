/*
 * Describes a property of a generated type through its reflected PropertyInfo, its owner type and
 * its getter and setter sources. Assigning an accessor also calls SetIsAccessor(true) on it, and the
 * Has checks test whether each accessor is present. A signature substitution re-resolves the
 * owner.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace ModelProperties
{
    public partial class PropertyDefinition : ModelMembers.ArrayNode, CustomAttributeSources.ICustomAttributeSource
    {
        private PropertyInfo propertyInfo;
        private ModelTypes.TypeInfo ownerType;
        private ModelMethods.AttributeBuilderSource setter;
        private ModelMethods.AttributeBuilderSource getter;

        public ModelMethods.AttributeBuilderSource Get
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return getter; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // The assigned value must not be null, because SetIsAccessor is called on it at once;
                // the same holds for Set.
                getter = value;
                getter.SetIsAccessor(true);
            }
        }

        public ModelMethods.AttributeBuilderSource Set
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return setter; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                setter = value;
                setter.SetIsAccessor(true);
            }
        }

        /// <summary>
        /// Compares only the low four bits of kTV0r8li2E(): values 0x16 and 0x26 both give 6 and
        /// count as matching. Without both accessors the result is false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public bool HasAccessorMismatch()
            => HasGetter() && HasSetter() && !(((int)Get.kTV0r8li2E() & 15) ==
                                               ((int)Set.kTV0r8li2E() & 15));

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public bool HasGetter()
            => Get != null;

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public bool HasSetter()
            => Set != null;

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public PropertyInfo GetPropertyInfo()
        {
            // A set 4096 flag in State makes the PropertyInfo unavailable, so the call throws
            // NotSupportedException.
            if ((State & (ModelMembers.ArrayNode.NodeState)4096) != 0)
                throw new NotSupportedException();
            return propertyInfo;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public ModelTypes.TypeInfo GetOwner()
            => ownerType;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override ModelMembers.ArrayNode Substitute(Metadata.Signatures.MethodSignature signature)
        {
            // The base result is cast back, so it must be a PropertyDefinition; its owner is then
            // resolved through the given signature.
            var self = (PropertyDefinition)base.Substitute(signature);
            self.ownerType = signature.ResolveType(ownerType);
            return self;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override List<Bindings.TypeBinding> GetAttributes(ModelMembers.ArrayNode owner)
            => ownerType.H6Ua6jpoTx4(this);
    }
}
