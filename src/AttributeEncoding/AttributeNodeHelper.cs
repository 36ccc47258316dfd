/*
 * Helpers over pipeline stages and option sets. They list a stage's six child type nodes,
 * reconcile the types of two value nodes by converting one or both of them, and report a
 * diagnostic at a source location.
 */
using System.Runtime.CompilerServices;
using Context;
using Data.Options;
using Descriptors;
using ModelTypes;
using Dynamic.Conversion;
using Messages;
using Pipeline.Stages;

namespace AttributeEncoding
{
	internal static class AttributeNodeHelper
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static TypeInfo[] GetNodeChildren(object stage)
		{
			PipelineStage pipelineStage = (PipelineStage)stage;
			return new TypeInfo[6]
			{
				pipelineStage.StageNodeL,
				pipelineStage.StageNodeI,
				pipelineStage.StageNodeH,
				pipelineStage.StageNodeG,
				pipelineStage.StageNodeF,
				pipelineStage.StageNodeE
			};
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static bool TryConvertPair(OptionSet options, ref ValueNode left, ref ValueNode right)
		{
			TypeInfo leftType = left.Type;
			TypeInfo rightType = right.Type;
			// The first candidate, in selection order, that is the very same object as either
			// side's type picks the target, because the comparison is by reference and not by type
			// equality.
			TypeInfo[] candidates = options.GetSelection().AllStageNodes;
			for (int index = 0; index < candidates.Length; index++)
			{
				TypeInfo candidate = candidates[index];
				if (ReferenceEquals(candidate, leftType))
				{
					if (ReferenceEquals(candidate, rightType))
					{
						return true;
					}
					// The arguments are swapped so that ConvertThrough always converts the side
					// that does not already match the candidate.
					return ConvertThrough(options, ref right, ref left, candidate);
				}
				if (ReferenceEquals(candidate, rightType))
				{
					return ConvertThrough(options, ref left, ref right, candidate);
				}
			}
			// When no candidate matches, both sides are converted to StageNodeD, and the pair
			// succeeds only if both conversions exist. Left is overwritten even when its
			// conversion comes back null.
			left = left.FindConversion(options.GetSelection().StageNodeD);
			right = right.FindConversion(options.GetSelection().StageNodeD);
			if (left == null)
			{
				return false;
			}
			return right != null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static bool ConvertThrough(OptionSet options, ref ValueNode left, ref ValueNode right, TypeInfo target)
		{
			ValueNode converted = left.FindConversion(target);
			if (converted != null)
			{
				left = converted;
				return true;
			}
			// The fallback of converting both sides to StageNodeF is allowed only when the target
			// is Object-coded.
			if (target.TypeCode() != FieldDescriptor.FieldTypeCode.Object)
			{
				return false;
			}
			TypeInfo fallback = options.GetSelection().StageNodeF;
			left = left.FindConversion(fallback);
			right = right.FindConversion(fallback);
			if (left == null)
			{
				return false;
			}
			return right != null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void WriteCustomAttribute(object options, SourceLocation location)
		{
			((OptionSet)options).GetSiblingCursor().Report(220, location, StringTable.Get(23596));
		}
	}
}
