/*
 * Type inference: one slot per type parameter being inferred (or a single slot when the element
 * type of an array initializer is wanted). Argument types are matched against parameter types to
 * collect bounds for the slots, through array element types and type arguments; fixing picks
 * for each slot the bound every other bound converts to. Mapping replaces inferred type
 * parameters in a type by their fixed types.
 */
using System.Collections.Generic;
using Descriptors2;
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

		// Adds a candidate for the single slot (one element of an array initializer).
		public void Add(TypeInfo type)
		{
			if (type != null && !bounds[0].Contains(type))
			{
				bounds[0].Add(type);
			}
		}

		// Collects bounds from an argument expression passed for a parameter of the given type.
		public void TD8444EfWhO(object options, Trees2.Expression2 argument, TypeInfo parameterType)
		{
			AddBounds(argument.Type, parameterType);
		}

		private void AddBounds(TypeInfo source, TypeInfo target)
		{
			if (source == null || target == null)
			{
				return;
			}
			int slot = System.Array.IndexOf(parameters, target);
			if (slot >= 0)
			{
				if (!bounds[slot].Contains(source))
				{
					bounds[slot].Add(source);
				}
				return;
			}
			if (target.IsArray())
			{
				if (source.IsArray())
				{
					AddBounds(source.GetElementType(), target.GetElementType());
				}
				return;
			}
			if (!target.IsGenericType() || !source.IsGenericType() || (object)source.GetGenericDefinition() != (object)target.GetGenericDefinition())
			{
				return;
			}
			TypeInfo[] sourceArguments = source.GetTypeArguments();
			TypeInfo[] targetArguments = target.GetTypeArguments();
			for (int i = 0; i < sourceArguments.Length && i < targetArguments.Length; i++)
			{
				AddBounds(sourceArguments[i], targetArguments[i]);
			}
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
					if ((object)other != (object)candidate && !other.IsAssignableTo(candidate, false))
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

		public bool IsValid()
		{
			return System.Array.IndexOf(fixedTypes, null) < 0;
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
