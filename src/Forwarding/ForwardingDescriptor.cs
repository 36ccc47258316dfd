/*
 * Wraps another type descriptor and passes most queries to it, either through Inner or, for
 * field-source and attribute queries, through the inner type's AsFieldSource view. Subclasses
 * override GetExtraText to add text after the inner name and description. Accept rebuilds the
 * wrapper around whatever the importer turns the inner type into, and reuses the wrapper when
 * nothing changed. A few answers are fixed here instead: nullable, static, sealed and abstract are
 * false, rank is zero and parent is null. SetAncestors, ToString and Arguments throw
 * NotSupportedException.
 */
using System;
using System.Collections.Generic;
using DefinitionAttributes;
using TypeDefinitions;
using Metadata.Importers;
using TreeModel;
using BindingContext = MemberTables.BindingContext;

namespace Forwarding
{
    public abstract class ForwardingDescriptor : ModelTypes.TypeInfo, FieldSource, ICustomAttributes
    {
        /// <summary>
        /// Assigned only through SetInner, which this class calls only on the copy made in Accept.
        /// </summary>
        private ModelTypes.TypeInfo inner;

        protected ForwardingDescriptor(ModelTypes.TypeInfo inner)
        {
            this.inner = inner;
        }

        public ModelTypes.TypeInfo Inner()
        {
            return inner;
        }

        private void SetInner(ModelTypes.TypeInfo value)
        {
            inner = value;
        }

        public override void SetAncestors(IList<ModelTypes.TypeInfo> ancestors)
        {
            throw new NotSupportedException();
        }

        bool FieldSource.IsNullable()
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
            throw new NotSupportedException();
        }

        public override void Execute(MemberContexts.VisitContext context, Context.SourceLocation location)
        {
            Inner().Execute(context, location);
        }

        public override ObsoleteAttribute GetObsolete()
        {
            return Inner().GetObsolete();
        }

        protected virtual string GetExtraText()
        {
            return null;
        }

        /// <summary>
        /// A null extra text concatenates as an empty string, so a wrapper without an override
        /// reports exactly the inner result; if the inner name is Foo and GetExtraText returns [],
        /// GetName gives Foo[].
        /// </summary>
        public override string Describe(bool detailed)
        {
            return Inner().Describe(detailed) + GetExtraText();
        }

        public override string GetName()
        {
            return Inner().GetName() + GetExtraText();
        }

        public override ModelTypes.TypeInfo Accept(TypeImporter importer)
        {
            // Importing the inner type first decides whether this wrapper needs replacing.
            ModelTypes.TypeInfo imported = Inner().Accept(importer);
            // Getting the same reference back means nothing changed, so the existing wrapper is
            // returned and no copy is made.
            if (ReferenceEquals(imported, Inner()))
            {
                return this;
            }
            // MemberwiseClone keeps the subclass type and its fields. The copy then gets the new
            // inner type, and its inherited cache is cleared so nothing computed from the old
            // inner type is reused.
            ForwardingDescriptor copy = (ForwardingDescriptor)MemberwiseClone();
            copy.SetInner(imported);
            copy.cachedType = null;
            return copy;
        }

        /// <summary>
        /// These queries go through the inner type's AsFieldSource view rather than through the
        /// inner type itself.
        /// </summary>
        IDescriptor FieldSource.Descriptor()
        {
            return Inner().AsFieldSource().Descriptor();
        }

        bool FieldSource.IsAssignableFrom(IDescriptor descriptor)
        {
            return Inner().AsFieldSource().IsAssignableFrom(descriptor);
        }

        public int Rank()
        {
            return 0;
        }

        public TreeNode[] Arguments()
        {
            throw new NotSupportedException();
        }

        public ModelTypes.TypeInfo Parent()
        {
            return null;
        }

        public ModelTypes.TypeInfo ElementType()
        {
            return Inner().AsFieldSource().ElementType();
        }

        public string FullName()
        {
            return Inner().AsFieldSource().FullName();
        }

        /// <summary>
        /// context is passed by reference, so any changes the inner binding makes to it reach the
        /// caller.
        /// </summary>
        public void Bind(ModelTypes.TypeInfo target, bool strict, ref BindingContext context)
        {
            Inner().AsFieldSource().Bind(target, strict, ref context);
        }

        public bool IsReadOnly()
        {
            return Inner().AsFieldSource().IsReadOnly();
        }

        public string[] GetNames()
        {
            return Inner().AsFieldSource().GetNames();
        }

        bool? ICustomAttributes.GetFlag()
        {
            return Inner().AsFieldSource().GetFlag();
        }

        public void Reset()
        {
            Inner().AsFieldSource().Reset();
        }

        public void Refresh()
        {
            Inner().AsFieldSource().Refresh();
        }
    }
}
