/*
 * A member of the compiler's model (type, property, field, method...): its kind, name, arity,
 * modifiers, definition, declaring type, element (member) type and resolution state. TypeInfo and
 * the member definitions derive from it; Substitute makes the copy of a member seen through a
 * generic signature.
 */
using System.Collections.Generic;
using MemberKinds;
using TypeDefinitions;

namespace ModelMembers
{
    public abstract class ArrayNode
    {
        /// <summary>
        /// Resolution steps already done on the node.
        /// </summary>
        [System.Flags]
        public enum NodeState
        {
            ChildrenResolved = 1 << 0,
            /// <summary>The member has been referenced.</summary>
            Used = 1 << 1,
        }

        protected FieldSource source;
        protected ModifierFlags.ModifierFlags modifiers;
        private string name;
        private int arity;
        private ModelTypes.TypeInfo declaringType;
        private ModelTypes.TypeInfo elementType;

        public TypeKind Kind;
        public NodeState State;

        public TypeKind EXT02dbFP2
        {
            get { return Kind; }
            set { Kind = value; }
        }

        public ModifierFlags.ModifierFlags GetModifiers()
        {
            return modifiers;
        }

        public FieldSource GetSource()
        {
            return source;
        }

        public void SetName(string value)
        {
            name = value;
        }

        public string NdwaPBBGKFe()
        {
            return name;
        }

        public string GetMemberName()
        {
            return name;
        }

        public virtual string GetName()
        {
            return name;
        }

        /// <summary>
        /// The member's own name, without declaring type or arguments.
        /// </summary>
        public virtual string Suffix()
        {
            return name;
        }

        /// <summary>
        /// Number of generic parameters (or arguments) the member has.
        /// </summary>
        public virtual int Flags()
        {
            return arity;
        }

        public void SetArity(int value)
        {
            arity = value;
        }

        public int GetCount()
        {
            return Flags();
        }

        public bool op70gVYNOR()
        {
            return Flags() > 0;
        }

        public bool HasChildren()
        {
            return Flags() > 0;
        }

        public ModelTypes.TypeInfo GetDeclaringType()
        {
            return declaringType;
        }

        public ModelTypes.TypeInfo tAK0lwYG05()
        {
            return declaringType;
        }

        public void SetDeclaringType(ModelTypes.TypeInfo value)
        {
            declaringType = value;
        }

        public ModelTypes.TypeInfo GetElementType()
        {
            return elementType;
        }

        public void SetElementType(ModelTypes.TypeInfo value)
        {
            elementType = value;
        }

        /// <summary>
        /// True when the member may be used from context (a VisitContext or a type): anything
        /// not private, and private members only from inside their declaring type.
        /// </summary>
        public bool IsUsableFrom(object context)
        {
            if ((modifiers & ModifierFlags.ModifierFlags.PRIVATE) == 0)
            {
                return true;
            }
            ModelTypes.TypeInfo contextType = context is MemberContexts.VisitContext
                ? ((MemberContexts.VisitContext)context).GetDocumentRange()
                : context as ModelTypes.TypeInfo;
            return contextType != null && declaringType != null
                && ReferenceEquals(contextType.GetGenericDefinition(), declaringType.GetGenericDefinition());
        }

        public bool IsStatic()
        {
            return (modifiers & ModifierFlags.ModifierFlags.STATIC) != 0;
        }

        public bool Cwo0KLkCE7()
        {
            return IsStatic();
        }

        public virtual string Describe(bool detailed)
        {
            return GetName();
        }

        public string Describe()
        {
            return Describe(true);
        }

        /// <summary>
        /// The name used in diagnostics: the declaring type, then the member's own name.
        /// </summary>
        public string GetDiagnosticText()
        {
            if (declaringType == null || ReferenceEquals(declaringType, this))
            {
                return Describe(true);
            }
            return declaringType.GetDiagnosticText() + Messages.StringTable.Get(25006) + Describe(true);
        }

        public string DescribeSignature()
        {
            return GetDiagnosticText();
        }

        public string Text()
        {
            return GetDiagnosticText();
        }

        /// <summary>
        /// The copy of this member seen through a generic signature: a shallow copy whose member
        /// type takes the signature's type arguments in place of its type parameters.
        /// </summary>
        public virtual ArrayNode Substitute(Metadata.Signatures.MethodSignature signature)
        {
            ArrayNode copy = (ArrayNode)MemberwiseClone();
            if (elementType != null)
            {
                copy.elementType = signature.ResolveType(elementType);
            }
            return copy;
        }

        public virtual List<Bindings.TypeBinding> GetAttributes(ArrayNode owner)
        {
            return new List<Bindings.TypeBinding>();
        }
    }
}
