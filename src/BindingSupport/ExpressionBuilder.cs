/*
 * Decides whether an expression's type fits a wanted type, and what kind of match to return.
 * MatchType is the entry point: type-parameter expressions go to ResolveMatch, diagnostic writers
 * bind directly, and everything else must pass AreEquivalent2, which calls CompareTypes with its
 * flag set. ResolveMatch handles open types, object-coded types and all other types separately. It
 * returns null for no fit, the Terminal marker when no expression was given, or an exact or
 * inexact match. The private helpers apply the same pattern to one-dimensional array element
 * types, parameter types and member types.
 */
using System.Runtime.CompilerServices;
using ArrayTypeProxies;
using Bindings;
using Constants;
using Diagnostics;
using ExactMatching;
using Forwarding;
using InexactMatching;
using StructuralComparers;
using TreeModel;
using MemberKinds;
using TypeInfo = ModelTypes.TypeInfo;
using Expression2 = ExpressionModel.Expression2;

namespace BindingSupport
{
    internal static partial class ExpressionBuilder
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool MatchElementType(object a, object b, bool c)
        {
            // Only rank-1 arrays are compared, and the wanted type must expose element types, of
            // which only the first is used.
            if (((ArrayTypeProxy)a).GetRank() != 1) return false;
            if (!((TypeInfo)b).HasElementTypes()) return false;

            TypeInfo element = ((TypeInfo)b).GetElementTypes()[0];
            object inner = ((ForwardingDescriptor)a).Inner();

            // Reference identity short-circuits the costlier comparisons, so an open element type
            // matches only when it is that same object.
            if (inner == (object)element) return true;
            if (element.IsOpenType()) return false;

            // c chooses AreEquivalent when true and the flagged AreEquivalent2 otherwise.
            if (c) return AreEquivalent(inner, element);
            return AreEquivalent2(inner, element);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool MatchTypes(object a, object b)
        {
            // This mirrors MatchElementType with the roles swapped, b being the array and a the
            // wanted type, and it tries both equivalence checks, AreEquivalent2 first.
            if (((ArrayTypeProxy)b).GetRank() != 1) return false;
            if (!((TypeInfo)a).HasElementTypes()) return false;

            TypeInfo element = ((TypeInfo)a).GetElementTypes()[0];
            object inner = ((ForwardingDescriptor)b).Inner();

            if (inner == (object)element) return true;
            if (AreEquivalent2(inner, element)) return true;
            return AreEquivalent(inner, element);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Expression2 ResolveMatch(object a, object b, object c)
        {
            var node = (TreeNode)b;
            var type = (TypeInfo)c;

            // An open type fits only if the node has links and can link to it; the match is exact
            // when the node has no matching node, or when c as a tree node does.
            if (type.IsOpenType())
            {
                if (node.Links() == null) return null;
                if (!node.CanLink(type)) return null;
                if (a == null) return OperandBase.Terminal;
                if (!node.HasMatchingNode()) return new ExactMatch((Expression2)a, type);
                if (((TreeNode)c).HasMatchingNode()) return new ExactMatch((Expression2)a, type);
                return new InexactMatch((Expression2)a, type);
            }

            // Object-coded types accept any expression, and exactness depends only on whether the
            // node has a matching node.
            if (type.TypeCode() == FieldDescriptor.FieldTypeCode.Object)
            {
                if (a == null) return OperandBase.Terminal;
                if (node.HasMatchingNode()) return new ExactMatch((Expression2)a, type);
                return new InexactMatch((Expression2)a, type);
            }

            // The cloned tree fits by identity, compatibility or assignability from type; failing
            // all three, an interface type still fits if the node contains it.
            TypeInfo clone = node.CloneTree();
            bool matches = (object)clone == c
                || TypeInfo.AreCompatible(clone, c, false)
                || clone.IsAssignableFrom(type, true);

            if (!matches)
            {
                if (!type.IsInterface()) return null;
                if (!node.ContainsNode(type)) return null;
            }

            // A null expression yields the Terminal marker rather than a match object.
            if (a == null) return OperandBase.Terminal;
            if (node.HasMatchingNode()) return new ExactMatch((Expression2)a, type);
            return new InexactMatch((Expression2)a, type);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Expression2 MatchParameterType(object a, object b, object c)
        {
            var node = c as TreeNode;

            // A linkable tree node gives an exact match before the interface check is reached.
            if (node != null && node.Links() != null && node.CanLink((TypeInfo)b))
            {
                if (a == null) return OperandBase.Terminal;
                return new ExactMatch((Expression2)a, (TypeInfo)c);
            }

            if (!((TypeInfo)c).IsInterface()) return null;
            if (a == null) return OperandBase.Terminal;
            // Interface matches pass the extra true flag to ExactMatch.
            return new ExactMatch((Expression2)a, (TypeInfo)c, true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Expression2 MatchMemberType(object a, object b, object c)
        {
            TypeInfo clone = ((TreeNode)c).CloneTree();

            // Either array equality or compatibility between the cloned tree and b is enough.
            if (!ArrayEquality.TypesEqual(clone, b) && !TypeInfo.AreCompatible(clone, b, false)) return null;

            if (a == null) return OperandBase.Terminal;
            return new ExactMatch((Expression2)a, (TypeInfo)c);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Expression2 MatchType(object a, object b, bool c)
        {
            TypeInfo type = ((Expression2)a).Type;

            // For type parameters the expression's type is passed as the node and b as the wanted
            // type.
            if (type.Kind == TypeKind.TypeParameter) return ResolveMatch(a, type, b);

            var writer = a as DiagnosticWriter;
            if (writer != null) return writer.FindConversion((TypeInfo)b);

            if (!AreEquivalent2(type, b)) return null;
            // When c is true, a binding is built through BindingFactory; otherwise the expression
            // itself is returned.
            if (!c) return (Expression2)a;
            return BindingFactory.Create(a, b);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool AreEquivalent2(object a, object b)
        {
            return CompareTypes(a, b, true);
        }
    }
}
