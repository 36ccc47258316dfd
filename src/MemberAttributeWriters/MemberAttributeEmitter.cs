/*
 * Marks emitted fields, parameters, properties and types with an attribute whose single argument
 * is a bool array flagging which positions of the member's type are dynamic. Each Apply method
 * first makes sure the attribute source is resolved, then computes the flags from the type tree
 * and attaches one attribute built from the source's constructor. The source is resolved on first
 * use and cached in the instance, and until it resolves every Apply call silently does nothing.
 */
using System;
using System.Collections.Generic;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using ArrayTypeProxies;
using ComparisonSupport;
using Context;
using Descriptors;
using ModelTypes;
using ModelMethods;
using ModuleCompilation;
using ModelMembers;

namespace MemberAttributeWriters
{
	public class MemberAttributeEmitter : CustomAttributeBase
	{
		/// <summary>
		/// Stays null until EnsureAttributeSource resolves it, and is shared by all four Apply
		/// methods.
		/// </summary>
		private AttributeBuilderSource attributeSource;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public MemberAttributeEmitter(EmitContext context, string namespaceName, string typeName) : base(context, namespaceName, typeName)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ApplyFieldAttributes(FieldBuilder fieldBuilder, TypeInfo type, SourceLocation location)
		{
			if (!EnsureAttributeSource(location))
			{
				return;
			}
			// GetDynamicFlags returns null when no position is dynamic, and the attribute is still
			// attached with that null as its argument.
			CustomAttributeBuilder attributeBuilder = new CustomAttributeBuilder(attributeSource.GetConstructor(), new object[1] { GetDynamicFlags(type) });
			fieldBuilder.SetCustomAttribute(attributeBuilder);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ApplyParameterAttributes(ParameterBuilder parameterBuilder, TypeInfo type, SourceLocation location)
		{
			if (!EnsureAttributeSource(location))
			{
				return;
			}
			CustomAttributeBuilder attributeBuilder = new CustomAttributeBuilder(attributeSource.GetConstructor(), new object[1] { GetDynamicFlags(type) });
			parameterBuilder.SetCustomAttribute(attributeBuilder);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ApplyPropertyAttributes(PropertyBuilder propertyBuilder, TypeInfo type, SourceLocation location)
		{
			if (!EnsureAttributeSource(location))
			{
				return;
			}
			CustomAttributeBuilder attributeBuilder = new CustomAttributeBuilder(attributeSource.GetConstructor(), new object[1] { GetDynamicFlags(type) });
			propertyBuilder.SetCustomAttribute(attributeBuilder);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ApplyTypeAttributes(TypeBuilder typeBuilder, TypeInfo type, SourceLocation location)
		{
			if (!EnsureAttributeSource(location))
			{
				return;
			}
			CustomAttributeBuilder attributeBuilder = new CustomAttributeBuilder(attributeSource.GetConstructor(), new object[1] { GetDynamicFlags(type) });
			typeBuilder.SetCustomAttribute(attributeBuilder);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static bool[] GetDynamicFlags(object node)
		{
			ArrayTypeProxy proxy = node as ArrayTypeProxy;
			if (proxy != null)
			{
				bool[] innerFlags = GetDynamicFlags(proxy.Inner());
				if (innerFlags == null)
				{
					// An array whose element has no dynamic position still yields two explicit
					// false flags, not null.
					return new bool[2];
				}
				bool[] flags = new bool[innerFlags.Length + 1];
				flags[0] = false;
				Array.Copy(innerFlags, 0, flags, 1, innerFlags.Length);
				return flags;
			}
			if (node == null)
			{
				return null;
			}
			// A child that returns null counts as one false slot. The list starts only at the
			// first child that has flags, and at that point index + 1 falses are added, one for
			// this node and one for each earlier child.
			if (((ArrayNode)node).HasChildren())
			{
				List<bool> collected = null;
				TypeInfo[] children = ((TypeInfo)node).Children();
				for (int index = 0; index < children.Length; index++)
				{
					bool[] childFlags = GetDynamicFlags(children[index]);
					if (childFlags == null)
					{
						if (collected != null)
						{
							collected.Add(false);
						}
						continue;
					}
					if (collected == null)
					{
						collected = new List<bool>();
						for (int previous = 0; previous <= index; previous++)
						{
							collected.Add(false);
						}
					}
					collected.AddRange(childFlags);
				}
				if (collected != null)
				{
					return collected.ToArray();
				}
			}
			// Reached by leaves and by nodes where no child had flags, so such a node is judged
			// only by its own type code.
			if (((TypeInfo)node).TypeCode() != FieldDescriptor.FieldTypeCode.Dynamic)
			{
				return null;
			}
			return new bool[] { true };
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool EnsureAttributeSource(SourceLocation location)
		{
			if (attributeSource != null)
			{
				return true;
			}
			attributeSource = EmitServices.Current().DynamicAttributeSource.Resolve(location);
			return attributeSource != null;
		}
	}
}
