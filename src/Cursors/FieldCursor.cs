/*
 * Type inference: one slot per type parameter being inferred (or a single slot when the element
 * type of an array initializer is wanted). Argument types are matched against parameter types to
 * collect bounds for the slots, through array element types and type arguments; fixing picks
 * for each slot the bound every other bound converts to. A generic method's inference
 * (FieldLayouts.ObjectLayout) runs in phases: the scores add bounds from each argument, TryMatch
 * fixes the slots that depend on no lambda result, TryComplete the rest, and IsValid tells
 * whether a slot is still unfixed. Mapping replaces inferred type parameters in a type by their
 * fixed types.
 */
using System.Collections.Generic;
using ModelTypes;
namespace Cursors
{
	public class FieldCursor
	{
		private readonly TypeInfo[] parameters;

		private readonly List<TypeInfo>[] bounds;

		private readonly TypeInfo[] fixedTypes;

		public FieldCursor() : this(new TypeInfo[1])
		{
		}

		public FieldCursor(TypeInfo[] typeParameters)
		{
			parameters = typeParameters;
			bounds = new List<TypeInfo>[typeParameters.Length];
			fixedTypes = new TypeInfo[typeParameters.Length];
			for (int i = 0; i < bounds.Length; i++)
			{
				bounds[i] = new List<TypeInfo>();
			}
		}

		// The slots already fixed to the given types (a substitution of type arguments for type
		// parameters, through MapType).
		public FieldCursor(TypeInfo[] typeParameters, TypeInfo[] fixedTypes) : this(typeParameters)
		{
			System.Array.Copy(fixedTypes, this.fixedTypes, System.Math.Min(fixedTypes.Length, this.fixedTypes.Length));
		}

		// Adds a candidate for the single slot (one element of an array initializer); an element
		// without a type of its own (null, a method group) adds none.
		public void Add(TypeInfo type)
		{
			if (type != null && !Descriptors.TypeDescriptor.IsKnown(type) && !bounds[0].Contains(type))
			{
				bounds[0].Add(type);
			}
		}

		// Collects bounds from an argument expression passed for a parameter of the given type.
		public void AddArgumentBounds(object options, ExpressionModel.Expression2 argument, TypeInfo parameterType)
		{
			AddBounds(argument.Type, parameterType);
		}

		// Adds the bounds that source gives for the slots in target; the number added.
		private int AddBounds(TypeInfo source, TypeInfo target)
		{
			if (source == null || target == null)
			{
				return 0;
			}
			int slot = System.Array.IndexOf(parameters, target);
			if (slot >= 0)
			{
				if (fixedTypes[slot] != null || bounds[slot].Contains(source))
				{
					return 0;
				}
				bounds[slot].Add(source);
				return 1;
			}
			if (target.IsArray())
			{
				return source.IsArray() ? AddBounds(source.GetElementType(), target.GetElementType()) : 0;
			}
			if (!target.IsGenericType() || !source.IsGenericType() || (object)source.GetGenericDefinition() != (object)target.GetGenericDefinition())
			{
				return 0;
			}
			TypeInfo[] sourceArguments = source.GetTypeArguments();
			TypeInfo[] targetArguments = target.GetTypeArguments();
			int added = 0;
			for (int i = 0; i < sourceArguments.Length && i < targetArguments.Length; i++)
			{
				added += AddBounds(sourceArguments[i], targetArguments[i]);
			}
			return added;
		}

		// ---- the phases of a generic method's type inference (FieldLayouts.ObjectLayout): bounds
		// from each argument, then fixing the slots; each score is the number of bounds added

		// An exact inference, from a ref or out argument's type.
		public int ScoreWidening(TypeInfo argumentType, TypeInfo parameterType)
		{
			return AddBounds(argumentType, parameterType);
		}

		// A lower-bound inference from the argument's type.
		public int ScoreAssignment(TypeInfo argumentType, TypeInfo parameterType)
		{
			return AddBounds(argumentType, parameterType);
		}

		// An output type inference from the argument expression: a lower-bound inference from
		// its type when it has one.
		public int ScoreConversion(object options, ExpressionModel.Expression2 argument, TypeInfo parameterType)
		{
			return argument.Type == null ? 0 : AddBounds(argument.Type, parameterType);
		}

		// Fixes the slots that have bounds, but those that are the return type of a delegate
		// parameter (a lambda's result waits for its inputs); fixedAny tells whether any were
		// fixed. False when a slot has no bound that the others convert to.
		public bool TryMatch(object options, TypeInfo[] parameterTypes, ref bool fixedAny)
		{
			bool[] dependent = new bool[parameters.Length];
			foreach (TypeInfo parameterType in parameterTypes)
			{
				if (parameterType == null || !parameterType.IsDelegate())
				{
					continue;
				}
				MarkDependentReturn(parameterType, dependent);
			}
			int count = 0;
			for (int i = 0; i < parameters.Length; i++)
			{
				if (fixedTypes[i] != null || dependent[i] || bounds[i].Count == 0)
				{
					continue;
				}
				if (!FixSlot(i))
				{
					return false;
				}
				count++;
			}
			fixedAny = count > 0;
			return true;
		}

		// Marks the slot that a delegate type's invoke method returns (through array element types).
		private void MarkDependentReturn(TypeInfo delegateType, bool[] dependent)
		{
			ModelMethods.AttributeBuilderSource invoke = Generated.Proxies.SecuredProxyType.InvokeNamedMember(delegateType);
			TypeInfo returnType = invoke == null ? null : invoke.GetReturnType();
			while (returnType != null && returnType.IsArray())
			{
				returnType = returnType.GetElementType();
			}
			int slot = System.Array.IndexOf(parameters, returnType);
			if (slot >= 0)
			{
				dependent[slot] = true;
			}
		}

		// Fixes every slot that has bounds; completed tells whether any was fixed.
		public bool TryComplete(object options, ref bool completed)
		{
			for (int i = 0; i < parameters.Length; i++)
			{
				if (fixedTypes[i] != null || bounds[i].Count == 0)
				{
					continue;
				}
				if (!FixSlot(i))
				{
					return false;
				}
				completed = true;
			}
			return true;
		}

		// Whether the return type of a delegate's invoke method can be inferred now: its
		// parameters' types are all fixed and the return type is not (then an output inference
		// from a lambda argument can add bounds for it).
		public bool TryBind(ModelMethods.AttributeBuilderSource invoke, TypeInfo returnType)
		{
			TypeInfo[] inputs = invoke.GetParameters().GetTypes();
			if (inputs.Length == 0)
			{
				return true;
			}
			while (returnType != null && returnType.IsArray())
			{
				returnType = returnType.GetElementType();
			}
			int slot = System.Array.IndexOf(parameters, returnType);
			if (slot >= 0 && fixedTypes[slot] != null)
			{
				return false;
			}
			foreach (TypeInfo input in inputs)
			{
				int inputSlot = System.Array.IndexOf(parameters, input);
				if (inputSlot >= 0 && fixedTypes[inputSlot] == null)
				{
					return false;
				}
			}
			return true;
		}

		private bool FixSlot(int slot)
		{
			fixedTypes[slot] = FindCommonType(bounds[slot]);
			return fixedTypes[slot] != null;
		}

		// Fixes every slot; false when a slot has no bound or no bound that all others convert to.
		public bool MDV4YUNO9RH(object options)
		{
			bool ok = true;
			for (int i = 0; i < bounds.Length; i++)
			{
				if (fixedTypes[i] == null)
				{
					fixedTypes[i] = FindCommonType(bounds[i]);
				}
				ok &= fixedTypes[i] != null;
			}
			return ok;
		}

		public bool Bind(object options)
		{
			return MDV4YUNO9RH(options);
		}

		public TypeInfo[] GetParameterTypes()
		{
			return fixedTypes;
		}

		public bool Process(object options)
		{
			return MDV4YUNO9RH(options);
		}

		private static TypeInfo FindCommonType(List<TypeInfo> candidates)
		{
			foreach (TypeInfo candidate in candidates)
			{
				bool all = true;
				foreach (TypeInfo other in candidates)
				{
					if ((object)other != (object)candidate && !BindingSupport.ExpressionBuilder.IsImplicitlyConvertible(other, candidate))
					{
						all = false;
						break;
					}
				}
				if (all)
				{
					return candidate;
				}
			}
			return null;
		}

		// Whether a slot is still to be inferred.
		public bool IsValid()
		{
			return System.Array.IndexOf(fixedTypes, null) >= 0;
		}

		public TypeInfo[] GetTypes()
		{
			return fixedTypes;
		}

		public TypeInfo[] kZS44dS23hO()
		{
			return fixedTypes;
		}

		// The type with every inferred type parameter replaced by its fixed type, in array element
		// types and type arguments too.
		public TypeInfo MapType(object options, TypeInfo type)
		{
			if (type == null)
			{
				return null;
			}
			int slot = System.Array.IndexOf(parameters, type);
			if (slot >= 0)
			{
				return fixedTypes[slot] ?? type;
			}
			ArrayTypeProxies.ArrayTypeProxy array = type as ArrayTypeProxies.ArrayTypeProxy;
			if (array != null)
			{
				// The array is rebuilt over the mapped element type; that needs the options' context.
				TypeInfo element = MapType(options, array.GetElementType());
				if ((object)element == (object)array.GetElementType() || !(options is Data.Options.OptionSet))
				{
					return type;
				}
				return ArrayTypeProxies.ArrayTypeProxy.GetOrCreateArrayTypeProxy(((Data.Options.OptionSet)options).GetCursor(), element, array.GetRank());
			}
			if (!type.IsGenericType())
			{
				return type;
			}
			TypeInfo[] arguments = type.GetTypeArguments();
			TypeInfo[] mapped = new TypeInfo[arguments.Length];
			bool changed = false;
			for (int i = 0; i < arguments.Length; i++)
			{
				mapped[i] = MapType(options, arguments[i]);
				changed |= (object)mapped[i] != (object)arguments[i];
			}
			return changed ? type.GetGenericDefinition().MakeGeneric(options, mapped) : type;
		}

		public TypeInfo ResolveType(object options, TypeInfo type)
		{
			return MapType(options, type);
		}

		// 0 when both types are the same once inferred type parameters are replaced.
		public int Compare(TypeInfo expected, TypeInfo actual)
		{
			return (object)MapType(null, expected) == (object)MapType(null, actual) ? 0 : 1;
		}
	}
}
