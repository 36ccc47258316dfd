/*
 * Compares type descriptions structurally. Equals walks two arrays of type arguments position by
 * position and hands each pair to TypesEqual. TypesEqual recurses into array element types and
 * along the tAK0lwYG05 chain, calling Equals again on each level's NFsaqdRo0Bn arguments. Instance
 * shares one SequenceComparer for keying on type-argument arrays.
 */
using System;
using System.Runtime.CompilerServices;
using ArrayTypeProxies;
using ModelTypes;
using ModelMembers;

namespace StructuralComparers
{
	internal static partial class ArrayEquality
	{
		/// <summary>
		/// SequenceComparer has no fields, so this single shared instance can serve every caller.
		/// </summary>
		public static readonly ArrayEquality.SequenceComparer Instance = new ArrayEquality.SequenceComparer();

		/// <summary>
		/// The same reference, including two nulls, is equal before any cast; otherwise both must
		/// be object arrays of equal length whose elements pass TypesEqual at each position, so [A,
		/// B] against [B, A] is false.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool Equals(object x, object y)
		{
			if (x == y)
			{
				return true;
			}
			if (((Array)x).Length != ((Array)y).Length)
			{
				return false;
			}
			for (int i = 0; i < ((Array)x).Length; i++)
			{
				if (!TypesEqual(((object[])x)[i], ((object[])y)[i]))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Identity counts as equal only when EXT02dbFP2 is not TypeKind.InternalCompilerType; for
		/// that kind even the same object is equal only if its type code is 17.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool TypesEqual(object a, object b)
		{
			if (a == b)
			{
				if (((ArrayNode)a).EXT02dbFP2 != MemberKinds.TypeKind.InternalCompilerType)
				{
					return true;
				}
				return ((TypeInfo)a).TypeCode() == (FieldDescriptor.FieldTypeCode)17;
			}
			if (a == null || b == null)
			{
				return false;
			}
			// When oMe4aucIlEI holds for a, b must also be an ArrayTypeProxy of the same rank, and
			// the Inner element types are compared recursively.
			if (((TypeInfo)a).oMe4aucIlEI())
			{
				ArrayTypeProxy left = (ArrayTypeProxy)a;
				ArrayTypeProxy right = b as ArrayTypeProxy;
				if (right == null)
				{
					return false;
				}
				if (left.GetRank() != right.GetRank())
				{
					return false;
				}
				return TypesEqual(left.Inner(), right.Inner());
			}
			// Both AMN4uXapeNY results must be the same object; then each level's argument arrays
			// go through Equals while both tAK0lwYG05 chains advance in step until a's ends.
			if (((ArrayNode)a).op70gVYNOR() && ((ArrayNode)b).op70gVYNOR())
			{
				if (!ReferenceEquals(((TypeInfo)a).AMN4uXapeNY(), ((TypeInfo)b).AMN4uXapeNY()))
				{
					return false;
				}
				do
				{
					if (!Equals(((TypeInfo)a).NFsaqdRo0Bn(), ((TypeInfo)b).NFsaqdRo0Bn()))
					{
						return false;
					}
					a = ((ArrayNode)a).tAK0lwYG05();
					b = ((ArrayNode)b).tAK0lwYG05();
				}
				while (a != null);
				return true;
			}
			// Codes decide the rest: neither being 17 fails, otherwise one must be 16, so (17, 16)
			// is true and (17, 3) is false.
			FieldDescriptor.FieldTypeCode codeA = ((TypeInfo)a).TypeCode();
			FieldDescriptor.FieldTypeCode codeB = ((TypeInfo)b).TypeCode();
			if (codeA != (FieldDescriptor.FieldTypeCode)17 && codeB != (FieldDescriptor.FieldTypeCode)17)
			{
				return false;
			}
			return codeB == (FieldDescriptor.FieldTypeCode)16 || codeA == (FieldDescriptor.FieldTypeCode)16;
		}
	}
}
