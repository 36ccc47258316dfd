/*
 * Defines a named expression node with an optional member scope. Equality checks the name first
 * and then the scope. Hashing uses the name alone, and printing shows the name with the scope's
 * formatted members. A static helper maps any object to a kind label from the string table.
 */
using System;
using System.Runtime.CompilerServices;

namespace NameExpressions
{
    public abstract class NamedNode : LookupModes.AccessSite
    {
        private string name;

        protected TypeArgumentLists.TypeGroup scope;

        public abstract override ExpressionModel.Expression2 Resolve(
            Data.Options.OptionSet options,
            ExpressionModel.Expression2.ExpressionFlags flags);

        public int Count
        {
            // Zero when there is no scope, so callers need not test Scope first.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => this.scope != null ? this.scope.GetCount() : 0;
        }

        public bool HasItems
        {
            // False both without a scope and when the scope is strict.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => this.scope != null && !this.scope.IsStrict;
        }

        public string Name
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => this.name;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => this.name = value;
        }

        public TypeArgumentLists.TypeGroup Scope
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => this.scope;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool Equals(object obj)
        {
            NamedNode other;
            if (!((other = obj as NamedNode) == null) &&
                other.Name == this.Name)
                return this.scope == null ? other.scope == null : this.scope.Equals((object)other.scope);
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetHashCode() => this.Name.GetHashCode();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string DescribeKind(object value)
        {
            if (value is PropertyDeclarations.IdentifierNode)
                return Messages.StringTable.Get(19096);
            if (value is DSvpcJoWOVZRIasehkH.EmitHelper)
                return Messages.StringTable.Get(86576);
            if (value is Checksums.ChecksumCalculator)
                return Messages.StringTable.Get(19066);
            if (value is Reflection.Descriptors.MemberDescriptor)
                return Messages.StringTable.Get(19080);
            if (value is EnumMemberDeclarations.ProxyBuilder)
                return Messages.StringTable.Get(40864);
            return value is EventDeclarations.AttributeMarker ? Messages.StringTable.Get(
                       44520) : Messages.StringTable.Get(30920);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ToString()
        {
            // Without a scope the plain name is printed; otherwise the formatted members follow
            // the name between two string-table strings.
            if (this.scope != null)
                return this.Name + Messages.StringTable.Get(520) +
                       this.scope.FormatMembers() + Messages.StringTable.Get(534);
            return this.Name;
        }
    }
}
