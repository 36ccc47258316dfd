/*
 * Checks and emits a declaration that binds a primary target, and optionally further BinaryNode
 * pairs, to initializers. TryProcess works out the type once. If the target is not inferred and
 * the parent is a ChildWalker whose Walk fails, it rejects bad targets, reduces the initializer
 * and takes the parent's type; otherwise it asks ResolveChild. The type is then given to the
 * target and to every child's left side, and each is either given a static accessor or resolved in
 * the usual way. Each initializer is rewritten through ResolveMember, and EmitBody later writes
 * what TryProcess left, so TryProcess must run first.
 */
using System.Collections.Generic;
using App.Visitors;
using AttributeRecords;
using CodeModel;
using Data.Options;
using ModelTypes;
using ILWriting;
using HoistedLocals;
using DynamicEmit;
using MemberNames;
using Emit.Generated;
using RefExpressions;
using TreeCloning;
using Messages;
using MethodBodyRewriting;
using Checksums;
using Rewriting;
using Targets;
using ExpressionModel;
using Visitation;
using FlowAnalysis;
using StatementExpressions;
using Indexing;
using BindingNodes;
using Weaving.Trees;

namespace App.Traversal
{
    public class BindingGroup : CodeNode
    {
        // Fields
        private Expression2 binding;
        protected Syntax.ExpressionNode parent;
        protected BindingNode target;
        /// <summary>
        /// Extra bindings: the left side is a BindingNode and the right side is its initializer or
        /// null. The list stays null until AddChild is called, and the walker path sets it back to
        /// null after reporting an error.
        /// </summary>
        protected List<BinaryNode> children;
        /// <summary>
        /// Cached result of type resolution. Once it is non-null, later TryProcess calls skip the
        /// type block and only redo the resolve and initializer steps.
        /// Descriptors.TypeDescriptor.Septenary is stored when reduction yields null, and it
        /// suppresses Resolve on the target and children.
        /// </summary>
        private TypeInfo resolvedType;

        public BindingGroup(Syntax.ExpressionNode parent, BindingNode target)
        {
            this.parent = parent;
            this.target = target;
            if (target != null)
            {
                Target = target.GetPosition();
            }
        }

        // Methods
        public List<BinaryNode> Children()
        {
            return this.children;
        }

        public Expression2 Binding()
        {
            return this.binding;
        }

        public void Binding(Expression2 value)
        {
            this.binding = value;
        }

        public Syntax.ExpressionNode Parent()
        {
            return this.parent;
        }

        public BindingNode Target2()
        {
            return this.target;
        }

        /// <summary>
        /// Creates the list lazily, so null keeps meaning "no children", which every other method
        /// checks.
        /// </summary>
        public void AddChild(BinaryNode child)
        {
            if (this.children == null)
            {
                this.children = new List<BinaryNode>();
            }
            this.children.Add(child);
        }

        /// <summary>
        /// Does nothing once any error has been reported. Otherwise it adds a public static
        /// AccessorMethod, named and positioned after the node, to the module's proxy type, defines
        /// its members, points the node's command at it and marks the node resolved.
        /// </summary>
        private static void DefineAccessor(object context, object node)
        {
            OptionSet options = (OptionSet)context;
            BindingNode bindingNode = (BindingNode)node;
            if (options.GetSiblingCursor().GetErrorCount() != 0)
            {
                return;
            }
            ProxyTypeBase proxyType = options.GetStringTable().ModuleRegistry.GetProxyType();
            AccessorMethod accessor = new AccessorMethod(
                proxyType,
                new PassthroughNode(bindingNode.Type, bindingNode.GetPosition()),
                global::ModifierFlags.ModifierFlags.PUBLIC | global::ModifierFlags.ModifierFlags.STATIC,
                new CacheOptions(bindingNode.GetName(), bindingNode.GetPosition()),
                null);
            proxyType.AddMember(accessor);
            accessor.DefineMembers();
            bindingNode.SetCommand(new EmitCommand(accessor));
            bindingNode.MarkResolved();
        }

        /// <summary>
        /// Always processes the child initializers as well.
        /// </summary>
        public override bool CanApply(EmitContext context)
        {
            return this.TryProcess(context, true);
        }

        /// <summary>
        /// Returns false on errors that stop processing. If resolveChildren is false, children are
        /// still typed and resolved, but their initializers are left as they are.
        /// </summary>
        public bool TryProcess(EmitContext context, bool resolveChildren)
        {
            if (this.resolvedType == null && !this.target.IsInferred())
            {
                // The rejection checks below run only when the parent is a ChildWalker and its
                // Walk fails.
                ChildWalker walker = this.parent as ChildWalker;
                if (walker != null && !walker.Walk(context))
                {
                    // The warning depends on the warning level, but the checks after it run at
                    // every level.
                    if ((int)context.GetCursor().GetScope().GetSettings().WarningLevel < 3)
                    {
                        context.GetSiblingCursor().AddWarning(context.GetCursor().GetScope(), Target, StringTable.GetString(188826));
                    }
                    if (this.target.IsConstant())
                    {
                        context.GetSiblingCursor().AddError(821, Target, StringTable.GetString(188892));
                        return false;
                    }
                    if (this.target.IsTyped())
                    {
                        context.GetSiblingCursor().AddError(822, Target, StringTable.GetString(189022));
                        return false;
                    }
                    if (this.Binding() == null)
                    {
                        context.GetSiblingCursor().AddError(818, Target, StringTable.GetString(189136));
                        return false;
                    }
                    // Extra children are reported and dropped, and processing goes on with the
                    // primary binding alone.
                    if (this.children != null)
                    {
                        context.GetSiblingCursor().AddError(819, Target, StringTable.GetString(189286));
                        this.children = null;
                    }
                    // Reduce may give null. In that case the type becomes Septenary instead of the
                    // parent's type, and the later Resolve calls are skipped.
                    this.Binding(this.Binding().Reduce(context));
                    if (this.Binding() != null)
                    {
                        walker.Bind(context, this.Binding());
                        this.resolvedType = this.parent.Type;
                    }
                    else
                    {
                        this.resolvedType = Descriptors.TypeDescriptor.Septenary;
                    }
                }
                // Also reached after the walker path if the parent's Type was null, so
                // ResolveChild gets a second chance; a null result there fails.
                if (this.resolvedType == null)
                {
                    this.resolvedType = this.ResolveChild(context);
                    if (this.resolvedType == null)
                    {
                        return false;
                    }
                    // For typed targets an inaccessible type is reported, but processing still
                    // continues.
                    if (this.target.IsTyped() && !this.resolvedType.IsAccessible())
                    {
                        ProxyTypeEmitter.ReportField(this.resolvedType, Target, context.GetSiblingCursor());
                    }
                }
                if (this.resolvedType.RequiresCheck())
                {
                    ChecksumCalculator.Check(Target, this.target.GetName(), this.resolvedType, context.GetSiblingCursor());
                }
                this.target.Type = this.resolvedType;
            }

            // Computed on every call. It needs strict settings and an AttributeTarget reference,
            // and it decides for the target and all children whether they get accessors or an
            // ordinary Resolve.
            bool defineAccessors = context.GetCursor().GetScope().GetSettings().Strict && context.Reference is AttributeTarget;
            if (defineAccessors)
            {
                DefineAccessor(context, this.target);
            }
            else if ((object)this.resolvedType != (object)Descriptors.TypeDescriptor.Septenary)
            {
                this.target.Resolve(context);
            }

            if (this.binding != null)
            {
                // By-ref targets need a ByRefType initializer, and a ByRefType initializer needs a
                // by-ref target. Errors 8172 and 8171 stop processing; 8177 and 8176 are recorded,
                // but processing continues.
                if (this.target.IsByRef())
                {
                    if (!(this.binding is ByRefType))
                    {
                        context.GetSiblingCursor().AddFormattedError(8172, Target, StringTable.GetString(189454), this.target.GetName());
                        return false;
                    }
                    if (context.Node is MethodBodyEmitter)
                    {
                        context.GetSiblingCursor().AddError(8177, Target, StringTable.GetString(189578));
                    }
                    else if (context.AsTargetNode() != null)
                    {
                        context.GetSiblingCursor().AddError(8176, Target, StringTable.GetString(189676));
                    }
                }
                else if (this.binding is ByRefType)
                {
                    context.GetSiblingCursor().AddFormattedError(8171, Target, StringTable.GetString(189766), this.target.GetName());
                    return false;
                }
                // The raw initializer is replaced by the node ResolveMember builds; EmitBody later
                // emits this replacement.
                this.binding = this.ResolveMember(context, this.target, this.binding);
            }

            if (this.children == null)
            {
                return true;
            }
            foreach (BinaryNode child in this.children)
            {
                // Children share the primary target's type. For example, if the target resolved to
                // some type T, every child's left side is also set to T before it is resolved.
                child.GetLeft().Type = this.target.Type;
                if (defineAccessors)
                {
                    DefineAccessor(context, child.GetLeft());
                }
                else if ((object)this.resolvedType != (object)Descriptors.TypeDescriptor.Septenary)
                {
                    child.GetLeft().Resolve(context);
                }
                // Only children that have an initializer are rewritten, and only when
                // resolveChildren is true.
                if (child.GetRight() != null && resolveChildren)
                {
                    child.SetRight(this.ResolveMember(context, child.GetLeft(), child.GetRight()));
                }
            }
            return true;
        }

        protected virtual Expression2 ResolveMember(EmitContext context, BindingNode node, Expression2 value)
        {
            // Builds an IndexNode from a fresh reference to the node and the value, both at the
            // node's position, and returns the built result. Subclasses may override this.
            return new IndexNode(node.CreateReference(context, node.GetPosition()), value, node.GetPosition()).Build(context);
        }

        protected virtual TypeInfo ResolveChild(EmitContext context)
        {
            // Passes false to the parent's Resolve. This is used only when the walker path did not
            // give a type.
            return this.parent.Resolve(context, false);
        }

        /// <summary>
        /// Always writes the target and each child. Initializer code is written only while
        /// IsActive() is false, and goes through BaseHandler.EmitStatement on the node ResolveMember
        /// stored.
        /// </summary>
        protected override void EmitBody(ILWriter writer)
        {
            this.target.Emit(writer);
            if (this.Binding() != null && !IsActive())
            {
                ((BaseHandler)(object)this.Binding()).EmitStatement(writer);
            }
            if (this.children == null)
            {
                return;
            }
            foreach (BinaryNode child in this.children)
            {
                child.GetLeft().Emit(writer);
                if (child.GetRight() == null || IsActive())
                {
                    continue;
                }
                // Marks the child's own position so that its initializer code maps to that child
                // and not to the primary target.
                writer.MarkPosition(child.GetLeft().GetPosition());
                ((BaseHandler)(object)child.GetRight()).EmitStatement(writer);
            }
        }

        /// <summary>
        /// Passes the context to every present initializer and always reports no match itself.
        /// </summary>
        protected override bool TryMatch(CanHandleContext context)
        {
            if (this.Binding() != null)
            {
                this.Binding().Analyze(context);
            }
            if (this.children == null)
            {
                return false;
            }
            foreach (BinaryNode child in this.children)
            {
                if (child.GetRight() == null)
                {
                    continue;
                }
                child.GetRight().Analyze(context);
            }
            return false;
        }

        /// <summary>
        /// Runs the base transform first. With a binding, the binding's result is returned; without
        /// one, the input node comes back unchanged.
        /// </summary>
        public override Reachability.ExpressionNode Transform(Reachability.ExpressionNode node)
        {
            base.Transform(node);
            if (this.binding != null)
            {
                return this.binding.Transform(node);
            }
            return node;
        }

        /// <summary>
        /// The parent and the binding are deep-cloned. The target is not handled by this method.
        /// </summary>
        protected override void CopyTo(CloneContext context, CodeNode node)
        {
            BindingGroup copy = (BindingGroup)node;
            if (this.parent != null)
            {
                copy.parent = (Syntax.ExpressionNode)(object)this.parent.DeepClone(context);
            }
            if (this.binding != null)
            {
                copy.binding = this.binding.DeepClone(context);
            }
            if (this.children == null)
            {
                return;
            }
            // Cleared first, so the copy builds its own list through AddChild instead of adding to
            // one it already held.
            copy.children = null;
            foreach (BinaryNode child in this.children)
            {
                copy.AddChild(child.DeepClone(context));
            }
        }

        /// <summary>
        /// Double dispatch, so the visitor's overload for BindingGroup handles this node.
        /// </summary>
        public override object Accept(NodeVisitor visitor)
        {
            return visitor.Visit(this);
        }

        /// <summary>
        /// The initializer of the primary target, as the parser reads it.
        /// </summary>
        public void wOW4FVcqarJ(Expression2 value)
        {
            Binding(value);
        }
    }
}
