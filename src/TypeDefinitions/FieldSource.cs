/*
 * The definition behind a type: what its declaration (imported or compiled) says about it. Types
 * that answer for themselves (built-in and forwarding descriptors, reflected and generated types)
 * implement it; TypeInfo hands out its definition through GetSource/AMN4uXapeNY/AsFieldSource.
 */
using System;
using ModelTypes;
using TreeModel;

namespace TypeDefinitions
{
    public interface FieldSource : DefinitionAttributes.ICustomAttributes
    {
        IDescriptor Descriptor();
        bool IsNullable();
        bool IsStatic();
        bool IsSealed();
        bool IsAbstract();
        /// <summary>Declared as an imported (ComImport) type.</summary>
        bool IsComImport();
        bool I2Zaox1gQlR();
        bool UnjaosJJmqj();
        bool sfSaoLNIOUS();
        string Suffix();
        int Rank();
        /// <summary>The declared type parameters.</summary>
        TreeNode[] Arguments();
        /// <summary>The type parameters the declaration introduces.</summary>
        TreeNode[] GetDeclaredTypeParameters();
        TypeInfo Parent();
        TypeInfo ElementType();
        string FullName();
        AttributeUsageAttribute GetAttributeUsage(ComparisonSupport.CustomAttributeBase attribute);
        bool IsAssignableFrom(IDescriptor descriptor);
        /// <summary>Loads the members of target into context.</summary>
        void Bind(TypeInfo target, bool strict, ref MemberTables.BindingContext context);
        AssemblyHandles.AssemblyHandle Assembly();
        /// <summary>Whether the given assembly sees the definition's internals.</summary>
        bool IsInternalsVisibleTo(AssemblyHandles.AssemblyHandle assembly);
        /// <summary>True for a definition compiled from source, false for an imported one.</summary>
        bool IsCompiledFromSource();
        /// <summary>The module or assembly reader the definition comes from.</summary>
        object GetOrigin();
        /// <summary>The interfaces the definition declares.</summary>
        System.Collections.Generic.IList<TypeInfo> GetInterfaces();
        /// <summary>The type parameters, as the declaration lists them.</summary>
        TreeNode[] GetTypeParameters();
        /// <summary>The builder type of an awaitable return type (async methods), or null.</summary>
        TypeInfo GetBuilderType();
    }

    /// <summary>
    /// What a type's definition says about how values of it behave.
    /// </summary>
    public interface IDescriptor
    {
        bool IsEmpty();
        bool IsPrimitive();
        bool IsCompatible(IDescriptor other);
    }
}
