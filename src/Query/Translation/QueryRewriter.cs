/*
 * Compiles the block-scoped resource statement for the console: QueryRewriter is the statement
 * node, with its body in Inner and its acquisition in a ScopedRewriter. EmitScope must run before
 * generation. It either resolves a bare expression into a temporary, or checks a declared variable
 * and expands the extra declarators into nested QueryRewriters. Resolution leaves a release node
 * on the ScopedRewriter. During generation, EmitPrologue generates the acquisition, EmitBody
 * generates Inner, and EmitEntry emits the release node. The active flag marks nested rewriters
 * whose release node has already been built.
 */
namespace Query.Translation {
    using System.Runtime.CompilerServices;
    using App.Traversal;
    using App.Visitors;
    using Ast;
    using BinaryNodes;
    using BindingSupport;
    using CallResolution;
    using CodeModel;
    using Compilation;
    using Context;
    using Data.Options;
    using Descriptors;
    using ModelTypes;
    using Diagnostics;
    using ExpressionRewriting;
    using Messages;
    using Rewriting;
    using ScopeEmission;
    using TreeModel;
    using ExpressionModel;
    using Visitation;
    using FlowAnalysis;
    using Weaving.Trees;
    using Wrappers;
    using ILWriting;
    using TreeCloning;
    using OperationBindingFlags;
    using Generics;
    using TargetTypeConversions;
    using Indexing;
    
    public partial class QueryRewriter : ScopeEmitter {
        
        /// <summary>
        /// Owns the acquisition and the release node for this statement. CopyTo clones it so
        /// that copies never share it.
        /// </summary>
        private ScopedRewriter rewriter;
        
        /// <summary>
        /// Returns the bound expression only for the bare-expression form. When a variable is
        /// declared, Target2 is non-null and the result is null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Expression2 Target3() {
            if ((this.rewriter.Target2() != null)) {
                return null;
            }
            return this.rewriter.Binding();
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public BindingGroup Rewriter() {
            return this.rewriter;
        }
        
        /// <summary>
        /// Generation goes through the base guarded-body emission, which calls the EmitPrologue,
        /// EmitBody and EmitEntry overrides below.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void VisitNode(ILWriter a) {
            EmitGuardedBody(a);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void EmitPrologue(ILWriter a) {
            // The acquisition is generated before the base prologue runs.
            this.rewriter.Generate(a);
            base.EmitPrologue(a);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void EmitBody(ILWriter a) {
            Inner.Generate(a);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void EmitEntry(ILWriter a) {
            // Uses the release node built during EmitScope. Calling this before EmitScope has run
            // would find no release node on the rewriter.
            this.rewriter.EmitRelease(a);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool TryRelease(CanHandleContext a) {
            // The rewriter's flow check runs for its side effects. Only the body's result decides
            // what this method returns.
            this.rewriter.Match(a);
            return Inner.Match(a);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Reachability.ExpressionNode VisitNode(Reachability.ExpressionNode a) {
            // The acquisition is transformed before the base node visit.
            this.rewriter.Transform(a);
            return base.VisitNode(a);
        }
        
        /// <summary>
        /// Resolves the acquisition inside an initializer option scope. That scope is disposed in
        /// the finally block, so it also closes on the early false return, and always before the
        /// body is resolved by base.EmitScope.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool EmitScope(EmitContext a) {
            GenericParamRef variable = null;
            bool wasLocked = false;
            OptionSet.FlagScope scope = a.Set(OptionSet.OptionFlags.InitializerScope);
            try {
                // A declared variable exists, so this is the declaration form rather than a bare
                // expression.
                if ((this.rewriter.Target2() != null)) {
                    if (this.rewriter.IsActive3()) {
                        // Nested rewriters made by ExpandChildren already carry a release node, so
                        // they only bind their initializer.
                        this.rewriter.RewriteChildren(a);
                    }
                    else {
                        if (!this.rewriter.CanApply(a)) {
                            return false;
                        }
                        if ((this.rewriter.Children() != null)) {
                            // Extra declarators become nested statements wrapped around the
                            // current body. For example, with two declarators x and y and body B,
                            // Inner becomes Q(x, Q(y, B)).
                            this.Inner = this.rewriter.ExpandChildren(a, this.Inner);
                        }
                    }
                }
                else {
                    // Bare-expression form. If the expression resolves to a GenericParamRef, that
                    // reference is locked while the body is resolved, and its previous lock state
                    // is restored afterwards.
                    variable = this.rewriter.ResolveTarget(a) as GenericParamRef;
                    if ((variable != null)) {
                        wasLocked = variable.IsLocked();
                        variable.SetLocked(true);
                    }
                }
            }
            finally {
                scope.Dispose();
            }
            bool preRetVal = base.EmitScope(a);
            if ((variable != null)) {
                variable.SetLocked(wasLocked);
            }
            return preRetVal;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void CopyTo(CloneContext a, CodeNode b) {
            // b must be a QueryRewriter, or the cast throws. The rewriter and the body are both
            // cloned into it.
            QueryRewriter target = ((QueryRewriter)(b));
            target.rewriter = ((ScopedRewriter)(this.rewriter.Clone(a)));
            target.Inner = this.Inner.Clone(a);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override object Accept(NodeVisitor a) {
            return a.Visit(this);
        }
        
        /// <summary>
        /// Holds the acquired binding and builds the code that releases it, either for a declared
        /// variable or for a temporary created for a bare expression.
        /// </summary>
        public class ScopedRewriter : BindingGroup {
            
            /// <summary>
            /// Set by ResolveMember or ExpandChildren and emitted by EmitRelease.
            /// </summary>
            private CodeNode releaseNode;
            
            /// <summary>
            /// True only for rewriters created by ExpandChildren.
            /// </summary>
            private bool active;
            
            [MethodImpl(MethodImplOptions.NoInlining)]
            public ScopedRewriter(Syntax.ExpressionNode a, BindingNodes.BindingNode b) : 
                    base(a, b) {
            }
            
            public ScopedRewriter(BindingNodes.BindingNode a, SourceLocation b) : 
                    base(null, a) {
                this.Target = b;
            }
            
            [MethodImpl(MethodImplOptions.NoInlining)]
            public bool IsActive3() {
                return this.active;
            }
            
            [MethodImpl(MethodImplOptions.NoInlining)]
            private void SetActive(bool a) {
                this.active = a;
            }
            
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void EmitRelease(ILWriter a) {
                this.releaseNode.Generate(a);
            }
            
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override bool CanApply(EmitContext a) {
                // A nested rewriter was already set up by its parent, so it is accepted without
                // further processing.
                if (this.IsActive3()) {
                    return true;
                }
                return this.TryProcess(a, false);
            }
            
            [MethodImpl(MethodImplOptions.NoInlining)]
            public Expression2 ResolveTarget(EmitContext a) {
                // A null result means resolution failed. In that case no temporary is created and
                // null is returned.
                Expression2 preRetVal = this.Binding().Resolve(a);
                if ((preRetVal == null)) {
                    return null;
                }
                // Creates a temporary of the resolved type to hold the value. ResolveMember then
                // binds the value into it through Target2.
                this.target = BindingNodes.BindingNode.FromType(preRetVal.Type, a.Reference, this.Target, false);
                this.Binding(this.ResolveMember(a, this.Target2(), preRetVal));
                return preRetVal;
            }
            
            [MethodImpl(MethodImplOptions.NoInlining)]
            protected override Expression2 ResolveMember(EmitContext a, BindingNodes.BindingNode b, Expression2 c) {
                NodeList arguments;
                BindingNodes.BindingNode temporary;
                // Dynamic-typed bindings are first converted to the release type. A temporary of
                // the converted type is created, and the release node targets that temporary
                // instead of b.
                if ((b.Type.TypeCode() == FieldDescriptor.FieldTypeCode.Dynamic)) {
                    c = c.Resolve(a);
                    if ((c == null)) {
                        return null;
                    }
                    arguments = new NodeList(1);
                    arguments.Add(new ListItem(c));
                    c = new ResultBuilder(a.GetSelection().ReleaseType, LookupFlags.None, arguments, c.GetLocation()).Resolve(a);
                    if ((c == null)) {
                        return null;
                    }
                    temporary = BindingNodes.BindingNode.FromType(c.Type, a.Reference, this.Target, false);
                    this.releaseNode = this.CreateContext(a, temporary);
                    this.releaseNode.CanApply(a);
                    // The converted value is assigned into the temporary, and the base resolution
                    // is applied to that assignment.
                    return base.ResolveMember(a, b, new IndexNode(temporary.CreateReference(a, this.Target), c, this.Target));
                }
                // Only the statement's own binding is checked and gets a release node. Other
                // bindings fall through unchanged.
                if ((b == this.Target2())) {
                    this.EmitCheck(a, b, c);
                    this.releaseNode = this.CreateContext(a, b);
                    this.releaseNode.CanApply(a);
                }
                return base.ResolveMember(a, b, c);
            }
            
            [MethodImpl(MethodImplOptions.NoInlining)]
            protected virtual void EmitCheck(EmitContext a, BindingNodes.BindingNode b, Expression2 c) {
                TypeInfo type = b.Type;
                // The type is accepted if any check passes: it has the Disposable type code, it
                // converts to the release type, it is nullable, or it is TypeDescriptor.Septenary.
                if ((type.TypeCode() == FieldDescriptor.FieldTypeCode.Disposable)) {
                    return;
                }
                if (IsReleasable(a, type)) {
                    return;
                }
                if (type.IsNullable()) {
                    return;
                }
                if ((type == TypeDescriptor.Septenary)) {
                    return;
                }
                a.GetSiblingCursor().MarkRelated(type);
                // The error is placed at the parent's location when there is a parent, and
                // otherwise at the initializer's location.
                SourceLocation location = ((this.parent != null) ? this.parent.GetLocation() : c.GetLocation());
                a.GetSiblingCursor().ReportError(1674, location, StringTable.Get(194538), type.GetName());
            }
            
            [MethodImpl(MethodImplOptions.NoInlining)]
            private static bool IsReleasable(object a, object b) {
                // a must be usable as an OptionSet, since it is cast directly. Tree nodes are
                // matched by expression lookup, and other types by assignability to the release
                // type.
                FieldDescriptor releaseType = ((OptionSet)(a)).GetSelection().ReleaseType;
                TreeNode typedParam = b as TreeNode;
                if ((typedParam != null)) {
                    return (ExpressionBuilder.ResolveMatch(null, typedParam, releaseType) != null);
                }
                return ((TypeInfo)(b)).IsAssignableTo(releaseType, false);
            }
            
            [MethodImpl(MethodImplOptions.NoInlining)]
            protected virtual CodeNode CreateContext(EmitContext a, BindingNodes.BindingNode b) {
                Expression2 reference = b.CreateReference(a, b.GetPosition());
                TypeInfo type = b.Type;
                SourceLocation location = b.GetPosition();
                FieldDescriptor releaseType = a.GetSelection().ReleaseType;
                // Builds a built-in call on the release type, with the variable reference as its
                // instance.
                MethodGroups.ExpressionNode call = MethodGroups.ExpressionNode.CreateBuiltin(a.GetCursor().GetOwner().Registry.Lookup(location), releaseType, location);
                // For nullable types, the reference is first passed through a CallResolver over
                // the release type before being used as the instance.
                call.Instance = (type.IsNullable() ? new CallResolver(new PassthroughNode(releaseType, location), reference, location).Resolve(a) : reference);
                CodeNode preRetVal = new ValueWrapper(new Bindings.BindingNode(call, null), SourceLocation.None);
                // Reference types and nullable types can hold null, so the release call is placed
                // under an inequality test on the reference. Non-nullable value types get the call
                // without a test.
                if ((!TypeInfo.IsValueType(type) || type.IsNullable())) {
                    preRetVal = new BinaryCodeNode(new BinaryExpression(BinaryExpression.BinaryOperator.Inequality, reference, new DiagnosticWriter(location)), preRetVal, preRetVal.Target);
                }
                return preRetVal;
            }
            
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void RewriteChildren(EmitContext a) {
                // Binds the initializer through the base resolution only. The type check and
                // release-node creation in this class's ResolveMember are skipped, because
                // ExpandChildren already did that work.
                this.Binding(base.ResolveMember(a, this.Target2(), this.Binding()));
            }
            
            [MethodImpl(MethodImplOptions.NoInlining)]
            public CodeNode ExpandChildren(EmitContext a, CodeNode b) {
                int index;
                // Walks the children from last to first so that each new QueryRewriter wraps the
                // previous one. As a result, the first child ends up outermost and is released
                // last.
                index = (this.children.Count - 1);
                for (
                ; (index >= 0); 
                ) {
                    Weaving.Trees.BinaryNode child = this.children[index];
                    ScopedRewriter nested = new ScopedRewriter(child.GetLeft(), child.GetLeft().GetPosition());
                    nested.Binding(child.GetRight());
                    nested.SetActive(true);
                    // The release node is built by this parent rewriter for the child's declared
                    // variable, and it is checked right away.
                    nested.releaseNode = this.CreateContext(a, child.GetLeft());
                    nested.releaseNode.CanApply(a);
                    b = new QueryRewriter(nested, b, child.GetLeft().GetPosition());
                    index--;
                }
                // Clearing the children means the expansion happens only once. A later EmitScope
                // on this statement finds no children to expand.
                this.children = null;
                return b;
            }
            
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override object Accept(NodeVisitor a) {
                return a.Visit(this);
            }
        }
    }
}
