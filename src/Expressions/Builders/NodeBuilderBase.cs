/*
 * Builds expression nodes for a script compiler and resolves a named value through a chain of
 * nested scope hosts. NodeBuilderBase keeps a PathResolver and an optional current node; when a
 * current node is set, subclasses wrap their Body in an error reporter tied to that node before
 * emitting. PathResolver.Resolve starts at the context host in the options, searches each reporter
 * host's items for its key name (following chains of reporter states), and climbs to parent hosts
 * until it reaches its root source. DefaultNodeBuilder and OrderedCollectionNode feed a
 * default-value parameter built from the resolver's key name and pending location into their
 * output. CollectionNode and OrderedCollectionNode add emitters hosted by reporters to the item
 * list, and they clone those reporters when the node is copied.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Expressions.Builders;
using TypeArgumentLists;
using Collections.Nodes;
using Expressions.Defaults;
using Ast;
using Syntax.Initializers;
using App.Visitors;
using Arguments;
using Compilation;
using TreeCloning;
using Data.Options;
using Resolution;
using Context;
using App.Tree;
using ExpressionBodyReturns;
using Codegen;
using Semantics.References;
using Semantics.Deferred;
using Syntax.Loops;
using Collections.Ordered;
using ExpressionModel;
using Syntax;
using Compiler.Core;
using Messages;
using Bindings;
using ParameterDeclarations;
using Diagnostics;
using DefaultValueEmit;
using Emit;
using Hosting;

namespace Expressions.Builders
{
    public abstract partial class NodeBuilderBase : ResolverBase
    {
        /// <summary>
        /// Shared with subclasses, which read its key name and pending location; GetRootResolver
        /// returns it unless overridden.
        /// </summary>
        protected PathResolver Resolver;

        /// <summary>
        /// When non-null, DefaultNodeBuilder.Resolve and OrderedCollectionNode.CollectItems pass
        /// Body through WrapNode before using it.
        /// </summary>
        private ExpressionNode currentNode;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public PathResolver GetResolver()
        {
            return this.Resolver;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ExpressionNode GetCurrentNode()
        {
            return this.currentNode;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetCurrentNode(ExpressionNode node)
        {
            this.currentNode = node;
        }

        /// <summary>
        /// Reads GetCurrentNode, so callers check it for null first; the reporter gets a message
        /// from the string table and a TypeGroup that holds only the current node, at this
        /// builder's Location.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected BindingNode WrapNode(Expression2 expression)
        {
            return new ResolverBase.ValueWrapper(new ResolverBase.ErrorReporter(expression, StringTable.Get(203512), new TypeGroup(new ExpressionNode[]
            {
                this.GetCurrentNode()
            }), Location), null);
        }

        /// <summary>
        /// The ReporterState made here pairs the argument's value with the root resolver;
        /// PathResolver.Resolve walks chains of such states when matching names.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override Argument CreateChildArgument(Argument argument)
        {
            PathResolver identifier = this.GetRootResolver();
            return new Diagnostics.Reporting.ErrorReporter.ReporterState("<>__" + Diagnostics.Reporting.ErrorReporter.ReporterState.NextId++, identifier.GetKeyName(), argument.GetValue(), identifier.GetPendingResult());
        }

        private sealed partial class NamedValueWriter : ListItem
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            protected override void WriteName(OptionSet options, string name)
            {
                // Passes error number 1932 with this item's name and the given name as message
                // arguments, reported through the sibling cursor.
                options.GetSiblingCursor().ReportError(1932, Location, StringTable.Get(203524), this.ItemName, name);
            }
        }

        /// <summary>
        /// Parameters are typed object and cast on use, so an argument of another type throws
        /// InvalidCastException; the list capacity of 2 matches the two items, where the first
        /// defers binding the argument to ContextBinder and the second writes the named value.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected static Expression2 BuildCollectionNode(object options, object argument, object resolver, object expression)
        {
            return new ListInitializerNode(new List<ListItem>(2)
            {
                new ListItem(new ContextBinder((Argument)argument), ((Argument)argument).GetName(), ((Argument)argument).GetLocation()),

                new NamedValueWriter((Expression2)expression, (PathResolver)resolver)
            }, ((OptionSet)options).Inner.GetStringTable().ModuleRegistry, ((PathResolver)resolver).GetPendingResult());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual PathResolver GetRootResolver()
        {
            return this.Resolver;
        }

        private partial class ContextBinder : DeferredNode
        {
            private Argument argument;

            [MethodImpl(MethodImplOptions.NoInlining)]
            protected override Expression2 ResolveNode(OptionSet options)
            {
                // Target is looked up in the context current at resolve time, not at construction,
                // and must be set before the base resolution reads it.
                this.Target = options.Reference.Context.Lookup(this.argument);
                return base.ResolveNode(options);
            }
        }

        /// <summary>
        /// The type written for the range variable (from T x in ...), under the names the parser sets it
        /// by.
        /// </summary>
        public void SetCondition(ExpressionNode type)
        {
            SetCurrentNode(type);
        }

        public void SetExpression(ExpressionNode type)
        {
            SetCurrentNode(type);
        }
    }
}

namespace Resolution
{
    public sealed class PathResolver : DiagnosticContext
    {
        /// <summary>
        /// A resolver for the name written at location (the parser builds one for each simple
        /// name it reads inside a query or a member body).
        /// </summary>
        public PathResolver(string keyName, SourceLocation location)
        {
            SetKeyName(keyName);
            SetPendingResult(location);
        }

        /// <summary>
        /// The host at which Resolve stops climbing; it is matched by reference, not by equality.
        /// </summary>
        private LayoutNode rootSource;

        private SourceLocation pendingResult;

        /// <summary>
        /// The name Resolve searches for; its setter is private, so only this class assigns it.
        /// </summary>
        private string keyName;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public LayoutNode GetRootSource()
        {
            return this.rootSource;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetRootSource(LayoutNode source)
        {
            this.rootSource = source;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsRootResolved()
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsRootMissing()
        {
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override SourceLocation GetPendingResult()
        {
            return this.pendingResult;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetPendingResult(SourceLocation location)
        {
            this.pendingResult = location;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetKeyName()
        {
            return this.keyName;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetKeyName(string name)
        {
            this.keyName = name;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Expression2 Resolve(OptionSet options, SourceLocation location)
        {
            // The search starts from the innermost context host in the options.
            EmitterHost host = options.Reference.Context;
            while (true)
            {
                if (host is Diagnostics.Reporting.ErrorReporter)
                {
                    // The scan runs from last to first so that a later item shadows an earlier
                    // one: with items [a, b, a] and key a, index 2 is returned.
                    for (int index = host.GetItems().GetCount() - 1; index >= 0; index--)
                    {
                        Argument item = host.GetItems()[index];
                        if (item.GetName() == this.GetKeyName())
                        {
                            return host.CreateReference(index, location);
                        }
                        // For a reporter-state item, the first step references the item's slot and
                        // each further step wraps the previous result by the state's name, so the
                        // returned reference describes a member path.
                        Expression2 result = null;
                        Diagnostics.Reporting.ErrorReporter.ReporterState state = item as Diagnostics.Reporting.ErrorReporter.ReporterState;
                        while (state != null)
                        {
                            if (result != null)
                            {
                                result = new UnresolvedReference(result, state.GetName());
                            }
                            else
                            {
                                result = host.CreateReference(index, location);
                            }
                            // Example: slot 1 holds state S1 whose label differs from the key and
                            // whose Argument2 is state S2 with another name; the loop moves to S2
                            // with result UnresolvedReference(ref 1, S2's name), and if S2's label
                            // equals the key it returns one more UnresolvedReference named by the
                            // key.
                            if (state.label == this.GetKeyName())
                            {
                                return new UnresolvedReference(result, this.GetKeyName());
                            }
                            if (state.Argument2.GetName() == this.GetKeyName())
                            {
                                return new UnresolvedReference(result, this.GetKeyName());
                            }
                            // The chain ends when Argument2 is not a ReporterState.
                            state = state.Argument2 as Diagnostics.Reporting.ErrorReporter.ReporterState;
                        }
                    }
                }
                // This is checked after the host's own items have been searched, so items of the
                // root are still found before null is returned.
                if (ReferenceEquals(host, this.rootSource))
                {
                    return null;
                }
                host = host.Parent.Context;
            }
        }
    }

}
namespace Expressions.Defaults
{
    public class DefaultNodeBuilder : NodeBuilderBase
    {
        public DefaultNodeBuilder(Diagnostics.Reporting.ErrorReporter block, Expression2 expression, PathResolver resolver, SourceLocation location)
            : base(block, resolver, expression, location)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Expression2 Resolve(OptionSet options, Expression2 expression, Argument argument)
        {
            // Each call made while a current node is set adds a new wrapper around the stored
            // Body.
            if (this.GetCurrentNode() != null)
            {
                this.eFdfHgXVif = this.WrapNode(this.eFdfHgXVif);
            }
            // A null argument selects Body as the expression, which is how ResolveNode calls it.
            if (argument == null)
            {
                expression = this.eFdfHgXVif;
            }
            // The incoming argument is not passed on; a default-value parameter built from the
            // resolver's key name and pending location takes its place.
            return this.Next.Resolve(options, expression, new DefaultValueParameter(this.Resolver.GetKeyName(), this.Resolver.GetPendingResult()));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override Expression2 ResolveNode(OptionSet options)
        {
            return this.Resolve(options, null, null).Bind(options);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override string GetName()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The clause that follows a query continuation (into x ...), the next in the chain.
        /// </summary>
        public ResolverBase Body
        {
            get { return Next; }
            set { Next = value; }
        }
    }
}
namespace Collections.Nodes
{
    public partial class CollectionNode : ResolverBase
    {
        /// <summary>
        /// The child and the reporter are cloned together, and the reporter is used only when a
        /// child is present.
        /// </summary>
        private Expression2 child;

        private Diagnostics.Reporting.ErrorReporter reporter;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Expression2 GetChildNode()
        {
            return this.child;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void CollectItems(OptionSet options, Argument argument, ref NodeList items)
        {
            // Base items come first, and the guarded child is appended after them.
            base.CollectItems(options, argument, ref items);
            if (this.child == null)
            {
                return;
            }
            MethodEmitter emitter = new MethodEmitter(this.child.GetLocation());
            // The reporter takes the argument's value as its parameter before it becomes the emitter's host,
            // and the child is placed inside a try-block emitter under that host.
            this.reporter.SetItem(argument.GetValue());
            emitter.Host = this.reporter;
            emitter.Host.AppendChild(new TryBlockEmitter(this.child));
            items.Add(new Ast.ListItem(emitter));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void CopyNode(CloneContext context, Expression2 target)
        {
            // The target must be a CollectionNode; when there is no child, the copy keeps whatever
            // child and reporter it already had.
            CollectionNode copy = (CollectionNode)target;
            if (this.child != null)
            {
                copy.child = this.child.CloneExpression(context);
                copy.reporter = (Diagnostics.Reporting.ErrorReporter)this.reporter.Clone(context);
            }
            base.CopyNode(context, copy);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override string GetName()
        {
            return StringTable.Get(203638);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override object Accept(NodeVisitor visitor)
        {
            return visitor.Visit(this);
        }
    }
}
namespace Collections.Ordered
{
    public class OrderedCollectionNode : LoopNode
    {
        private Diagnostics.Reporting.ErrorReporter firstItem;

        private Diagnostics.Reporting.ErrorReporter lastItem;

        public OrderedCollectionNode(Diagnostics.Reporting.ErrorReporter block, PathResolver resolver, Expression2 expression, Diagnostics.Reporting.ErrorReporter firstItem, Diagnostics.Reporting.ErrorReporter lastItem, SourceLocation location)
            : base(block, resolver, expression, location)
        {
            this.firstItem = firstItem;
            this.lastItem = lastItem;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Diagnostics.Reporting.ErrorReporter GetFirstItem()
        {
            return this.firstItem;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Diagnostics.Reporting.ErrorReporter GetLastItem()
        {
            return this.lastItem;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void CollectItems(OptionSet options, Argument argument, ref NodeList items)
        {
            // The caller's list is replaced, not extended. Items go in this order: body, last-item
            // emitter, first-item emitter, then whatever the base adds.
            items = new NodeList(4);
            if (this.GetCurrentNode() != null)
            {
                this.eFdfHgXVif = this.WrapNode(this.eFdfHgXVif);
            }
            items.Add(new Ast.ListItem(this.eFdfHgXVif));
            // The last reporter takes the argument's value, and the first takes a default-value
            // parameter like the one DefaultNodeBuilder builds.
            this.lastItem.SetItem(argument.GetValue());
            MethodEmitter emitter = new MethodEmitter(this.lastItem.Key);
            emitter.Host = this.lastItem;
            items.Add(new Ast.ListItem(emitter));
            this.firstItem.SetItem(new DefaultValueParameter(this.Resolver.GetKeyName(), this.Resolver.GetPendingResult()));
            emitter = new MethodEmitter(this.firstItem.Key);
            emitter.Host = this.firstItem;
            items.Add(new Ast.ListItem(emitter));
            base.CollectItems(options, argument, ref items);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void CopyNode(CloneContext context, Expression2 target)
        {
            OrderedCollectionNode copy = (OrderedCollectionNode)target;
            // Both reporters are cloned unconditionally, so both must be set on any node that is
            // copied.
            copy.firstItem = (Diagnostics.Reporting.ErrorReporter)this.firstItem.Clone(context);
            copy.lastItem = (Diagnostics.Reporting.ErrorReporter)this.lastItem.Clone(context);
            base.CopyNode(context, copy);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override string GetName()
        {
            return StringTable.Get(203656);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override object Accept(NodeVisitor visitor)
        {
            return visitor.Visit(this);
        }
    }
}
