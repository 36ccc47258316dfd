/*
 * Holds the ordered arguments of one call and carries them through the compiler's phases. Bind
 * produces new lists, ConvertAll clones them, and ValidateTypes and ReportInvalidTypes check them.
 * EmitItems runs analysis and the Emit methods write IL. ToExpression turns each argument into a
 * descriptor node for dynamic binding. When a named argument has side effects, Rewrite swaps the
 * list for a ScopedNodeList. That list analyzes and emits the arguments written before the named
 * one first, then everything else.
 */
using System.Collections.Generic;
using System.Reflection.Emit;
using Arguments;
using Ast;
using Blocks;
using TreeCloning;
using CodeGen;
using ILWriting;
using ConditionalNodes;
using Context;
using Data.Options;
using Deferral;
using Descriptors;
using ModelTypes;
using Dynamic.Conversion;
using ExpressionRewriting;
using MethodGroups;
using MemberKinds;
using Flags;
using Literals.String;
using Markers;
using Messages;
using Nodes;
using IntLiteralNodes;
using Scanning;
using ExpressionModel;
using FlowAnalysis;

namespace Compilation
{
    public partial class NodeList
    {
        /// <summary>
        /// Argument order here is call order; every pass walks it front to back.
        /// </summary>
        private List<ListItem> items;

        /// <summary>
        /// Stores the given list itself rather than a copy, so later changes by the caller are
        /// visible through this instance.
        /// </summary>
        private NodeList(List<ListItem> input)
        {
            items = input;
        }

        public void Add(ListItem arg)
        {
            items.Add(arg);
        }

        public void AppendList(NodeList other)
        {
            items.AddRange(other.items);
        }

        /// <summary>
        /// Returns true as soon as one argument expression is constant; an empty list gives false.
        /// </summary>
        public bool AnyItemMatches()
        {
            foreach (ListItem item in items)
            {
                if (item.Expr.IsConstant())
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Builds one binding node per argument, each with two arguments: an ORed flag expression
        /// and the argument's name. The name is a string literal holding null for positional
        /// arguments. The flag expression starts from an integer literal 0 and grows one BitwiseOr
        /// node per applicable flag.
        /// </summary>
        public CompiledBlock ToExpression(OptionSet options)
        {
            SourceLocation location = SourceLocation.Empty;
            CompiledBlock block = new CompiledBlock(items.Count, location);
            ConditionalNode root = Annotation.CreateRoot(location);

            foreach (ListItem item in items)
            {
                NodeList arguments = new NodeList(2);
                Expression2 flags = new IntLiteralNode(options.GetSelection(), 0, location);

                // The branches are exclusive, so a ValueNode argument gets only its own flag even
                // if its Kind is Ref or Out.
                if (item.Expr is ValueNode)
                {
                    flags = WithFlag(flags, root, 7094, location);
                }
                else if (item.Kind == ListItem.ArgumentKind.Ref)
                {
                    flags = WithFlag(flags, root, 7114, location);
                    flags = WithFlag(flags, root, 7128, location);
                }
                else if (item.Kind == ListItem.ArgumentKind.Out)
                {
                    flags = WithFlag(flags, root, 7168, location);
                    flags = WithFlag(flags, root, 7128, location);
                }
                else if (item.Kind == ListItem.ArgumentKind.DynamicTypeName)
                {
                    flags = WithFlag(flags, root, 7182, location);
                }

                TypeInfo type = item.Expr.Type;

                // Arguments whose static type is neither dynamic nor Quaternary are checked and
                // given the 7128 flag. A Ref argument of such a type ORs 7128 twice, which leaves
                // the value unchanged. The errors below do not stop the flag or the binding node
                // from being built.
                if (type.TypeCode() != FieldDescriptor.FieldTypeCode.Dynamic && !ReferenceEquals(type, TypeDescriptor.Quaternary))
                {
                    ExpressionNode node = item.Expr as ExpressionNode;

                    if (node != null)
                    {
                        options.GetSiblingCursor().Error(1976, item.Expr.GetLocation(), StringTable.Get(7210), node.Name());
                    }
                    else if (ReferenceEquals(type, TypeDescriptor.Primary))
                    {
                        options.GetSiblingCursor().Error(1977, item.Expr.GetLocation(), StringTable.Get(7458));
                    }
                    else if (type.Kind == TypeKind.Void || ReferenceEquals(type, TypeDescriptor.Secondary) || type.IsUnsupported())
                    {
                        options.GetSiblingCursor().Error(1978, item.Expr.GetLocation(), StringTable.Get(7690), type.Text());
                    }

                    flags = WithFlag(flags, root, 7128, location);
                }

                // Only Sentinel items carry a name, and they add one more flag.
                Sentinel named = item as Sentinel;
                string name;

                if (named != null)
                {
                    flags = WithFlag(flags, root, 7850, location);
                    name = named.Name;
                }
                else
                {
                    name = null;
                }

                arguments.Add(new ListItem(flags));
                arguments.Add(new ListItem(new StringLiteral(options.GetSelection(), name, location)));

                block.Add(new Bindings.BindingNode(
                    new ConditionalNode(new ConditionalNode(root, StringTable.Get(7880), location), StringTable.Get(7920), location),
                    arguments));
            }

            return block;
        }

        /// <summary>
        /// Wraps the current flags in a new BitwiseOr node rather than computing a number, so each
        /// call deepens the tree by one level. For example, three calls on the 0 literal give ((0 |
        /// a) | b) | c.
        /// </summary>
        private static Expression2 WithFlag(Expression2 flags, ConditionalNode root, int flagKey, SourceLocation location)
        {
            return new BinaryExpression(BinaryExpression.BinaryOperator.BitwiseOr, flags,
                new ConditionalNode(new ConditionalNode(root, StringTable.Get(7044), location), StringTable.Get(flagKey), location));
        }

        /// <summary>
        /// The extra expressions come first and nulls among them are dropped. The source items
        /// follow in their expression-tree form (Bind), and an item is dropped when that is null. A
        /// null source yields only the extras. Capacity is sized for the worst case of nothing
        /// dropped.
        /// </summary>
        public static NodeList Combine(object options, object source, params Expression2[] extra)
        {
            return CreateBound(options, source, extra);
        }

        /// <summary>
        /// The same list as CreateBound: extras first, then the bound source items.
        /// </summary>
        public static NodeList Create(object options, object source, params Expression2[] extra)
        {
            return CreateBound(options, source, extra);
        }

        /// <summary>
        /// The expression-tree argument list: as described above.
        /// </summary>
        public static NodeList CreateBound(object options, object source, params Expression2[] extra)
        {
            int count = source == null ? 0 : ((NodeList)source).Count;
            NodeList list = new NodeList(count + extra.Length);

            foreach (Expression2 expression in extra)
            {
                if (expression != null)
                {
                    list.Add(new ListItem(expression));
                }
            }

            if (source == null)
            {
                return list;
            }

            foreach (ListItem item in ((NodeList)source).items)
            {
                Expression2 bound = item.Bind((OptionSet)options);

                if (bound != null)
                {
                    list.Add(new ListItem(bound));
                }
            }

            return list;
        }

        /// <summary>
        /// Items with no type are skipped; each invalid type raises a level 1 warning at that
        /// argument's location, and nothing is removed.
        /// </summary>
        public void ReportInvalidTypes(CompilationContexts.Binder binder)
        {
            foreach (ListItem item in items)
            {
                if (item.Type == null)
                {
                    continue;
                }

                if (!item.Type.IsInvalid())
                {
                    continue;
                }

                binder.GetReport().Warning(3016, 1, item.Expr.GetLocation(), StringTable.Get(7936));
            }
        }

        /// <summary>
        /// Produces a new list of the same length with each item cloned through the shared context,
        /// so clones can stay consistent across one cloning pass.
        /// </summary>
        public NodeList ConvertAll(CloneContext context)
        {
            NodeList list = new NodeList(items.Count);

            foreach (ListItem item in items)
            {
                list.Add(item.Clone(context));
            }

            return list;
        }

        public int Count
        {
            get
            {
                return items.Count;
            }
        }

        public void Emit(ILWriter writer)
        {
            EmitFiltered(writer, false, false);
        }

        /// <summary>
        /// Only visits operands of each expression; unlike Emit it does not go through EmitFiltered
        /// and returns no list.
        /// </summary>
        public void EmitAll(ILWriter writer)
        {
            foreach (ListItem item in items)
            {
                item.Expr.VisitOperands(writer);
            }
        }

        /// <summary>
        /// Returns null unless spill is set or duplicate is set on a non-empty list. With spill,
        /// each argument goes to a temporary and the duplicate flag is ignored. With duplicate,
        /// side-effect-free items are reused as they stand. Any other item has its value duplicated
        /// on the IL stack and the copy stored in a new temporary. The value stays on the stack for
        /// the call, and the returned list refers to the temporary so it can be read again without
        /// re-evaluating.
        /// </summary>
        public virtual NodeList EmitFiltered(ILWriter writer, bool duplicate, bool spill)
        {
            List<ListItem> result = null;

            if ((duplicate && Count != 0) || spill)
            {
                result = new List<ListItem>(Count);
            }

            foreach (ListItem item in items)
            {
                if (spill)
                {
                    result.Add(item.EmitToTemporary(writer, true));
                    continue;
                }

                item.Emit(writer);

                if (!duplicate)
                {
                    continue;
                }

                if (item.Expr.IsSideEffectFree())
                {
                    result.Add(item);
                    continue;
                }

                // Dup must come before Store, or storing would consume the argument value the call
                // still needs.
                writer.Emit(OpCodes.Dup);

                Binding.Binder temporary = new Binding.Binder(item.Type);
                temporary.Store(writer);
                result.Add(new ListItem(temporary, item.Kind));
            }

            if (result == null)
            {
                return null;
            }

            return new NodeList(result);
        }

        /// <summary>
        /// Out arguments are always analyzed in a second pass after every other argument. When a
        /// skip list is passed, the first pass only analyzes items that are DeferredItem and not in
        /// that list.
        /// </summary>
        public virtual void EmitItems(CanHandleContext context, List<DeferredItem> deferred = null)
        {
            bool hasOut = false;

            foreach (ListItem item in items)
            {
                if (item.Kind == ListItem.ArgumentKind.Out)
                {
                    hasOut = true;
                }
                else if (deferred == null)
                {
                    item.Analyze(context);
                }
                else
                {
                    DeferredItem deferredItem = item as DeferredItem;

                    if (deferredItem != null && !deferred.Contains(deferredItem))
                    {
                        item.Analyze(context);
                    }
                }
            }

            if (!hasOut)
            {
                return;
            }

            foreach (ListItem item in items)
            {
                if (item.Kind == ListItem.ArgumentKind.Out)
                {
                    item.Analyze(context);
                }
            }
        }

        public List<ListItem>.Enumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }

        /// <summary>
        /// True when some argument has dynamic type and is not resolved. Statically typed or
        /// already resolved dynamic arguments never make it true.
        /// </summary>
        public bool IsCastRequired
        {
            get
            {
                foreach (ListItem item in items)
                {
                    if (item.Type.TypeCode() != FieldDescriptor.FieldTypeCode.Dynamic)
                    {
                        continue;
                    }

                    if (item.IsResolved())
                    {
                        continue;
                    }

                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Reports whether any argument is a Sentinel, the item type that carries a name.
        /// </summary>
        public bool ContainsLabel
        {
            get
            {
                foreach (ListItem item in items)
                {
                    if (item is Sentinel)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// The same list as CreateBound, under the name the delegate invocation calls it by.
        /// </summary>
        public static NodeList Append(object options, object source, params Expression2[] extra)
        {
            return CreateBound(options, source, extra);
        }

        public void InsertAt(int index, ListItem item)
        {
            items.Insert(index, item);
        }

        /// <summary>
        /// Both parameters are typed object and cast inside, so passing something other than a
        /// NodeList and a BitFlags throws an invalid cast. A null or empty list gives null rather
        /// than an empty array.
        /// </summary>
        public static System.Linq.Expressions.Expression[] ToExpressionArray(object list, object flags)
        {
            if (list == null)
            {
                return null;
            }

            NodeList source = (NodeList)list;

            if (source.Count == 0)
            {
                return null;
            }

            System.Linq.Expressions.Expression[] expressions = new System.Linq.Expressions.Expression[source.Count];

            for (int i = 0; i < expressions.Length; i++)
            {
                expressions[i] = source.items[i].Expr.MakeExpression((BitFlags)flags);
            }

            return expressions;
        }

        /// <summary>
        /// If the named argument's expression has no side effects, the list is returned as is.
        /// Otherwise every item before it, compared by reference, is wrapped in a DeferredItem and
        /// registered in order, so those earlier arguments are handled ahead of it. If this is
        /// already a ScopedNodeList, earlier wrapping is kept and only the new named item is
        /// appended.
        /// </summary>
        public NodeList Rewrite(Sentinel named)
        {
            if (named.Expr.IsSideEffectFree())
            {
                return this;
            }

            ScopedNodeList scoped = this as ScopedNodeList;

            if (scoped == null)
            {
                scoped = new ScopedNodeList(this);

                for (int i = 0; i < items.Count; i++)
                {
                    ListItem item = items[i];

                    if (ReferenceEquals(item, named))
                    {
                        break;
                    }

                    // Null slots are left untouched and are not registered.
                    if (item == null)
                    {
                        continue;
                    }

                    DeferredItem deferred = item as DeferredItem;

                    if (deferred == null)
                    {
                        deferred = new DeferredItem(item);
                        scoped.items[i] = deferred;
                    }

                    scoped.AddDeferred(deferred);
                }
            }

            // Passing a Sentinel where a DeferredItem is expected means Sentinel derives from
            // DeferredItem.
            scoped.AddDeferred(named);
            return scoped;
        }

        /// <summary>
        /// Validates every item and sets hasDynamic when any argument is an unresolved dynamic;
        /// such items skip the checks that follow.
        /// </summary>
        public void ValidateTypes(OptionSet options, out bool hasDynamic)
        {
            hasDynamic = false;

            List<BindingNodes.BindingNode> scanned = null;

            foreach (ListItem item in items)
            {
                item.Validate(options);

                if (item.Type.TypeCode() == FieldDescriptor.FieldTypeCode.Dynamic && !item.IsResolved())
                {
                    hasDynamic = true;
                    continue;
                }

                // Among Octonary-typed items, a ScanResult records its binding. A later
                // ArgumentBinding whose target is already recorded gets an error and has its type
                // replaced with Septenary. Only scans to its left count, so order matters.
                if (!ReferenceEquals(item.Type, TypeDescriptor.Octonary))
                {
                    continue;
                }

                ScanResult scan = item.Expr as ScanResult;

                if (scan != null)
                {
                    if (scanned == null)
                    {
                        scanned = new List<BindingNodes.BindingNode>();
                    }

                    scanned.Add(scan.GetBinding());
                    continue;
                }

                ArgumentBinding binding = item.Expr as ArgumentBinding;

                if (binding == null || scanned == null)
                {
                    continue;
                }

                if (!scanned.Contains(binding.Target))
                {
                    continue;
                }

                options.GetSiblingCursor().Error(8196, binding.GetLocation(), StringTable.Get(8042), binding.Name());
                binding.Type = TypeDescriptor.Septenary;
            }
        }

        public void RemoveAt(int index)
        {
            items.RemoveAt(index);
        }

        public ListItem this[int index]
        {
            get
            {
                return items[index];
            }
            set
            {
                items[index] = value;
            }
        }

        private sealed partial class ScopedNodeList : NodeList
        {
            /// <summary>
            /// The items of this list that must be analyzed and emitted ahead of the rest, in
            /// registration order.
            /// </summary>
            private readonly List<DeferredItem> deferred;

            public void AddDeferred(DeferredItem item)
            {
                deferred.Add(item);
            }

            /// <summary>
            /// Deferred non-out items are analyzed first. The base pass then receives this list as
            /// its skip list so they are not analyzed twice, and out arguments still come last.
            /// </summary>
            public override void EmitItems(CanHandleContext context, List<DeferredItem> skipped = null)
            {
                foreach (DeferredItem item in deferred)
                {
                    if (item.Kind != ListItem.ArgumentKind.Out)
                    {
                        item.Analyze(context);
                    }
                }

                base.EmitItems(context, deferred);
            }

            /// <summary>
            /// Every deferred item is emitted before the normal per-argument emission. With spill
            /// it goes to a temporary, otherwise it goes through EmitValue, so side effects happen
            /// in source order before the named argument is evaluated.
            /// </summary>
            public override NodeList EmitFiltered(ILWriter writer, bool duplicate, bool spill)
            {
                foreach (DeferredItem item in deferred)
                {
                    if (spill)
                    {
                        item.EmitToTemporary(writer, false);
                    }
                    else
                    {
                        item.EmitValue(writer);
                    }
                }

                return base.EmitFiltered(writer, duplicate, spill);
            }
        }
    }
}
