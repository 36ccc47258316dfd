/*
 * A numeric conversion that no single opcode does, such as one to or from decimal or through a
 * native integer: it is carried out by a call to the conversion operator of the types involved,
 * optionally going through an intermediate type first.
 */
using Descriptors2;
using Trees2;

namespace BindingSupport
{
    public class ConvertNode : Expression2
    {
        private readonly Expression2 child;
        private readonly TypeInfo sourceType;
        private readonly bool isExplicit;

        public ConvertNode(Expression2 child, TypeInfo type) : this(child, child.Type, type, false)
        {
        }

        public ConvertNode(Expression2 child, TypeInfo type, bool isExplicit) : this(child, child.Type, type, isExplicit)
        {
        }

        public ConvertNode(Expression2 child, TypeInfo sourceType, TypeInfo type, bool isExplicit)
        {
            this.child = child;
            this.sourceType = sourceType;
            this.isExplicit = isExplicit;
            Type = type;
            location = child.GetLocation();
        }
    }
}
