/*
 * Static helpers that cast untyped arguments to TypeInfo, ArrayNode, ForwardingDescriptor or
 * CacheBackend and answer questions about type nodes. Text comes from each node's GetDiagnosticText.
 * AreTypesEquivalent and IsNestedWithin walk link chains, comparing AMN4uXapeNY results.
 * ReportMismatch unwraps forwarding chains before reporting to the backend. Arguments are cast
 * directly, so one of the wrong type throws InvalidCastException.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using MemberKinds;
using ModelTypes;
using Context;
using ModelMembers;
using MemberModel;
using Messages;
using Forwarding;

namespace TypeAnalysis
{
    internal class TypeHelpers
    {
		[MethodImpl(MethodImplOptions.NoInlining)]
        public static string JoinDescriptions(IList<TypeInfo> types)
        {
            // An empty list returns at once, without allocating a builder.
            if (types.Count == 0)
			{
				return string.Empty;
			}
			StringBuilder stringBuilder = new StringBuilder();
			int i = 0;
			while (i < types.Count)
			{
				// The separator goes only between items, so three types give two separators.
				if (i > 0)
				{
					stringBuilder.Append(StringTable.XXj41KveaYT(40330));
				}
				stringBuilder.Append(types[i].GetDiagnosticText());
				i++;
			}
			return stringBuilder.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
        public static string FormatReference(object node)
        {
            return ((ArrayNode)node).GetDiagnosticText();
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
        public static string FormatBoxedReference(object node)
        {
            return ((ArrayNode)node).GetDiagnosticText();
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
        public static bool AreTypesEquivalent(object first, object second)
        {
			// Two type parameters match only if they are the same reference; different ones throw
			// rather than return false.
			if (((ArrayNode)first).EXT02dbFP2 == TypeKind.TypeParameter
				&& ((ArrayNode)second).EXT02dbFP2 == TypeKind.TypeParameter)
			{
				if (first != second)
				{
					throw new NotImplementedException(StringTable.XXj41KveaYT(200792));
				}
				return true;
			}
			// Only the first argument advances along eIwaqfFtswQ while the second stays fixed;
			// reaching null means no match.
			while (!HaveSameRoot(first, second))
			{
				first = ((TypeInfo)first).eIwaqfFtswQ();
				if (first == null)
				{
					return false;
				}
			}
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsNestedWithin(object type, object container)
        {
			if (type == null)
			{
				return false;
			}
			// A type whose own AMN4uXapeNY is the container returns false, so only nodes reached
			// through tAK0lwYG05 count.
			if ((object)((TypeInfo)type).AMN4uXapeNY() == container)
			{
				return false;
			}
			type = ((ArrayNode)type).tAK0lwYG05();
			while (type != null)
			{
				if ((object)((TypeInfo)type).AMN4uXapeNY() == container)
				{
					return true;
				}
				type = ((ArrayNode)type).tAK0lwYG05();
			}
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
        public static TypeInfo ResolveTarget(object descriptor)
        {
            return ((ForwardingDescriptor)descriptor).Inner();
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsResolvableType(object descriptor)
        {
            return descriptor is ForwardingDescriptor;
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ReportMismatch(object backend, object type, SourceLocation location)
        {
			// When ulu4uVvAhAN is true, nothing is reported and the check passes.
			if (((TypeInfo)type).ulu4uVvAhAN())
			{
				return true;
			}
			// This unwraps while phl4aLGA6Do holds; the cast requires such nodes to be
			// ForwardingDescriptor.
			while (((TypeInfo)type).phl4aLGA6Do())
			{
				type = ((ForwardingDescriptor)type).Inner();
			}
			((CacheBackend)backend).FindModule().O2unWMou62().BbP4BXOnDa0((ArrayNode)type);
			((CacheBackend)backend).FindModule().O2unWMou62().QtI4BKvky1N(208, location, StringTable.XXj41KveaYT(200802), ((ArrayNode)type).GetDiagnosticText());
			// False is returned after reporting code 208 for the unwrapped node.
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsFinalized(object type)
        {
            return ((TypeInfo)type).ftl4aUBG524();
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsGenericKind(object node)
        {
            return ((ArrayNode)node).op70gVYNOR();
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
        public static TypeInfo[] GetChildren(object type)
        {
            return ((TypeInfo)type).NFsaqdRo0Bn();
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
        public static bool HaveSameRoot(object first, object second)
        {
            // A match is either the same reference or an identical AMN4uXapeNY result.
            return first == second || (object)((TypeInfo)first).AMN4uXapeNY() == (object)((TypeInfo)second).AMN4uXapeNY();
        }
    }
}
