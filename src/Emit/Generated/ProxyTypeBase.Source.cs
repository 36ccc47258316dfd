/*
 * ProxyTypeBase as the definition behind its TypeInfo (FieldSource and ICustomAttributes): a
 * compiled declaration answers from its modifiers and base type, is never imported, nullable,
 * an array or generic-instance element, and keeps no attribute-derived facts beyond its lookup
 * cache, which Reset and Refresh drop.
 */
using System;
using ModelTypes;
using TypeDefinitions;
using TreeModel;

namespace Emit.Generated
{
	public abstract partial class ProxyTypeBase
	{
		IDescriptor FieldSource.Descriptor()
		{
			return null;
		}

		bool FieldSource.IsNullable()
		{
			return false;
		}

		bool FieldSource.IsStatic()
		{
			return (modifiers & ModifierFlags.ModifierFlags.STATIC) != 0;
		}

		bool FieldSource.IsAbstract()
		{
			return (modifiers & ModifierFlags.ModifierFlags.ABSTRACT) != 0;
		}

		/// <summary>
		/// ComImport is never set on a compiled declaration.
		/// </summary>
		bool FieldSource.IsComImport()
		{
			return false;
		}

		bool FieldSource.I2Zaox1gQlR()
		{
			return false;
		}

		bool FieldSource.UnjaosJJmqj()
		{
			return false;
		}

		bool FieldSource.sfSaoLNIOUS()
		{
			return false;
		}

		string FieldSource.Suffix()
		{
			return GetName();
		}

		int FieldSource.Rank()
		{
			return 0;
		}

		TreeNode[] FieldSource.Arguments()
		{
			return null;
		}

		TreeNode[] FieldSource.GetDeclaredTypeParameters()
		{
			return null;
		}

		/// <summary>
		/// The base class.
		/// </summary>
		TypeInfo FieldSource.Parent()
		{
			return Owner;
		}

		TypeInfo FieldSource.ElementType()
		{
			return null;
		}

		string FieldSource.FullName()
		{
			return GetName();
		}

		AttributeUsageAttribute FieldSource.GetAttributeUsage(ComparisonSupport.CustomAttributeBase attribute)
		{
			return null;
		}

		bool FieldSource.IsAssignableFrom(IDescriptor descriptor)
		{
			return false;
		}

		AssemblyHandles.AssemblyHandle FieldSource.Assembly()
		{
			return GetOwner().GetCompiledAssembly();
		}

		/// <summary>
		/// A compiled declaration's type parameters are declared on it, not read from metadata.
		/// </summary>
		TreeNode[] FieldSource.GetTypeParameters()
		{
			return null;
		}

		/// <summary>
		/// A compiled declaration names no async builder type.
		/// </summary>
		TypeInfo FieldSource.GetBuilderType()
		{
			return null;
		}

		/// <summary>
		/// The interfaces the declaration lists.
		/// </summary>
		System.Collections.Generic.IList<TypeInfo> FieldSource.GetInterfaces()
		{
			return GetDeclaredInterfaces();
		}

		/// <summary>
		/// Compiled from source.
		/// </summary>
		bool FieldSource.IsCompiledFromSource()
		{
			return true;
		}

		/// <summary>
		/// A compiled declaration has no module reader behind it.
		/// </summary>
		object FieldSource.GetOrigin()
		{
			return null;
		}

		bool DefinitionAttributes.ICustomAttributes.IsReadOnly()
		{
			return false;
		}

		ObsoleteAttribute DefinitionAttributes.ICustomAttributes.GetObsolete()
		{
			return null;
		}

		bool? DefinitionAttributes.ICustomAttributes.GetFlag()
		{
			return null;
		}

		void DefinitionAttributes.ICustomAttributes.Reset()
		{
			memberCache.Clear();
		}

		void DefinitionAttributes.ICustomAttributes.Refresh()
		{
			memberCache.Clear();
		}
	}
}
