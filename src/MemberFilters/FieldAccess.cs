/*
 * What a member lookup asks for: a name (Nui4lWqrBrP), an arity (bsy4l67jcbJ), the kinds of
 * member that qualify (Atr4lFXmici), the signature the caller has at hand (dLI4lCdp2hS) and the
 * member's type (mGp4lNDFCPg: a field's type, a method's return type). A null name or
 * signature, a negative arity or kind 0 accepts any. mLQ4leCUtB8 asks for a constructor,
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
        public readonly string Nui4lWqrBrP;
        public readonly int bsy4l67jcbJ;
        public readonly TypeKind Atr4lFXmici;
        public readonly TypeInfo mGp4lNDFCPg;
        /// <summary>
        /// The signature the caller has at hand, or null.
        /// </summary>
        public readonly ParameterLists.ContextHandle dLI4lCdp2hS;

        /// <summary>
        /// Set for constructor lookups, which match by being constructors rather than by name.
        /// </summary>
        private readonly bool forConstructor;

        public FieldAccess(string name, int arity, TypeKind kinds, object signature, TypeInfo type)
        {
            Nui4lWqrBrP = name;
            bsy4l67jcbJ = arity;
            Atr4lFXmici = kinds;
            dLI4lCdp2hS = signature as ParameterLists.ContextHandle;
            mGp4lNDFCPg = type;
        }

        private FieldAccess(object signature) : this(null, 0, TypeKind.Method, signature, null)
        {
            forConstructor = true;
        }

        public static FieldAccess mLQ4leCUtB8(object signature)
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
            if (dLI4lCdp2hS != null && !HasSignature(member))
                return false;
            if (forConstructor)
            {
                ModelMethods.AttributeBuilderSource method = member as ModelMethods.AttributeBuilderSource;
                return method != null && method.GetMetaInfo() is System.Reflection.ConstructorInfo;
            }
            if (Nui4lWqrBrP != null && member.GetName() != Nui4lWqrBrP)
                return false;
            if (bsy4l67jcbJ >= 0 && member.Flags() != bsy4l67jcbJ)
                return false;
            return Atr4lFXmici == 0 || (member.Kind & Atr4lFXmici) != 0;
        }

        /// <summary>
        /// Whether the member has as many parameters as dLI4lCdp2hS and, where both types are
        /// known, the same type at each position.
        /// </summary>
        private bool HasSignature(ArrayNode member)
        {
            IAttributeSource source = member as IAttributeSource;
            ParameterLists.ContextHandle parameters = source == null ? null : source.GetContext();
            if (parameters == null || parameters.GetCount() != dLI4lCdp2hS.GetCount())
                return false;
            TypeInfo[] wanted = dLI4lCdp2hS.GetTypes();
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

        public static FieldAccess ForParameters(object signature) => mLQ4leCUtB8(signature);
    }
}
