/*
 * A member access written as left.Name, optionally with type arguments. As a type name it is looked
 * up in the namespace its left side names; as a value the left side is resolved and the member is
 * looked up on its type.
 */
using CodeModel2;
using Context;
using Data.Options;
using Descriptors2;
using Lookup;
using LookupModes;
using Reflection2;
using Syntax;
using Trees2;

namespace ConditionalNodes
{
    public class ConditionalNode : AccessSite
    {
        private readonly Expression2 left;
        private readonly string name;
        private readonly TypeGroup typeArguments;

        public ConditionalNode(Expression2 left, string name) : this(left, name, null, SourceLocation.Empty)
        {
        }

        public ConditionalNode(Expression2 left, string name, SourceLocation location) : this(left, name, null, location)
        {
        }

        public ConditionalNode(Expression2 left, string name, TypeGroup typeArguments, SourceLocation location)
        {
            this.left = left;
            this.name = name;
            this.typeArguments = typeArguments;
            this.location = location;
        }

        public Expression2 HdopUnUqoE()
        {
            return left;
        }

        public string Name()
        {
            return name;
        }

        /// <summary>
        /// Whether type arguments were written after the name.
        /// </summary>
        public bool sZqa6tEHJ9N()
        {
            return typeArguments != null;
        }

        /// <summary>
        /// Reports that the type has no member of that name; the report carries the name.
        /// </summary>
        public virtual void FgVaMvr9F5l(OptionSet options, TypeInfo type, string memberName)
        {
            options.GetSiblingCursor().Report(117, location, memberName);
        }

        /// <summary>
        /// Only a left side that simplifies to a namespace gives a type or namespace here; the name
        /// is then looked up in that namespace with the written arity (a missing name is reported
        /// by the namespace). A type found with type arguments is constructed over them, as a
        /// simple name is (ScopedResolver.Simplify).
        /// </summary>
        public override ExpressionNode Simplify(VisitContext context, bool allowUnbound)
        {
            ExpressionNode leftNode = left as ExpressionNode;
            if (leftNode == null)
                return null;
            Binding2.BindingNode scope = leftNode.Simplify(context, allowUnbound) as Binding2.BindingNode;
            if (scope == null)
                return null;
            int arity = typeArguments == null ? 0 : typeArguments.Count;
            ExpressionNode found = scope.Wrap(context, name, arity, BindingKind.Any, location);
            if (found == null)
            {
                scope.BindMember(context, name, arity, location);
                return null;
            }
            if (found.Type != null && arity > 0)
            {
                if (typeArguments.IsStrict)
                {
                    typeArguments.ResolveMembers(context, allowUnbound);
                    return new Rewriting.PassthroughNode(found.Type, location);
                }
                rUjBrg6GgtDCAglaCNR.NodeMatcher matcher = new rUjBrg6GgtDCAglaCNR.NodeMatcher(found.Type, typeArguments, location);
                return matcher.Resolve(context, false) != null ? matcher : null;
            }
            return found;
        }

        private readonly int arity;

        /// <summary>
        /// left.Name written with an empty type argument list of arity places (an unbound generic type,
        /// as in typeof(A.B<,>)).
        /// </summary>
        public ConditionalNode(Expression2 left, string name, int arity, SourceLocation location) : this(left, name, null, location)
        {
            this.arity = arity;
        }

        /// <summary>
        /// The number of places of an empty type argument list written after the name; 0 when none was.
        /// </summary>
        public int GetArity()
        {
            return arity;
        }

        public SourceLocation GetPosition()
        {
            return GetLocation();
        }
    }
}
