/*
 * A member access written as left.Name, optionally with type arguments: a name expression
 * (NameExpressions.NamedNode, as a simple name is). As a type name it is looked up in the
 * namespace its left side names; as a value the left side is resolved and the member is looked up
 * on its type (a type or namespace in a namespace), then completed for the left side.
 */
using TypeArgumentLists;
using Context;
using Data.Options;
using ModelTypes;
using Lookup;
using LookupModes;
using MemberContexts;
using Syntax;
using ExpressionModel;

namespace ConditionalNodes
{
    public class ConditionalNode : NameExpressions.NamedNode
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
            base.Name = name;
            scope = typeArguments;
        }

        public Expression2 HdopUnUqoE()
        {
            return left;
        }

        public new string Name()
        {
            return name;
        }

        /// <summary>
        /// Whether type arguments were written after the name.
        /// </summary>
        public bool HasTypeArguments()
        {
            return typeArguments != null;
        }

        /// <summary>
        /// Reports that the type has no member of that name; the report carries the name.
        /// </summary>
        public virtual void ReportMissingMember(OptionSet options, TypeInfo type, string memberName)
        {
            options.GetSiblingCursor().Report(117, location, memberName);
        }

        /// <summary>
        /// Only a left side that simplifies to a namespace or a type gives a type or namespace
        /// here; the name is then looked up in that namespace with the written arity (a missing
        /// name is reported by the namespace), or as a nested type of that type. A type found with type arguments is constructed over them, as a
        /// simple name is (ScopedResolver.Simplify).
        /// </summary>
        public override ExpressionNode Simplify(VisitContext context, bool allowUnbound)
        {
            ExpressionNode leftNode = left as ExpressionNode;
            if (leftNode == null)
                return null;
            ExpressionNode leftScope = leftNode.Simplify(context, allowUnbound);
            NamespaceExpressions.BindingNode namespaceScope = leftScope as NamespaceExpressions.BindingNode;
            if (namespaceScope == null)
            {
                // A type on the left gives its nested type of the name and arity.
                if (!(leftScope is Typing.TypedNode) || leftScope.Type == null)
                    return null;
                TypeInfo nested = MemberTables.BindingContext.FindNestedType(leftScope.Type, name, typeArguments == null ? 0 : typeArguments.Count, false);
                if (nested == null)
                {
                    ReportMissingMember(context as OptionSet ?? new OptionSet(context), leftScope.Type, name);
                    return null;
                }
                return new Rewriting.PassthroughNode(nested, location);
            }
            return LookupInNamespace(context, namespaceScope, allowUnbound);
        }

        // The name as a type or namespace in the namespace scope, with the written arity.
        private ExpressionNode LookupInNamespace(VisitContext context, NamespaceExpressions.BindingNode scope, bool allowUnbound)
        {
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
                GenericTypeExpressions.NodeMatcher matcher = new GenericTypeExpressions.NodeMatcher(found.Type, typeArguments, location);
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

        /// <summary>
        /// The left side as the member access reads it: a name (simple or qualified) may also be
        /// a type or a namespace, which are kept as they are; any other node is resolved as a value.
        /// </summary>
        private Expression2 ResolveLeft(OptionSet options)
        {
            NameExpressions.NamedNode leftName = left as NameExpressions.NamedNode;
            if (leftName == null)
                return left.Resolve(options);
            Expression2 found = leftName.Resolve(options, ExpressionFlags.Standalone | ExpressionFlags.AllowType);
            if (found == null || found is Typing.TypedNode || found is NamespaceExpressions.BindingNode || found is global::Emit.Operands.Identity.IdentityOperand)
                return found;
            return found.Resolve(options);
        }

        /// <summary>
        /// Looks the name up (the step a call takes for its target, and the value step): in a
        /// namespace the name is a type or namespace; on a type or a value it is a member of that
        /// type (LookupMember), completed for the left side (Comparer.Finish) and given the written
        /// type arguments. A member that is not found is reported (ReportMissingMember) and gives the
        /// shared error operand.
        /// </summary>
        public override Expression2 Resolve(OptionSet options, ExpressionFlags flags)
        {
            Expression2 expr = ResolveLeft(options);
            if (expr == null || expr is global::Emit.Operands.Identity.IdentityOperand)
                return expr;
            NamespaceExpressions.BindingNode namespaceScope = expr as NamespaceExpressions.BindingNode;
            if (namespaceScope != null)
                return LookupInNamespace(options, namespaceScope, false);
            TypeInfo exprType = expr.Type;
            if (exprType == null)
                return null;
            int lookupArity = typeArguments == null ? arity : typeArguments.Count;
            Expression2 member = LookupMember(options, false, exprType, name, lookupArity, flags, location);
            if (member == null)
            {
                ReportMissingMember(options, exprType, name);
                return global::Emit.Operands.Identity.IdentityOperand.Instance;
            }
            MemberExpressions.Comparer found = member as MemberExpressions.Comparer;
            if (found == null)
                return member;
            found = found.Finish(options, expr, this);
            if (found != null && typeArguments != null)
            {
                typeArguments.ResolveMembers(options, false);
                found.Register(options, typeArguments);
            }
            return found;
        }

        /// <summary>
        /// As a value: the member found, resolved (a type or namespace is given as it is).
        /// </summary>
        protected override Expression2 ResolveValue(OptionSet options)
        {
            Expression2 found = Resolve(options, ExpressionFlags.Standalone);
            if (found == null || found is Syntax.ExpressionNode || found is global::Emit.Operands.Identity.IdentityOperand)
                return found;
            return found.Resolve(options);
        }

        /// <summary>
        /// As the target of an assignment (the last step of Assign): the member found, resolved
        /// to be assigned value.
        /// </summary>
        public override Expression2 Rewrite(OptionSet options, Expression2 value)
        {
            Expression2 found = Resolve(options, ExpressionFlags.None);
            if (found == null || found is global::Emit.Operands.Identity.IdentityOperand)
                return found;
            return found.Resolve(options, value);
        }
    }
}
