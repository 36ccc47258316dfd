/*
 * What a member lookup asks for: a name (Name), an arity (Arity), the kinds of
 * member that qualify (Kinds), the signature the caller has at hand (Signature) and the
 * member's type (MemberType: a field's type, a method's return type). A null name or
 * signature, a negative arity or kind 0 accepts any. Constructor asks for a constructor,
 * iFc4lgsVNYH and Method for a method by name, Property and Field for a property or field by
 * name.
 */
using MemberKinds;
using ModelTypes;
using ModelMembers;

namespace MemberFilters
{
    public class FieldAccess
    {
        public readonly string Name;
        public readonly int Arity;
        public readonly TypeKind Kinds;
        public readonly TypeInfo MemberType;
        /// <summary>
        /// The signature the caller has at hand, or null.
        /// </summary>
        public readonly ParameterLists.ContextHandle Signature;

        /// <summary>
        /// Set for constructor lookups, which match by being constructors rather than by name.
        /// </summary>
        private readonly bool forConstructor;

        public FieldAccess(string name, int arity, TypeKind kinds, object signature, TypeInfo type)
        {
            Name = name;
            Arity = arity;
            Kinds = kinds;
            Signature = signature as ParameterLists.ContextHandle;
            MemberType = type;
        }

        private FieldAccess(object signature) : this(null, 0, TypeKind.Method, signature, null)
        {
            forConstructor = true;
        }

        public static FieldAccess Constructor(object signature)
        {
            return new FieldAccess(signature);
        }

        public static FieldAccess iFc4lgsVNYH(string name, int arity, object signature, TypeInfo returnType)
        {
            return new FieldAccess(name, arity, TypeKind.Method, signature, returnType);
        }

        public static FieldAccess Method(string name, int arity, object signature, TypeInfo returnType)
        {
            return new FieldAccess(name, arity, TypeKind.Method, signature, returnType);
        }

        public static FieldAccess Property(string name, object type)
        {
            return new FieldAccess(name, 0, TypeKind.Property, null, type as TypeInfo);
        }

        public static FieldAccess Field(string name, TypeInfo type)
        {
            return new FieldAccess(name, 0, TypeKind.Field, null, type);
        }

        /// <summary>
        /// Whether a member answers this lookup by name, arity, kind and, when the lookup has a
        /// signature, parameter types. Constructor lookups take the members whose runtime method
        /// is a constructor.
        /// </summary>
        public bool Matches(ArrayNode member)
        {
            if (member == null)
                return false;
            if (Signature != null && !HasSignature(member))
                return false;
            if (forConstructor)
            {
                ModelMethods.AttributeBuilderSource method = member as ModelMethods.AttributeBuilderSource;
                return method != null && method.GetMetaInfo() is System.Reflection.ConstructorInfo;
            }
            if (Name != null && member.GetName() != Name)
                return false;
            if (Arity >= 0 && member.Flags() != Arity)
                return false;
            return Kinds == 0 || (member.Kind & Kinds) != 0;
        }

        /// <summary>
        /// Whether the member has as many parameters as Signature and, where both types are
        /// known, the same type at each position.
        /// </summary>
        private bool HasSignature(ArrayNode member)
        {
            IAttributeSource source = member as IAttributeSource;
            ParameterLists.ContextHandle parameters = source == null ? null : source.GetContext();
            if (parameters == null || parameters.GetCount() != Signature.GetCount())
                return false;
            TypeInfo[] wanted = Signature.GetTypes();
            TypeInfo[] actual = parameters.GetTypes();
            if (wanted == null || actual == null)
                return true;
            for (int i = 0; i < wanted.Length && i < actual.Length; i++)
            {
                if (wanted[i] == actual[i])
                    continue;
                if (wanted[i] == null || actual[i] == null || !StructuralComparers.ArrayEquality.DeepComparer.DeepEquals(wanted[i], actual[i]))
                    return false;
            }
            return true;
        }

        public static FieldAccess ForParameters(object signature) => Constructor(signature);
    }
}
