/*
 * Holds the default behaviour for walking code-model nodes, so a subclass overrides only the Visit
 * overloads for the node kinds it cares about. Seven handlers recurse: three pass the node to
 * VisitChildren, which calls Accept on each item from GetChildren, and four pass it to
 * VisitMembers, which does the same for each item from GetMembers. Every other void handler stops
 * at its node, and every object-returning handler yields null without descending. The same visitor
 * instance is handed down at each step, so fields a subclass keeps are shared across the whole
 * walk. Building any subclass first runs Startup.Initializer.Initialize.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace App.Visitors
{
    /// <summary>
    /// Abstract with only a protected constructor, so it is used only through subclasses. Each
    /// Visit overload is chosen at compile time from the argument's static type, not its run-time
    /// type. A caller holding a node through a base-typed reference therefore reaches the overload
    /// for that static type, even when a more specific overload exists for the object's real type.
    /// </summary>
    public abstract class NodeVisitor
    {
        /// <summary>
        /// Left empty, so a CacheBackend is neither inspected nor descended into unless a subclass
        /// overrides this. The NoInlining flag appears on every member except the two static flags
        /// at the end. It makes the JIT keep each method as a real call instead of folding its body
        /// into the caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void Visit(global::MemberModel.CacheBackend node)
        {
        }

        /// <summary>
        /// Private, so a subclass cannot call it directly. It runs only through the base bodies of
        /// the three handlers that use it. An override of one of those handlers that does not call
        /// base skips this descent for that node kind.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void VisitChildren(global::TypeContainers.ArrayType node)
        {
            // The sequence from GetChildren is cast explicitly. If it does not implement
            // IEnumerable<ArrayType>, the cast throws InvalidCastException before any child is
            // visited. An empty sequence makes the loop do nothing, and a null node or a null
            // sequence throws NullReferenceException.
            foreach (global::TypeContainers.ArrayType child in (IEnumerable<global::TypeContainers.ArrayType>)node.GetChildren())
            {
                // Each child receives this same visitor, so subclass overrides and fields carry
                // into the subtree. One child's Accept returns before the next child's starts, in
                // the order the sequence yields them. Nothing records nodes already seen, so a
                // child yielded twice is visited twice.
                child.Accept(this);
            }
        }

        /// <summary>
        /// Same shape as VisitChildren but over GetMembers, and also private. No cast is applied to
        /// the sequence itself. The foreach loop's declared element type still makes C# convert
        /// each item to CacheBackend, and that conversion throws on an item that cannot convert.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void VisitMembers(global::Emit.Generated.ProxyTypeBase node)
        {
            foreach (global::MemberModel.CacheBackend member in node.GetMembers())
            {
                // Members are handled one at a time in GetMembers order. An exception from any
                // member's Accept ends the loop, so later members are never visited.
                member.Accept(this);
            }
        }

        /// <summary>
        /// Passing node to VisitChildren needs EmitContext to convert to ArrayType. The descent
        /// happens only in this base body, so an override that wants its own work and the children
        /// as well should call base.Visit(node).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void Visit(global::ModuleCompilation.EmitContext node)
        {
            VisitChildren(node);
        }

        /// <summary>
        /// Empty, like every void handler that calls neither VisitChildren nor VisitMembers: the
        /// walk stops at this node by default.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void Visit(global::TypeReferenceEmit.TypeReferenceEmitter node)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void Visit(global::FallbackEmit.FallbackEmitter node)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void Visit(global::LocalEmit.LocalSignatureEmitter node)
        {
        }

        /// <summary>
        /// One of the three VisitChildren entry points, along with EmitContext and ResourceNode.
        /// All three follow the same rule: overriding without calling base drops the child walk.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void Visit(global::Hosting.BindingScope node)
        {
            VisitChildren(node);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void Visit(global::DocumentTree.ResourceNode node)
        {
            VisitChildren(node);
        }

        /// <summary>
        /// First of the four handlers that walk members. The others take PInvokeMethod,
        /// InterfaceTypeDefinition and ProxyType, and all four need their node to convert to
        /// ProxyTypeBase for the call to VisitMembers.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void Visit(global::Reporting.ReportSink node)
        {
            VisitMembers(node);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void Visit(global::NativeInterop.PInvokeMethod node)
        {
            VisitMembers(node);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void Visit(global::InterfaceModel.InterfaceTypeDefinition node)
        {
            VisitMembers(node);
        }

        /// <summary>
        /// Empty, unlike the ProxyType handler just below, which walks members. A
        /// SecuredProxyType's members are reached only if a subclass adds that descent itself.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void Visit(global::Generated.Proxies.SecuredProxyType node)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void Visit(global::Emission.ProxyType node)
        {
            VisitMembers(node);
        }

        /// <summary>
        /// A RecordDefinition is treated as a leaf, so any members it holds are not visited by
        /// default.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void Visit(global::RecordModel.RecordDefinition node)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void Visit(global::DynamicEmit.ProxyTypeEmitter node)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void Visit(global::AttributeRecords.AccessorMethod node)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void Visit(global::Metadata.Descriptors.ElementDescriptor node)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void Visit(global::DSvpcJoWOVZRIasehkH.EmitHelper node)
        {
        }

        /// <summary>
        /// MethodBody is a leaf here as well. A subclass that needs what lies below a body must
        /// walk it itself from an override.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void Visit(global::GeneratedMethods.MethodBody node)
        {
        }

        /// <summary>
        /// Takes Identifiers.IdentifierNode and returns nothing. A separate object-returning
        /// overload further down takes Syntax.Identifiers.IdentifierNode, and the namespace alone
        /// tells the two apart.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void Visit(global::Identifiers.IdentifierNode node)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void Visit(global::AttributeModel.BindingOptions node)
        {
        }

        /// <summary>
        /// The overloads differ only by parameter type. Handling a new node kind means adding
        /// another overload, and an argument that converts equally well to two of these parameter
        /// types can make a call ambiguous at compile time.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void Visit(global::App.Model.ModelNode node)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void Visit(global::Matching.MatchRecord node)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void Visit(global::Buffers.WindowBuffer node)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void Visit(global::EnumMemberDeclarations.ProxyBuilder node)
        {
        }

        /// <summary>
        /// First of the object-returning handlers. Unlike the void ones, none of these descends
        /// into anything, so a subclass that computes results over a subtree must do its own
        /// walking. The default null means no result, so code that reads the return value has to
        /// allow for null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object Visit(global::CodeModel.CodeNode node)
        {
            return null;
        }

        /// <summary>
        /// Returns null without touching node, so a null argument passes through without error
        /// here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object Visit(global::App.Traversal.BindingGroup node)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object Visit(global::BoundEntries.BoundEntry node)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object Visit(global::NoOpNodes.NoOpCodeNode node)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object Visit(global::Emit.Operands.Nulls.NullOperand node)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object Visit(global::Constants.OperandBase node)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object Visit(global::Emit.Operands.Identity.IdentityOperand node)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object Visit(global::BinaryNodes.BinaryCodeNode node)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object Visit(global::App.Rewriting.BranchRewriter node)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object Visit(global::App.Conditions.ConditionRewriter node)
        {
            return null;
        }

        /// <summary>
        /// A ForStatement is a leaf by default: no loop parts are visited, and the result is null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object Visit(global::ForStatements.ForStatement node)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object Visit(global::Wrappers.ValueWrapper node)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object Visit(global::Delegates.DelegateBox node)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object Visit(global::ReturnStatements.EmitterBlockBase node)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object Visit(global::TypedValues.TypedValue node)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object Visit(global::Scopes.ScopeEntry node)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object Visit(global::LabelRewriting.LabelStatement node)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object Visit(global::NameReferences.NameReference node)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object Visit(global::UnaryExpressions.UnaryExpression node)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object Visit(global::StatementNodes.StatementNode node)
        {
            return null;
        }

        /// <summary>
        /// The two emitter handlers here return null like the rest. An override may return a value
        /// of any type, because the declared return type is object.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object Visit(global::Weaving.Emitters.Branching.BranchEmitter node)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object Visit(global::Weaving.Emitters.Fields.FieldEmitter node)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object Visit(global::App.Tree.LayoutNode node)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object Visit(global::Emitting.IEmitState node)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object Visit(global::Statements.CompositeStatement node)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object Visit(global::Guards.GuardNode node)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object Visit(global::Nodes.Sequence.SequenceNode node)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object Visit(global::App.Scoping.ScopedDelegate node)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object Visit(global::App.Retrying.RetryingScopedDelegate node)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object Visit(global::Parameters.ParameterBinding node)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object Visit(global::IlEmit.EmitNode node)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object Visit(global::CodeRewriting.MethodRewriter node)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object Visit(global::Query.Translation.QueryRewriter node)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object Visit(global::CallSites.CallSite node)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object Visit(global::Assignments.AssignmentNode node)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object Visit(global::Returns.ReturnNode node)
        {
            return null;
        }

        /// <summary>
        /// All object handlers return object, so a value type returned by an override is boxed. A
        /// caller then needs a cast to get it back.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object Visit(global::ExpressionModel.Expression2 node)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object Visit(global::ConditionalNodes.ConditionalNode node)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object Visit(global::Weaving.Trees.BinaryNode node)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object Visit(global::Arguments.ArgumentBinding node)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object Visit(global::Dynamic.Conversion.ValueNode node)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object Visit(global::CallTargets.CallTarget node)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object Visit(global::Resolvers.ScopedResolver node)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object Visit(global::App.Dynamic.Reducers.TypeResolver node)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object Visit(global::UnaryNodes.UnaryNode node)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object Visit(global::IncrementOperators.NumericNode node)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object Visit(global::ArgumentNodes.ArgumentNode node)
        {
            return null;
        }

        /// <summary>
        /// Calls.CallNode differs from CallNodes.CallNode handled further down. The global:: prefix
        /// makes each name resolve from the root namespace, so neither is looked up under
        /// namespaces nested in App.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object Visit(global::Calls.CallNode node)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object Visit(global::Expressions.Boxing.BoxingRewriter node)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object Visit(global::CallResolution.CallResolver node)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object Visit(global::Text.Rewriting.BlockRewriter node)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object Visit(global::DefaultValueExpressions.ChainedResolver node)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object Visit(global::Casts.CastNode node)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object Visit(global::ExpressionRewriting.BinaryExpression node)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object Visit(global::CallExpressions.CallExpression node)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object Visit(global::Invocations.InvocationNode node)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object Visit(global::BindingNodes.BindingNode node)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object Visit(global::CodeWrapping.CallEmitter node)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object Visit(global::Syntax.Initializers.ListInitializerNode node)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object Visit(global::InitializedCreations.TreeRewriter node)
        {
            return null;
        }

        /// <summary>
        /// Separate from the Calls.CallNode overload above. An override of one has no effect on
        /// nodes whose static type is the other.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object Visit(global::CallNodes.CallNode node)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object Visit(global::App.Symbols.BoundSymbol node)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object Visit(global::Lambdas.LambdaNode node)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object Visit(global::ParameterArrays.ParameterArraySource node)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object Visit(global::ArgumentWrappers.ArgumentWrapper node)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object Visit(global::Typing.TypedNode node)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object Visit(global::Conversions.ConversionNode node)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object Visit(global::MemberAccess.MemberAccessNode node)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object Visit(global::App.Lookup.ProxyNode node)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object Visit(global::Emit.Expressions.ExpressionEmitter node)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object Visit(global::CodeGen.Nodes.EmitNode node)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object Visit(global::Indexing.IndexNode node)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object Visit(global::Arithmetic.ArithmeticNode node)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object Visit(global::Rewriting.PassthroughNode node)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object Visit(global::Binding.MemberBinder node)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object Visit(global::Codegen.MethodEmitter node)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object Visit(global::Naming.NamedReference node)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object Visit(global::Blocks.CompiledBlock node)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object Visit(global::Compiler.Resolution.ResolverNode node)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object Visit(global::Expressions.Defaults.DefaultNodeBuilder node)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object Visit(global::Syntax.Loops.LoopNode node)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object Visit(global::Syntax.Checks.TypeMismatchNode node)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object Visit(global::Collections.Nodes.CollectionNode node)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object Visit(global::Syntax.Statements.BlockNode node)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object Visit(global::Syntax.Literals.ExpressionNode node)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object Visit(global::Collections.Ordered.OrderedCollectionNode node)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object Visit(global::Syntax.Nodes.ReferenceNode node)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object Visit(global::Syntax.Values.LiteralNode node)
        {
            return null;
        }

        /// <summary>
        /// Object-returning counterpart for Syntax.Identifiers.IdentifierNode. It is distinct from
        /// the void handler for Identifiers.IdentifierNode, so overriding one leaves the other at
        /// its default.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object Visit(global::Syntax.Identifiers.IdentifierNode node)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object Visit(global::Syntax.Integers.IntegerLiteralNode node)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object Visit(global::Syntax.Qualified.QualifiedIdentifierNode node)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object Visit(global::Throws.ThrowNode node)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object Visit(global::Switches.SwitchNode node)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object Visit(global::Tuples.TupleNode node)
        {
            return null;
        }

        /// <summary>
        /// Last handler. Like every object overload, it returns null until a subclass overrides it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object Visit(global::ConstantNodes.ConstantNode node)
        {
            return null;
        }

        /// <summary>
        /// Protected, so it runs only as part of constructing a subclass. It runs before the
        /// subclass constructor body.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected NodeVisitor()
        {
            // Runs on every construction, so creating several visitors calls Initialize several
            // times. An exception thrown here ends construction, and no visitor instance is
            // produced.
            global::Startup.Initializer.Initialize();
        }

        /// <summary>
        /// Constant true, reading no state. Being static, it needs no instance, so calling it never
        /// runs the constructor or Initialize.
        /// </summary>
        internal static bool IsEnabled()
        {
            return true;
        }

        /// <summary>
        /// Constant false, the counterpart of IsEnabled. Code that branches on it always takes the
        /// enabled path.
        /// </summary>
        internal static bool IsDisabled()
        {
            return false;
        }
    }
}
