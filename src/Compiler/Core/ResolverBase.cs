/*
 * Links resolvers into a chain in which each link wraps the expression built so far and hands it
 * to the next link. The outermost wrapper is returned when the chain ends. Each wrapper pairs an
 * ErrorReporter, named by the link's GetName, with items built from the shared Owner and the
 * link's own expression. ValueWrapper rewrites its node with the query-scope flag set, and turns a
 * failed lookup, a failed conversion or an unresolvable call into a reported error.
 */
using Ast;
using BindingSupport;
using Codegen;
using TypeArgumentLists;
using Compilation;
using Context;
using Data.Options;
using ModelTypes;
using MethodGroups;
using Interception;
using OverloadResolution;
using TreeCloning;
using Messages;
using ModelMethods;
using ConditionalNodes;
using ExpressionBodyReturns;
using Cursors;
using ModelMembers;
using Syntax.Checks;
using ExpressionModel;
using TypeAnalysis;
using TypeResolution;
using ParameterDeclarations;
using Bindings;

namespace Compiler.Core {

    public abstract class ResolverBase : ExpressionVisitor {

        public ResolverBase Next;

        public global::Diagnostics.Reporting.ErrorReporter Owner;

        protected ResolverBase(global::Diagnostics.Reporting.ErrorReporter a, Expression2 b, SourceLocation c) : base(b) {
            Owner = a;
            fVQyfuNfgR = c;
        }

        protected abstract string GetName();

        /// <summary>
        /// The clone context copies Owner and Next as well, so the copied node links to copied
        /// neighbours rather than to the source's.
        /// </summary>
        protected override void CopyNode(CloneContext a, Expression2 b) {
            base.CopyNode(a, b);
            ResolverBase c = (ResolverBase)b;

            if (Owner != null)
                c.Owner = (global::Diagnostics.Reporting.ErrorReporter)a.GetOrClone(Owner);

            if (Next != null)
                c.Next = (ResolverBase)Next.QYLa6n1wXyt(a);
        }

        protected override Expression2 ResolveNode(OptionSet a) {
            return eFdfHgXVif.TSpy9abYHL(a);
        }

        /// <summary>
        /// Trace for a chain A→T→C where T is a TypeMismatchNode: A wraps b and derives a child
        /// argument. If T.IsTypeMismatch returns false, T is skipped and C receives the wrapped b.
        /// When no link follows, the wrapped b is returned.
        /// </summary>
        public virtual Expression2 Resolve(OptionSet a, Expression2 b, Argument c) {
            NodeList e = null;
            CollectItems(a, c, ref e);
            b = CreateWrapper(b, e);

            if (Next != null) {
                c = CreateChildArgument(c);

                TypeMismatchNode i = Next as TypeMismatchNode;
                // A link that is not a TypeMismatchNode is always entered. A TypeMismatchNode is
                // entered only when it reports a mismatch for the child argument.
                if (i == null || i.IsTypeMismatch(c))
                    return Next.Resolve(a, b, c);

                // If the skipped link is the last one, control falls through and returns the
                // wrapper built here.
                if (Next.Next != null)
                    return Next.Next.Resolve(a, b, c);
            }

            return b;
        }

        protected virtual Argument CreateChildArgument(Argument a) {
            return a.os24bXy7PZP();
        }

        /// <summary>
        /// Always yields a list holding exactly one item. Owner is used without a null check, so it
        /// must be set before resolving.
        /// </summary>
        protected virtual void CollectItems(OptionSet a, Argument b, ref NodeList c) {
            c = new NodeList(2);

            MethodEmitter e = new MethodEmitter(fVQyfuNfgR);

            Owner.SetItem(b);
            e.Host = Owner;
            // The link's own expression is wrapped in a TryBlockEmitter and attached to the Owner
            // acting as host.
            e.Host.Ex24CbfL2SR(new TryBlockEmitter(eFdfHgXVif));

            c.Add(new ListItem(e));
        }

        protected BindingNode CreateWrapper(Expression2 a, NodeList b) {
            return new ValueWrapper(new ErrorReporter(a, GetName(), fVQyfuNfgR), b);
        }

        public void SetNext(ResolverBase a) {
            Next = a;
        }

        /// <summary>
        /// Follows Next to the end and returns the last link, which is the one with no Next, not
        /// the first.
        /// </summary>
        public ResolverBase GetRoot() {
            if (Next != null)
                return Next.GetRoot();
            return this;
        }

        protected class ErrorReporter : ConditionalNode {

            public ErrorReporter(Expression2 a, string b, SourceLocation c) : base(a, b, c) { }

            public ErrorReporter(Expression2 a, string b, TypeGroup c, SourceLocation e) : base(a, b, c, e) { }

            public override void ReportMissingMember(OptionSet a, TypeInfo b, string c) {
                // Reports error 1935 and passes the name c as its argument.
                a.GetSiblingCursor().QtI4BKvky1N(1935, fVQyfuNfgR, StringTable.XXj41KveaYT(202260), c);
            }
        }

        protected class ValueWrapper : BindingNode, CollectionNode.IExpressionVisitor {

            public ValueWrapper(ErrorReporter a, NodeList b) : base(a, b) { }

            protected override ExpressionNode ResolveOverload(OptionSet a) {
                // The QueryScope flag is set only for the rewrite, because disposing the scope at
                // the end of the using block ends it.
                using (OptionSet.FlagScope b = a.Set(OptionSet.OptionFlags.QueryScope)) {
                    return methodGroup.RewriteNode(a, ref argumentList, this, CollectionNode.ResolutionFlags.None);
                }
            }

            protected override Expression2 NhRaqjhvliq(OptionSet a, Expression2 b) {
                // Reports error 1979 and returns null, so no expression is produced.
                a.GetSiblingCursor().t754Bqt9pBo(1979, fVQyfuNfgR, StringTable.XXj41KveaYT(202580));
                return null;
            }

            bool CollectionNode.IExpressionVisitor.AmbiguousCandidates(OptionSet a, ArrayNode b, ArrayNode c) {
                ProxyInterceptor e = methodGroup as ProxyInterceptor;
                // The node named in the error is the interceptor's current node when one is
                // present, and the plain node otherwise.
                Expression2 i = e == null ? methodGroup.VjNfUrHync : e.CurrentNode;

                a.GetSiblingCursor().BbP4BXOnDa0(b);
                a.GetSiblingCursor().BbP4BXOnDa0(c);
                a.GetSiblingCursor().h494BMUOpMm(1940, fVQyfuNfgR, StringTable.XXj41KveaYT(202748), b.NdwaPBBGKFe(), i.Type.ToDisplayString());
                // Each of these handlers returns true after it reports its error. The two handlers
                // below return false and report nothing.
                return true;
            }

            bool CollectionNode.IExpressionVisitor.ArgumentMismatch(OptionSet a, ArrayNode b, ListItem c, int e) {
                return false;
            }

            bool CollectionNode.IExpressionVisitor.NoArgumentMatch(OptionSet a, ArrayNode b) {
                return false;
            }

            bool CollectionNode.IExpressionVisitor.TypeInferenceFailed(OptionSet a, ArrayNode b) {
                TypeInfo c = ((AttributeBuilderSource)b).KQba6DhrOSg().GetLastParameterType();
                if (c != null) {
                    ListItem e = argumentList[0];

                    // For a generic, open target, type arguments are inferred from the
                    // first item. The target is rebuilt from its original definition only when
                    // inference succeeds.
                    if (TypeHelpers.IsGenericKind(c) && ConstructedType.IsOpenType(c)) {
                        FieldCursor i = new FieldCursor(c.GetTypeArguments());
                        i.AddArgumentBounds(a, e.Ni55uFF5BU, c);
                        if (i.MDV4YUNO9RH(a))
                            c = c.GetOriginalDefinition().dGa4axsCx65(a, i.kZS44dS23hO());
                    }

                    // When the first item cannot convert to the target, only error 1936 is
                    // reported, and the name-based errors below are skipped.
                    if (!ExpressionBuilder.CanConvertTo(a, e.Ni55uFF5BU, c)) {
                        a.GetSiblingCursor().h494BMUOpMm(1936, fVQyfuNfgR, StringTable.XXj41KveaYT(202898), b.NdwaPBBGKFe(), e.Type.ToDisplayString());
                        return true;
                    }
                }

                // One specific name gets error 1943, which is given the first item. Every other
                // name gets error 1942, which is given its lowercase form and its original form.
                if (b.NdwaPBBGKFe() == StringTable.XXj41KveaYT(203086)) {
                    a.GetSiblingCursor().QtI4BKvky1N(1943, fVQyfuNfgR, StringTable.XXj41KveaYT(203110), argumentList[0].DescribeForMessages());
                } else {
                    a.GetSiblingCursor().h494BMUOpMm(1942, fVQyfuNfgR, StringTable.XXj41KveaYT(203326), b.NdwaPBBGKFe().ToLowerInvariant(), b.NdwaPBBGKFe());
                }

                return true;
            }
        }
    }
}
