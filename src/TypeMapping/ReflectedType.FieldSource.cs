/*
 * The definition queries of a reflected type, answered from its System.Type and from the
 * members ReflectedType already keeps (declaring and element type, members loader, attributes).
 */
using System;
using System.Reflection;
using TypeDefinitions;
using TreeModel;

namespace TypeMapping
{
    internal partial class ReflectedType
    {
        private Type ReflectedSystemType()
        {
            return (Type)this.member;
        }

        IDescriptor FieldSource.Descriptor()
        {
            return new ReflectedDescriptor(ReflectedSystemType());
        }

        bool FieldSource.IsNullable()
        {
            // Nullable.GetUnderlyingType gives a non-null result only for a closed Nullable<T>:
            // int? yields int, so true, while int and the open Nullable<> yield null, so false.
            return Nullable.GetUnderlyingType(ReflectedSystemType()) != null;
        }

        bool FieldSource.IsStatic()
        {
            // A static class is emitted as a type that is both abstract and sealed, so that pair
            // of flags is how staticness is read back from metadata.
            return ReflectedSystemType().IsAbstract && ReflectedSystemType().IsSealed;
        }

        bool FieldSource.IsSealed()
        {
            return ReflectedSystemType().IsSealed;
        }

        bool FieldSource.IsAbstract()
        {
            return ReflectedSystemType().IsAbstract;
        }

        string FieldSource.Suffix()
        {
            return MemberName();
        }

        int FieldSource.Rank()
        {
            // Non-array types report rank 0; a two-dimensional array such as int[,] reports 2.
            return ReflectedSystemType().IsArray ? ReflectedSystemType().GetArrayRank() : 0;
        }

        TreeNode[] FieldSource.Arguments()
        {
            // Arguments and GetTypeParameters both delegate to GetDeclaredTypeParameters, so all
            // three return the same nodes.
            return ((FieldSource)this).GetDeclaredTypeParameters();
        }

        /// <summary>
        /// The type's own generic parameters as the importer models them.
        /// </summary>
        TreeNode[] FieldSource.GetDeclaredTypeParameters()
        {
            Type type = ReflectedSystemType();
            // Only a generic type definition such as List<> gets nodes; a constructed type such as
            // List<int> and a non-generic type both get the shared empty array.
            if (!type.IsGenericTypeDefinition)
            {
                return TreeNode.EmptyNodes;
            }
            Type[] parameters = type.GetGenericArguments();
            TreeNode[] nodes = new TreeNode[parameters.Length];
            for (int i = 0; i < parameters.Length; i++)
            {
                // Each generic parameter goes through the type resolver, so the nodes are whatever
                // it imports for them, in declaration order; an import that is not a TreeNode
                // leaves that slot null.
                nodes[i] = this.typeResolver.ImportType(parameters[i]) as TreeNode;
            }
            return nodes;
        }

        System.Collections.Generic.IList<ModelTypes.TypeInfo> FieldSource.GetInterfaces()
        {
            // Reflection lists every interface the type implements, inherited ones included, and
            // each is imported into the model in that order.
            Type[] interfaces = ReflectedSystemType().GetInterfaces();
            ModelTypes.TypeInfo[] result = new ModelTypes.TypeInfo[interfaces.Length];
            for (int i = 0; i < interfaces.Length; i++)
            {
                result[i] = this.typeResolver.ImportType(interfaces[i]);
            }
            return result;
        }

        TreeNode[] FieldSource.GetTypeParameters()
        {
            return ((FieldSource)this).GetDeclaredTypeParameters();
        }

        /// <summary>
        /// Reflected types name no async builder the compiler can use.
        /// </summary>
        ModelTypes.TypeInfo FieldSource.GetBuilderType()
        {
            return null;
        }

        ModelTypes.TypeInfo FieldSource.Parent()
        {
            return GetDeclaringType();
        }

        ModelTypes.TypeInfo FieldSource.ElementType()
        {
            return GetElementType();
        }

        string FieldSource.FullName()
        {
            return ReflectedSystemType().FullName;
        }

        /// <summary>
        /// Reflected types are imported, never compiled from source.
        /// </summary>
        bool FieldSource.IsCompiledFromSource()
        {
            return false;
        }

        object FieldSource.GetOrigin()
        {
            // The origin of a reflected definition is the assembly handle it was loaded from.
            return Assembly();
        }

        bool FieldSource.IsAssignableFrom(IDescriptor descriptor)
        {
            // Compatibility is decided by the descriptors: true only when the other descriptor is
            // also reflected and its type accepts this one, e.g. this string and other object
            // gives object.IsAssignableFrom(string), true.
            return ((FieldSource)this).Descriptor().IsCompatible(descriptor);
        }

        void FieldSource.Bind(ModelTypes.TypeInfo target, bool strict, ref MemberTables.BindingContext context)
        {
            // Member loading is handed to LoadMembers, which may replace the table passed by
            // reference.
            LoadMembers(target, strict, ref context);
        }

        /// <summary>
        /// A value type counts as read-only when all its instance fields are.
        /// </summary>
        bool DefinitionAttributes.ICustomAttributes.IsReadOnly()
        {
            Type type = ReflectedSystemType();
            // Reference types are never treated as read-only here.
            if (!type.IsValueType)
            {
                return false;
            }
            // Private fields count too; a struct with no instance fields skips the loop and is
            // read-only.
            foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (!field.IsInitOnly)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The conditions of an attribute class marked [Conditional].
        /// </summary>
        string[] DefinitionAttributes.ICustomAttributes.GetNames()
        {
            // Passing false reads only attributes on the type itself, not ones inherited from base
            // types; when there are none the result is null rather than an empty array.
            object[] conditions = ReflectedSystemType().GetCustomAttributes(typeof(System.Diagnostics.ConditionalAttribute), false);
            if (conditions.Length == 0)
            {
                return null;
            }
            string[] names = new string[conditions.Length];
            for (int i = 0; i < names.Length; i++)
            {
                names[i] = ((System.Diagnostics.ConditionalAttribute)conditions[i]).ConditionString;
            }
            return names;
        }

        ObsoleteAttribute DefinitionAttributes.ICustomAttributes.GetObsolete()
        {
            object[] obsolete = ReflectedSystemType().GetCustomAttributes(typeof(ObsoleteAttribute), false);
            return obsolete.Length == 0 ? null : (ObsoleteAttribute)obsolete[0];
        }

        /// <summary>
        /// CLS compliance as declared on the type, else on its declaring types, else on its
        /// assembly; null when none of them says anything.
        /// </summary>
        bool? DefinitionAttributes.ICustomAttributes.GetFlag()
        {
            object[] flags;
            // The walk goes outward through the declaring types and the nearest declaration wins:
            // a nested type without the attribute inside a class marked CLSCompliant(false)
            // reports false.
            for (Type type = ReflectedSystemType(); type != null; type = type.DeclaringType)
            {
                flags = type.GetCustomAttributes(typeof(CLSCompliantAttribute), false);
                if (flags.Length != 0)
                {
                    return ((CLSCompliantAttribute)flags[0]).IsCompliant;
                }
            }
            // The assembly-level attribute is consulted only when no type in the chain declared
            // one.
            flags = ReflectedSystemType().Assembly.GetCustomAttributes(typeof(CLSCompliantAttribute), false);
            return flags.Length == 0 ? (bool?)null : ((CLSCompliantAttribute)flags[0]).IsCompliant;
        }

        void DefinitionAttributes.ICustomAttributes.Reset()
        {
            // Dropping the cache lets the next attribute read start fresh, while Refresh reloads
            // at once.
            this.attributeCache = null;
        }

        void DefinitionAttributes.ICustomAttributes.Refresh()
        {
            this.LoadAttributes();
        }

        /// <summary>
        /// Value facts of a reflected type.
        /// </summary>
        private sealed class ReflectedDescriptor : IDescriptor
        {
            private readonly Type type;

            public ReflectedDescriptor(Type type)
            {
                this.type = type;
            }

            public bool IsEmpty()
            {
                // Only value types can be empty: a struct with no instance fields, public or
                // private, counts as empty, and a reference type never does.
                return type.IsValueType && type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Length == 0;
            }

            public bool IsPrimitive()
            {
                return type.IsPrimitive;
            }

            public bool IsCompatible(IDescriptor other)
            {
                ReflectedDescriptor reflected = other as ReflectedDescriptor;
                // A null descriptor or one from another kind of definition gives false, so
                // reflected types match only reflected types.
                return reflected != null && reflected.type.IsAssignableFrom(type);
            }
        }
    }
}
