/*
 * The full constructor of a type parameter node and the type or method it belongs to (null for
 * a root node).
 */
using System;
using TypeDefinitions;
using VarianceAndAddressFlags;
using TypeInfo = ModelTypes.TypeInfo;

namespace TreeModel
{
    public partial class TreeNode
    {
        private TypeInfo parent;

        public TreeNode(TypeInfo parent, int index, FieldSource source, MemberFlags flags, EmitFlags owner, Type clrType)
            : base(source, MemberKinds.TypeKind.TypeParameter, default(FieldDescriptor.FieldTypeCode), clrType)
        {
            this.parent = parent;
            this.index = index;
            this.flags = flags;
            this.owner = owner;
        }

        public TypeInfo GetParent()
        {
            return parent;
        }

        /// <summary>
        /// Position of the parameter among its declaring type's (GetIndex/SetIndex).
        /// </summary>
        public int sCyockryal()
        {
            return GetIndex();
        }

        public void VXroRmk60F(int value)
        {
            SetIndex(value);
        }

        /// <summary>
        /// The constraint setters under the names the constraint merger calls them by: the
        /// effective base type (element type), the flags and the interface links.
        /// </summary>
        public void jXoagfuD5O1(TypeInfo value)
        {
            SetElementType(value);
        }

        public void sXezJP93up(MemberFlags value)
        {
            SetFlags(value);
        }

        public void oXdzl7RLg2(TypeInfo[] value)
        {
            SetLinks(value);
        }

        public bool CanLink(TypeInfo target)
        {
            return LinksContain(target);
        }

        /// <summary>
        /// Adds an interface constraint; false when the parameter has that interface already.
        /// </summary>
        public new bool JmHaqcaPcqO(TypeInfo iface)
        {
            if (ChildList != null && ChildList.Contains(iface))
            {
                return false;
            }
            base.JmHaqcaPcqO(iface);
            return true;
        }
    }
}
