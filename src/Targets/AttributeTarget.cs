/*
 * The outermost block of a member body: it holds the member's parameter list and the
 * compilation (or resolver) it belongs to, is attached to the host that emits it, and keeps the
 * nodes that wait for that host before they can be finished.
 */
using System.Collections.Generic;
using App.Tree;

namespace Targets
{
    public class AttributeTarget : Hosting.EmitterHost
    {
        private readonly object compilation;
        private object host;
        private object hostOwner;
        private List<object> pending;
        /// <summary>
        /// The block's `this` local, null when the member has none.
        /// </summary>
        private BindingNodes.BindingNode thisVariable;
        /// <summary>
        /// Child blocks that use `this`.
        /// </summary>
        private List<LayoutNode> thisUsers;

        /// <summary>
        /// Diagnostics go where the compilation's (or resolver's) member sends them.
        /// </summary>
        public AttributeTarget(object compilation, Signatures.MethodSignature parameters, global::Context.SourceLocation location, LayoutNode.NodeFlags flags)
            : base(null, parameters, location, flags)
        {
            this.compilation = compilation;
            MemberModel.CacheBackend member = compilation as MemberModel.CacheBackend;
            if (member == null && compilation is MemberContexts.VisitContext)
            {
                member = ((MemberContexts.VisitContext)compilation).GetStringTable();
            }
            if (member != null)
            {
                reporter = member.FindDiagnosticSink();
            }
        }

        public object GetCompilation()
        {
            return compilation;
        }

        /// <summary>
        /// Resolves the body's statements for the member being compiled. The body of a struct's
        /// instance constructor first gets its `this` variable, which must be assigned before it
        /// is read.
        /// </summary>
        public bool Resolve(Visitation.EmitContext context, Generated.Emit.IMethodData owner)
        {
            AttributeModel.BindingOptions constructor = context.Inner as AttributeModel.BindingOptions;
            if (thisVariable == null && constructor != null && !constructor.IsStatic() && constructor.ContainingType.Parent != null && constructor.ContainingType.Parent.IsStruct())
            {
                thisVariable = BindingNodes.BindingNode.Create(constructor.ContainingType.Parent, this, constructor.GetLocation(), true);
                thisVariable.PrepareAnalysis(context);
            }
            return CanApply(context);
        }

        /// <summary>
        /// Writes the body's IL.
        /// </summary>
        public void Emit(ILWriting.ILWriter writer)
        {
            Generate(writer);
        }

        public BindingNodes.BindingNode GetParent()
        {
            return thisVariable;
        }

        /// <summary>
        /// Records that a child block uses `this`.
        /// </summary>
        public void Attach(LayoutNode block)
        {
            if (thisUsers == null)
            {
                thisUsers = new List<LayoutNode>();
            }
            thisUsers.Add(block);
        }

        /// <summary>
        /// Adds a built node under its header node (or under the body itself without one).
        /// </summary>
        public void AddUnderHeader(CodeModel.CodeNode node, LayoutNode header)
        {
            (header ?? this).GetChildren().Add(node);
        }

        /// <summary>
        /// True when the body contains yield, so the member is an iterator: a yield statement marks
        /// the body's state modified when it is read.
        /// </summary>
        public bool IsIterator()
        {
            return IsModified();
        }

        /// <summary>
        /// Records the host that emits the body and the member it emits it for.
        /// </summary>
        public void Attach(object host, object owner)
        {
            this.host = host;
            hostOwner = owner;
        }

        /// <summary>
        /// Keeps a node that must be finished once the body is attached.
        /// </summary>
        public void AddPending(object node)
        {
            if (pending == null)
            {
                pending = new List<object>();
            }
            pending.Add(node);
        }
    }
}
