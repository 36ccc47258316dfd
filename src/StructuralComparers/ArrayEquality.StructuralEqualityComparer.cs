/*
 * Builds deeper comparisons on DeepEquals, which matches tree nodes, array proxies and generic
 * chains, then extends it to ordered arrays, unordered arrays and modifier lists. MemberComparer
 * checks two types from one AMN4uXapeNY source argument by argument and falls back to
 * ExpressionBuilder.AreEquivalent2 in the direction each node's Owner value picks. ListComparer
 * matches types directly or through a's children, with ArgumentMatches and OccursIn handling
 * ftl4aUBG524 arguments.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ArrayTypeProxies;
using BindingSupport;
using TypeDefinitions;
using ModelTypes;
using VarianceAndAddressFlags;
using ParameterLists;
using TreeModel;
using TypeAnalysis;
using ModelMembers;

namespace StructuralComparers
{
	internal static partial class ArrayEquality
	{
		public static class DeepComparer
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			public static bool DeepEquals(object a, object b)
			{
				if (a == b)
				{
					return true;
				}
				// TreeNodes match when both or neither are roots and sCyockryal agrees; a TreeNode
				// against anything else is unequal.
				TreeNode leftNode = a as TreeNode;
				if (leftNode != null)
				{
					TreeNode rightNode = b as TreeNode;
					if (rightNode == null)
					{
						return false;
					}
					if (leftNode.IsRoot() != rightNode.IsRoot())
					{
						return false;
					}
					return leftNode.sCyockryal() == rightNode.sCyockryal();
				}
				ArrayTypeProxy leftArray = a as ArrayTypeProxy;
				if (leftArray != null)
				{
					ArrayTypeProxy rightArray = b as ArrayTypeProxy;
					if (rightArray == null)
					{
						return false;
					}
					if (leftArray.GetRank() != rightArray.GetRank())
					{
						return false;
					}
					return DeepEquals(leftArray.Inner(), rightArray.Inner());
				}
				// Code 17 on either side settles the pair here: (17, 16) is true, (17, 17) is
				// false.
				FieldDescriptor.FieldTypeCode codeA = ((TypeInfo)a).TypeCode();
				FieldDescriptor.FieldTypeCode codeB = ((TypeInfo)b).TypeCode();
				if (codeA == (FieldDescriptor.FieldTypeCode)17 || codeB == (FieldDescriptor.FieldTypeCode)17)
				{
					return codeB == (FieldDescriptor.FieldTypeCode)16 || codeA == (FieldDescriptor.FieldTypeCode)16;
				}
				if (!ReferenceEquals(((TypeInfo)a).AMN4uXapeNY(), ((TypeInfo)b).AMN4uXapeNY()))
				{
					return false;
				}
				do
				{
					// The loop bounds come from a's argument array alone, and b's is indexed with
					// them.
					for (int i = 0; i < ((TypeInfo)a).NFsaqdRo0Bn().Length; i++)
					{
						if (!DeepEquals(((TypeInfo)a).NFsaqdRo0Bn()[i], ((TypeInfo)b).NFsaqdRo0Bn()[i]))
						{
							return false;
						}
					}
					a = ((ArrayNode)a).tAK0lwYG05();
					b = ((ArrayNode)b).tAK0lwYG05();
				}
				while (a != null);
				return true;
			}

			/// <summary>
			/// Like ArrayEquality.Equals, but each position goes through DeepEquals; order still
			/// matters.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public static bool ArrayEquals(object a, object b)
			{
				if (a == b)
				{
					return true;
				}
				if (((System.Array)a).Length != ((System.Array)b).Length)
				{
					return false;
				}
				for (int i = 0; i < ((System.Array)a).Length; i++)
				{
					if (!DeepEquals(((object[])a)[i], ((object[])b)[i]))
					{
						return false;
					}
				}
				return true;
			}

			/// <summary>
			/// Each element of a must match some element of b, and lengths must be equal; repeats
			/// are not counted, so [X, X] against [X, Y] passes.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public static bool AllElementsFound(object a, object b)
			{
				if (a == b)
				{
					return true;
				}
				if (a == null || b == null)
				{
					return false;
				}
				if (((System.Array)a).Length != ((System.Array)b).Length)
				{
					return false;
				}
				for (int i = 0; i < ((System.Array)a).Length; i++)
				{
					bool found = false;
					for (int j = 0; j < ((System.Array)b).Length; j++)
					{
						if (DeepEquals(((object[])a)[i], ((object[])b)[j]))
						{
							found = true;
							break;
						}
					}
					if (!found)
					{
						return false;
					}
				}
				return true;
			}

			/// <summary>
			/// Counts from iqp494qclif must agree; then at each position the vDN49BcqYP9 entries
			/// must pass DeepEquals and y09agIGNjhf must agree under mask 6, so 2 and 3 match while
			/// 2 and 4 do not.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public static bool ModifiersEqual(object a, object b)
			{
				if (a == b)
				{
					return true;
				}
				ContextHandle left = (ContextHandle)a;
				ContextHandle right = (ContextHandle)b;
				if (left.iqp494qclif() != right.iqp494qclif())
				{
					return false;
				}
				for (int i = 0; i < left.iqp494qclif(); i++)
				{
					if (!DeepEquals(left.vDN49BcqYP9()[i], right.vDN49BcqYP9()[i]))
					{
						return false;
					}
					if (((byte)left.nC649l0R7qc()[i].y09agIGNjhf() & 6) != ((byte)right.nC649l0R7qc()[i].y09agIGNjhf() & 6))
					{
						return false;
					}
				}
				return true;
			}
		}

		public static class MemberComparer
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			public static bool MembersEqual(object a, object b)
			{
				if (!((ArrayNode)a).op70gVYNOR() || !((ArrayNode)b).op70gVYNOR())
				{
					return false;
				}
				FieldSource source = ((TypeInfo)b).AMN4uXapeNY();
				if (!ReferenceEquals(((TypeInfo)a).AMN4uXapeNY(), source))
				{
					return false;
				}
				TypeInfo[] left = ((TypeInfo)a).NFsaqdRo0Bn();
				TypeInfo[] right = ((TypeInfo)b).NFsaqdRo0Bn();
				TreeNode[] nodes = source.GetDeclaredTypeParameters();
				if (!((TypeInfo)a).PsY4ast5FQX() && !((TypeInfo)a).WTF4a0F8WJY())
				{
					return false;
				}
				// Both argument arrays are indexed by the source's node count. TypesEqual accepts
				// a pair; failing that, Owner 0 rejects it, 1 requires AreEquivalent2(left,
				// right), and any other value requires it reversed.
				for (int i = 0; i < nodes.Length; i++)
				{
					if (ArrayEquality.TypesEqual(left[i], right[i]))
					{
						continue;
					}
					EmitFlags flags = nodes[i].Owner();
					if ((int)flags == 0)
					{
						return false;
					}
					if (flags == (EmitFlags)1)
					{
						if (!ExpressionBuilder.AreEquivalent2(left[i], right[i]))
						{
							return false;
						}
					}
					else if (!ExpressionBuilder.AreEquivalent2(right[i], left[i]))
					{
						return false;
					}
				}
				return true;
			}
		}

		public static class ListComparer
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			public static bool CollectionsEqual(object a, object b)
			{
				if (ReferenceEquals(((TypeInfo)a).AMN4uXapeNY(), ((TypeInfo)b).AMN4uXapeNY()))
				{
					TypeInfo[] left = ((TypeInfo)a).NFsaqdRo0Bn();
					TypeInfo[] right = ((TypeInfo)b).NFsaqdRo0Bn();
					for (int i = 0; i < left.Length; i++)
					{
						if (!ArgumentMatches(left[i], right[i]))
						{
							return false;
						}
					}
					// Matching continues along tAK0lwYG05 only while IsNestedType holds on both
					// sides.
					if (!((TypeInfo)a).IsNestedType() || !((TypeInfo)b).IsNestedType())
					{
						return true;
					}
					return CollectionsEqual(((ArrayNode)a).tAK0lwYG05(), ((ArrayNode)b).tAK0lwYG05());
				}
				// With different sources, a matches if any child with positive Flags matches b; a
				// null or empty child list gives false.
				IList<TypeInfo> children = ((TypeInfo)a).GetChildren();
				if (children == null)
				{
					return false;
				}
				foreach (TypeInfo child in children)
				{
					if (child.Flags() > 0 && CollectionsEqual(child, b))
					{
						return true;
					}
				}
				return false;
			}

			/// <summary>
			/// Searches b's arguments depth-first for the object a itself, so it finds a inside an
			/// argument of an argument.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			private static bool OccursIn(object a, object b)
			{
				TypeInfo[] arguments = ((TypeInfo)b).NFsaqdRo0Bn();
				for (int i = 0; i < arguments.Length; i++)
				{
					if (a == arguments[i])
					{
						return true;
					}
					if (OccursIn(a, arguments[i]))
					{
						return true;
					}
				}
				return false;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			private static bool ArgumentMatches(object a, object b)
			{
				if (((TypeInfo)a).ftl4aUBG524())
				{
					if (((TypeInfo)b).oMe4aucIlEI())
					{
						return false;
					}
					if (!((TypeInfo)b).ftl4aUBG524())
					{
						// Here b is not ftl4aUBG524, and it matches only if a does not occur
						// anywhere inside it.
						return !OccursIn(a, b);
					}
					if (a == b)
					{
						return false;
					}
					return ReferenceEquals(((ArrayNode)a).tAK0lwYG05(), ((ArrayNode)b).tAK0lwYG05());
				}
				if (((TypeInfo)b).ftl4aUBG524())
				{
					// Swapping the arguments lets the branch above handle the case where only b is
					// ftl4aUBG524.
					return ArgumentMatches(b, a);
				}
				// An IsGenericKind side defers to CollectionsEqual; otherwise both sides must be
				// ArrayTypeProxy instances of equal rank.
				if (TypeHelpers.IsGenericKind(a) || TypeHelpers.IsGenericKind(b))
				{
					return CollectionsEqual(a, b);
				}
				ArrayTypeProxy left = a as ArrayTypeProxy;
				if (left == null)
				{
					return false;
				}
				ArrayTypeProxy right = b as ArrayTypeProxy;
				if (right == null)
				{
					return false;
				}
				if (left.GetRank() != right.GetRank())
				{
					return false;
				}
				return ArgumentMatches(left.Inner(), right.Inner());
			}
		}
	}
}
