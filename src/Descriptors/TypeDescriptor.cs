/*
 * Defines a closed set of eleven shared type descriptors, each built once from a string-table
 * entry through a private constructor, so no other instances can exist and reference comparison is
 * enough to tell them apart. Each one answers every field-source and attribute query with a fixed
 * neutral value: false, zero, null, or a shared descriptor that reports false to everything.
 * IsKnown checks whether a value is one of a particular subset of these singletons.
 */
using System;
using DefinitionAttributes;
using TypeDefinitions;
using TreeModel;

namespace Descriptors
{
    internal class TypeDescriptor : ModelTypes.TypeInfo, FieldSource, ICustomAttributes
    {
        /// <summary>
        /// Each field is created once during static initialization, with its display name looked up
        /// by number in the string table; the number is passed as is.
        /// </summary>
        public static readonly TypeDescriptor Primary = new TypeDescriptor(Messages.StringTable.Get(4084));
        public static readonly TypeDescriptor Secondary = new TypeDescriptor(Messages.StringTable.Get(27174));
        public static readonly TypeDescriptor Tertiary = new TypeDescriptor(Messages.StringTable.Get(84816));
        public static readonly TypeDescriptor Quaternary = new TypeDescriptor(Messages.StringTable.Get(1300));
        public static readonly TypeDescriptor Quinary = new TypeDescriptor(Messages.StringTable.Get(201714));
        public static readonly TypeDescriptor Senary = new TypeDescriptor(Messages.StringTable.Get(201740));
        public static readonly TypeDescriptor Septenary = new TypeDescriptor(Messages.StringTable.Get(201766));
        public static readonly TypeDescriptor Octonary = new TypeDescriptor(Messages.StringTable.Get(201784));
        public static readonly TypeDescriptor Nonary = new TypeDescriptor(Messages.StringTable.Get(56324));
        public static readonly TypeDescriptor Denary = new TypeDescriptor(Messages.StringTable.Get(61496));
        public static readonly TypeDescriptor Unknown = new TypeDescriptor(Messages.StringTable.Get(201802));

        /// <summary>
        /// Display name returned by both ToString and GetName; assigned only in the constructor.
        /// </summary>
        private readonly string name;

        /// <summary>
        /// Private, so the static fields above are the only instances that exist.
        /// </summary>
        private TypeDescriptor(string name)
        {
            this.name = name;
        }

        /// <summary>
        /// Every instance returns the same hash code, so hashed collections put all of them in one
        /// bucket and tell them apart only by equality.
        /// </summary>
        public override int GetHashCode()
        {
            return 0;
        }

        /// <summary>
        /// All eleven descriptors share the single DefaultDescriptor instance.
        /// </summary>
        IDescriptor FieldSource.Descriptor()
        {
            return DefaultDescriptor.Instance;
        }

        bool FieldSource.IsNullable()
        {
            return false;
        }

        bool ICustomAttributes.IsReadOnly()
        {
            return false;
        }

        bool FieldSource.IsStatic()
        {
            return false;
        }

        bool FieldSource.IsSealed()
        {
            return false;
        }

        bool FieldSource.IsAbstract()
        {
            return false;
        }

        public override string ToString()
        {
            return name;
        }

        /// <summary>
        /// Built-in types carry no suffix, rank, type arguments, parent, element type or full name,
        /// so these queries return null or zero.
        /// </summary>
        string FieldSource.Suffix()
        {
            return null;
        }

        int FieldSource.Rank()
        {
            return 0;
        }

        TreeNode[] FieldSource.Arguments()
        {
            return null;
        }

        public override string GetName()
        {
            return name;
        }

        ModelTypes.TypeInfo FieldSource.Parent()
        {
            return null;
        }

        ModelTypes.TypeInfo FieldSource.ElementType()
        {
            return null;
        }

        string FieldSource.FullName()
        {
            return null;
        }

        AttributeUsageAttribute FieldSource.GetAttributeUsage(ComparisonSupport.CustomAttributeBase attribute)
        {
            return null;
        }

        string[] ICustomAttributes.GetNames()
        {
            return null;
        }

        ObsoleteAttribute ICustomAttributes.GetObsolete()
        {
            return null;
        }

        bool? ICustomAttributes.GetFlag()
        {
            return null;
        }

        /// <summary>
        /// Reset and Refresh have no state to act on and do nothing.
        /// </summary>
        void ICustomAttributes.Reset()
        {
        }

        void ICustomAttributes.Refresh()
        {
        }

        /// <summary>
        /// The parameter is typed object, so == compares references. The result is true only for
        /// Primary, Tertiary, Quaternary, Nonary and Denary. Passing Secondary, Unknown, any other
        /// object or null gives false.
        /// </summary>
        public static bool IsKnown(object value)
        {
            return value == Primary
                || value == Tertiary
                || value == Quaternary
                || value == Nonary
                || value == Denary;
        }

        /// <summary>
        /// Reports false for every query, so a built-in type is never treated as empty, as
        /// primitive, or as compatible with another descriptor.
        /// </summary>
        private sealed class DefaultDescriptor : IDescriptor
        {
            public static readonly DefaultDescriptor Instance = new DefaultDescriptor();

            public bool IsEmpty()
            {
                return false;
            }

            public bool IsPrimitive()
            {
                return false;
            }

            public bool IsCompatible(IDescriptor other)
            {
                return false;
            }
        }
    }
}
