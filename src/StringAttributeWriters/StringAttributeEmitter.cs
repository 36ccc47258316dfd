/*
 * Marks emitted fields, parameters, properties and types with an attribute whose single argument
 * is a string array. The array names the elements of the named value groups found in the member's
 * type and holds null placeholders for the other positions. The attribute source is resolved
 * lazily and cached. When it cannot be resolved, no attribute is attached and the next call tries
 * again.
 */
using System.Collections.Generic;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using ArrayTypeProxies;
using ComparisonSupport;
using Context;
using ModelTypes;
using HeaderValues;
using ModelMethods;
using ModuleCompilation;
using ModelMembers;

namespace StringAttributeWriters
{
	public class StringAttributeEmitter : CustomAttributeBase
	{
		private AttributeBuilderSource attributeSource;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public StringAttributeEmitter(EmitContext context, string namespaceName, string typeName) : base(context, namespaceName, typeName)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ApplyFieldAttributes(FieldBuilder fieldBuilder, TypeInfo type, SourceLocation location)
		{
			CustomAttributeBuilder attributeBuilder = CreateNamesAttribute(type, location);
			if (attributeBuilder == null)
			{
				return;
			}
			fieldBuilder.SetCustomAttribute(attributeBuilder);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ApplyParameterAttributes(ParameterBuilder parameterBuilder, TypeInfo type, SourceLocation location)
		{
			CustomAttributeBuilder attributeBuilder = CreateNamesAttribute(type, location);
			if (attributeBuilder == null)
			{
				return;
			}
			parameterBuilder.SetCustomAttribute(attributeBuilder);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ApplyPropertyAttributes(PropertyBuilder propertyBuilder, TypeInfo type, SourceLocation location)
		{
			CustomAttributeBuilder attributeBuilder = CreateNamesAttribute(type, location);
			if (attributeBuilder == null)
			{
				return;
			}
			propertyBuilder.SetCustomAttribute(attributeBuilder);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ApplyTypeAttributes(TypeBuilder typeBuilder, TypeInfo type, SourceLocation location)
		{
			CustomAttributeBuilder attributeBuilder = CreateNamesAttribute(type, location);
			if (attributeBuilder == null)
			{
				return;
			}
			typeBuilder.SetCustomAttribute(attributeBuilder);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private CustomAttributeBuilder CreateNamesAttribute(TypeInfo type, SourceLocation location)
		{
			if (attributeSource == null)
			{
				attributeSource = EmitServices.Current().NamesAttributeSource.Resolve(location);
				if (attributeSource == null)
				{
					return null;
				}
			}
			// The capacity is only a hint taken from the top-level child count, and the list grows
			// as CollectNames adds entries.
			List<string> names = new List<string>(type.Children().Length);
			CollectNames(type, names);
			return new CustomAttributeBuilder(attributeSource.GetConstructor(), new object[1] { names.ToArray() });
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void CollectNames(object node, List<string> names)
		{
			while (node is ArrayTypeProxy)
			{
				node = ((ArrayTypeProxy)node).Inner();
			}
			HeaderValueSet valueSet = node as HeaderValueSet;
			if (valueSet != null)
			{
				names.AddRange(valueSet.Names());
			}
			else
			{
				// A Flags() value of zero or less adds no entries.
				for (int i = 0; i < ((ArrayNode)node).Flags(); i++)
				{
					names.Add(null);
				}
			}
			foreach (TypeInfo child in ((TypeInfo)node).Children())
			{
				CollectNames(child, names);
			}
		}
	}
}
