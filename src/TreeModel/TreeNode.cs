/*
 * Models one node of a composite type. The node holds an element type, a child list with a cached
 * array snapshot of it, an optional array of linked types, and flag bits. Query methods combine
 * these to decide whether the node carries content, matches or is visible. GetChildren merges the
 * children of child types and of the element type, and does this only once. CloneTree reduces the
 * links and the element type to a single most-specific type and caches the result. Substitute and
 * ConvertArray make copies whose types are all resolved through a MethodSignature, and
 * ProcessChildren loads the binding contexts.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using BindingSupport;
using TypeDefinitions;
using VarianceAndAddressFlags;
using Emit.Generated;
using Metadata.Importers;
using Metadata.Signatures;
using StructuralComparers;
using ArrayNode = ModelMembers.ArrayNode;
using TypeInfo = ModelTypes.TypeInfo;
using BindingContext = MemberTables.BindingContext;

namespace TreeModel
{
    [DebuggerDisplay("{DisplayDebugInfo()}")]
    public partial class TreeNode : TypeInfo
    {
        /// <summary>
        /// One shared zero-length node array, so callers need not allocate a new empty array each
        /// time.
        /// </summary>
        public static readonly TreeNode[] EmptyNodes = new TreeNode[0];

        private EmitFlags owner;
        /// <summary>
        /// Holds the Hidden, Selected and Expanded bits. A set Selected or Expanded bit overrides
        /// the other tests in HasMatchingNode, and an Expanded bit overrides them in CloneTree.
        /// </summary>
        private MemberFlags flags;
        /// <summary>
        /// The number that Describe(false) appends after its label.
        /// </summary>
        private int index;
        /// <summary>
        /// Linked types; null means the node has no links, and every loop here tests for null
        /// first.
        /// </summary>
        private TypeInfo[] links;
        /// <summary>
        /// Lazily built snapshot of ChildList. TypeInfo.EmptyArray here records that the list was
        /// found empty, so ChildArray() does not rebuild it.
        /// </summary>
        private TypeInfo[] childArray;
        /// <summary>
        /// Result of the first full CloneTree build; later calls return it without recomputing.
        /// </summary>
        private TypeInfo cachedClone;
        /// <summary>
        /// Second binding context that ProcessChildren creates when the element type is neither
        /// ByRef nor Array; it stays null until then.
        /// </summary>
        private BindingContext metadata;

        /// <summary>
        /// Passes a null first argument to the fuller constructor and forwards the other arguments
        /// unchanged.
        /// </summary>
        public TreeNode(int index, FieldSource source, MemberFlags flags, EmitFlags owner, Type clrType)
            : this((TypeInfo)null, index, source, flags, owner, clrType)
        {
        }

        public int GetIndex()
        {
            return index;
        }

        public void SetIndex(int value)
        {
            index = value;
        }

        public bool IsHidden()
        {
            return (flags & MemberFlags.Hidden) != 0;
        }

        public bool IsSelected()
        {
            return (flags & MemberFlags.Selected) != 0;
        }

        public bool IsExpanded()
        {
            return (flags & MemberFlags.Expanded) != 0;
        }

        /// <summary>
        /// True when Selected or Expanded is set, when the node has a child list or links, or when
        /// the element type is active. A Hidden bit on its own does not count, unlike in
        /// HasNestedContent.
        /// </summary>
        public bool HasContent()
        {
            return (flags & (MemberFlags.Selected | MemberFlags.Expanded)) != 0
                || ChildList != null
                || links != null
                || IsActive();
        }

        /// <summary>
        /// Any element type code other than ByRef or Array makes the node active. Such an element
        /// type becomes a binding root in ProcessChildren and an extra candidate in CloneTree.
        /// </summary>
        public bool IsActive()
        {
            FieldDescriptor.FieldTypeCode code = GetElementType().TypeCode();
            return code != FieldDescriptor.FieldTypeCode.ByRef && code != FieldDescriptor.FieldTypeCode.Array;
        }

        /// <summary>
        /// Does its work only on the first call and is guarded by the ChildrenResolved state bit.
        /// It initializes proxy-backed child types, then passes each grandchild and each child of
        /// the element type to AttachChild. It returns ChildList, which may be null.
        /// </summary>
        public override IList<TypeInfo> GetChildren()
        {
            if ((State & ArrayNode.NodeState.ChildrenResolved) == 0)
            {
                if (ChildList != null)
                {
                    if (childArray == null)
                    {
                        // The loop runs over this snapshot instead of ChildList, so it is not
                        // disturbed if AttachChild changes the list.
                        childArray = ChildList.ToArray();
                    }
                    for (int i = 0; i < childArray.Length; i++)
                    {
                        TypeInfo child = childArray[i];
                        ProxyTypeBase proxy = child.GetProxy() as ProxyTypeBase;
                        if (proxy != null)
                        {
                            proxy.EnsureInitialized();
                        }
                        if (child.GetChildren() != null)
                        {
                            for (int j = 0; j < child.GetChildren().Count; j++)
                            {
                                AttachChild(child.GetChildren()[j]);
                            }
                        }
                    }
                }
                else if (childArray == null)
                {
                    // Marks that there were no children, so later ChildArray() calls skip the
                    // rebuild.
                    childArray = TypeInfo.EmptyArray;
                }

                if (GetElementType() != null)
                {
                    ProxyTypeBase elementProxy = GetElementType().GetProxy() as ProxyTypeBase;
                    if (elementProxy != null)
                    {
                        elementProxy.EnsureInitialized();
                    }
                    if (GetElementType().GetChildren() != null)
                    {
                        foreach (TypeInfo child in GetElementType().GetChildren())
                        {
                            AttachChild(child);
                        }
                    }
                }
                // Set only after both passes, so repeated calls return ChildList without attaching
                // children again.
                State |= ArrayNode.NodeState.ChildrenResolved;
            }
            return ChildList;
        }

        public BindingContext Metadata()
        {
            return metadata;
        }

        /// <summary>
        /// Returns null, never an empty array. For example, a ChildList with zero entries produces
        /// an empty snapshot, and the method then returns null, so callers test only for null.
        /// </summary>
        public TypeInfo[] ChildArray()
        {
            if (childArray == null)
            {
                childArray = ChildList == null ? TypeInfo.EmptyArray : ChildList.ToArray();
            }
            if (childArray.Length != 0)
            {
                return childArray;
            }
            return null;
        }

        /// <summary>
        /// ChildList is replaced only by a non-empty array, and the array is copied into a new
        /// list. A null or empty value changes only the snapshot and leaves ChildList as it was.
        /// </summary>
        public void SetChildArray(TypeInfo[] value)
        {
            childArray = value;
            if (value != null && value.Length != 0)
            {
                ChildList = new List<TypeInfo>(value);
            }
        }

        /// <summary>
        /// Like HasContent, except that any flag bit counts, Hidden included.
        /// </summary>
        public bool HasNestedContent()
        {
            return flags != 0
                || ChildList != null
                || links != null
                || IsActive();
        }

        public bool HasMatchingNode()
        {
            // When Selected or Expanded is set, the answer is the Selected bit alone. A node that
            // is Expanded but not Selected returns false without looking at its element type or
            // links.
            if ((flags & (MemberFlags.Selected | MemberFlags.Expanded)) != 0)
            {
                return (flags & MemberFlags.Selected) != 0;
            }
            if (IsActive() && TypeInfo.IsMatching(GetElementType()))
            {
                return true;
            }
            if (links != null)
            {
                TypeInfo[] current = links;
                for (int i = 0; i < current.Length; i++)
                {
                    TypeInfo link = current[i];
                    TreeNode node = link as TreeNode;
                    // Linked nodes that carry Selected or Expanded are skipped whatever their own
                    // answer would be.
                    if (node != null && (node.flags & (MemberFlags.Selected | MemberFlags.Expanded)) != 0)
                    {
                        continue;
                    }
                    if (TypeInfo.IsMatching(link))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public bool AnyLinkVisible()
        {
            // An Expanded node counts as visible before its links are checked.
            if (IsExpanded())
            {
                return true;
            }
            if (links != null)
            {
                TypeInfo[] current = links;
                for (int i = 0; i < current.Length; i++)
                {
                    if (TypeInfo.IsVisible(current[i]))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public override string ToString()
        {
            return Definition.ToString();
        }

        public bool IsRoot()
        {
            return GetParent() == null;
        }

        public MemberFlags Flags()
        {
            return flags;
        }

        public void SetFlags(MemberFlags value)
        {
            flags = value;
        }

        public TypeInfo[] Links()
        {
            return links;
        }

        public void SetLinks(TypeInfo[] value)
        {
            links = value;
        }

        public EmitFlags Owner()
        {
            return owner;
        }

        public string DisplayDebugInfo2()
        {
            string name = GetName();
            if (!IsRoot())
            {
                // Picks one of two table strings, depending on whether the node has a parent.
                return name + Messages.StringTable.Get(42458);
            }
            return name + Messages.StringTable.Get(130744);
        }

        /// <summary>
        /// Tries the cases in order. An Expanded node gives its element type unchanged. A node with
        /// an element type and no links gives that type, unwrapping one placeholder level.
        /// Otherwise the cached result is returned, or a new one is built from the links. Reaching
        /// the build step requires links to be non-null.
        /// </summary>
        public TypeInfo CloneTree()
        {
            if (IsExpanded())
            {
                return GetElementType();
            }
            if (GetElementType() != null && links == null)
            {
                if (GetElementType().IsPlaceholder())
                {
                    return GetElementType().GetElementType();
                }
                return GetElementType();
            }
            if (cachedClone != null)
            {
                return cachedClone;
            }

            // One slot per link, plus a last slot for the element type when the node is active.
            // For example, two links on an active node give three slots, with the element type at
            // index 2.
            TypeInfo[] parts = new TypeInfo[IsActive() ? links.Length + 1 : links.Length];
            for (int i = 0; i < links.Length; i++)
            {
                TypeInfo link = links[i];
                if (link.IsPlaceholder())
                {
                    // Placeholder links contribute their wrapped type, and linked TreeNodes
                    // contribute their own CloneTree result, so the reduction recurses through
                    // nested links.
                    parts[i] = link.GetElementType();
                }
                else
                {
                    TreeNode node = link as TreeNode;
                    parts[i] = node != null ? node.CloneTree() : link;
                }
            }
            if (IsActive())
            {
                parts[parts.Length - 1] = GetElementType();
            }
            TypeInfo result = ExpressionBuilder.FindMostSpecific(parts);
            // The cache is written only here, so the early returns above never fill it.
            cachedClone = result;
            return result;
        }

        public override string Describe(bool full)
        {
            if (full)
            {
                return ToString();
            }
            // The short form is one of two table strings, chosen by whether the node is a root,
            // followed by the index.
            return (IsRoot() ? Messages.StringTable.Get(130752) : Messages.StringTable.Get(61204)) + GetIndex();
        }

        public override string GetName()
        {
            return ToString();
        }

        /// <summary>
        /// Requires identical flags and the very same element type instance, compared by reference.
        /// Children and links are compared with AllElementsFound; children are read through
        /// ChildArray(), so a null list and an empty list compare alike.
        /// </summary>
        public bool EqualsNode(TreeNode other)
        {
            return flags == other.flags
                && ReferenceEquals(GetElementType(), other.GetElementType())
                && ArrayEquality.DeepComparer.AllElementsFound(ChildArray(), other.ChildArray())
                && ArrayEquality.DeepComparer.AllElementsFound(links, other.links);
        }

        /// <summary>
        /// A looser structural match that uses DeepEquals. Flags must be equal. The element types
        /// must match, or one side's element type must appear among the other side's links. Every
        /// child on either side must find a partner in the other node's children or links. Every
        /// own link must find a partner among the other node's links or children, or must equal its
        /// element type. Each open link of the other node needs a matching own link.
        /// </summary>
        public bool MatchesSubtree(TreeNode other)
        {
            if (flags != other.flags)
            {
                return false;
            }

            bool found;
            if (!ArrayEquality.DeepComparer.DeepEquals(GetElementType(), other.GetElementType()))
            {
                found = false;
                if (other.links != null)
                {
                    foreach (TypeInfo otherLink in other.links)
                    {
                        if (ArrayEquality.DeepComparer.DeepEquals(GetElementType(), otherLink))
                        {
                            found = true;
                            break;
                        }
                    }
                }
                if (!found && links != null)
                {
                    foreach (TypeInfo link in links)
                    {
                        if (ArrayEquality.DeepComparer.DeepEquals(link, other.GetElementType()))
                        {
                            found = true;
                            break;
                        }
                    }
                }
                if (!found)
                {
                    return false;
                }
            }

            TypeInfo[] ownChildren = ChildArray();
            if (ownChildren != null)
            {
                foreach (TypeInfo child in ownChildren)
                {
                    found = false;
                    // ChildArray() only serves as the non-empty test. The search runs over
                    // GetChildren(), which resolves the other node's children the first time it is
                    // called.
                    if (other.ChildArray() != null)
                    {
                        foreach (TypeInfo otherChild in other.GetChildren())
                        {
                            if (ArrayEquality.DeepComparer.DeepEquals(child, otherChild))
                            {
                                found = true;
                                break;
                            }
                        }
                    }
                    if (!found && other.links != null)
                    {
                        foreach (TypeInfo otherLink in other.links)
                        {
                            if (ArrayEquality.DeepComparer.DeepEquals(child, otherLink))
                            {
                                found = true;
                                break;
                            }
                        }
                    }
                    if (!found)
                    {
                        return false;
                    }
                }
            }

            TypeInfo[] otherChildren = other.ChildArray();
            if (otherChildren != null)
            {
                foreach (TypeInfo otherChild in otherChildren)
                {
                    found = false;
                    if (ChildArray() != null)
                    {
                        foreach (TypeInfo child in GetChildren())
                        {
                            if (ArrayEquality.DeepComparer.DeepEquals(child, otherChild))
                            {
                                found = true;
                                break;
                            }
                        }
                    }
                    if (!found && links != null)
                    {
                        foreach (TypeInfo link in links)
                        {
                            if (ArrayEquality.DeepComparer.DeepEquals(link, otherChild))
                            {
                                found = true;
                                break;
                            }
                        }
                    }
                    if (!found)
                    {
                        return false;
                    }
                }
            }

            if (links != null)
            {
                foreach (TypeInfo link in links)
                {
                    found = false;
                    if (other.links != null)
                    {
                        foreach (TypeInfo otherLink in other.links)
                        {
                            if (ArrayEquality.DeepComparer.DeepEquals(link, otherLink))
                            {
                                found = true;
                                break;
                            }
                        }
                    }
                    if (!found && other.ChildArray() != null)
                    {
                        foreach (TypeInfo otherChild in other.GetChildren())
                        {
                            if (ArrayEquality.DeepComparer.DeepEquals(otherChild, link))
                            {
                                found = true;
                                break;
                            }
                        }
                    }
                    if (!found)
                    {
                        // As a last resort, a link may stand in for the other node's element type.
                        found = ArrayEquality.DeepComparer.DeepEquals(link, other.GetElementType());
                    }
                    if (!found)
                    {
                        return false;
                    }
                }
            }

            if (other.links != null)
            {
                foreach (TypeInfo otherLink in other.links)
                {
                    // Only open links of the other node have to be covered, and if this node has
                    // no links, the first open one fails the match.
                    if (!otherLink.IsOpen())
                    {
                        continue;
                    }
                    if (links == null)
                    {
                        return false;
                    }
                    found = false;
                    foreach (TypeInfo link in links)
                    {
                        if (ArrayEquality.DeepComparer.DeepEquals(link, otherLink))
                        {
                            found = true;
                            break;
                        }
                    }
                    if (!found)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        public static TreeNode[] ConvertNodes(MethodSignature signature, object nodes)
        {
            // Uses the signature itself as the state, with an identity selector.
            return ConvertArray<MethodSignature>(nodes, s => s, signature);
        }

        /// <summary>
        /// Copy-on-write over an array of nodes. Only nodes that are active, or have children or
        /// links, are substituted. The array is copied the first time such a node appears, and the
        /// signature is fetched once, at that point. For example, with three nodes where only index
        /// 1 has links, the result is a new array where slots 0 and 2 hold the same instances and
        /// slot 1 holds a substituted copy. When no node qualifies, the input array itself is
        /// returned, which requires it to actually be a TreeNode[].
        /// </summary>
        public static TreeNode[] ConvertArray<T>(object nodes, Func<T, MethodSignature> getSignature, T state)
        {
            TreeNode[] result = null;
            MethodSignature? resolved = null;
            object[] items = (object[])nodes;
            for (int i = 0; i < items.Length; i++)
            {
                TreeNode node = (TreeNode)items[i];
                if (node.IsActive() || node.ChildArray() != null || node.Links() != null)
                {
                    if (result == null)
                    {
                        result = new TreeNode[items.Length];
                        Array.Copy(items, result, result.Length);
                    }
                    if (!resolved.HasValue)
                    {
                        resolved = getSignature(state);
                    }
                    result[i] = (TreeNode)result[i].Substitute(resolved.Value);
                }
            }
            if (result == null)
            {
                result = (TreeNode[])nodes;
            }
            return result;
        }

        /// <summary>
        /// Writes resolved types into the target and is meant for a memberwise clone: any field
        /// written here would otherwise share the source's arrays and list. Flags, index,
        /// cachedClone and metadata keep the values they were cloned with.
        /// </summary>
        public void CopyChildrenInto(MethodSignature signature, TreeNode target)
        {
            target.SetElementType(signature.ResolveType(GetElementType()));

            TypeInfo[] children = ChildArray();
            if (children != null)
            {
                target.childArray = new TypeInfo[children.Length];
                for (int i = 0; i < children.Length; i++)
                {
                    target.childArray[i] = signature.ResolveType(children[i]);
                }
            }
            else if (childArray == TypeInfo.EmptyArray)
            {
                target.childArray = TypeInfo.EmptyArray;
            }

            // Calling GetChildren first resolves the source's children, so the copy gets the
            // merged list. The target is then marked resolved so that it never repeats the merge
            // on the substituted types.
            IList<TypeInfo> childList = GetChildren();
            if (childList != null)
            {
                target.ChildList = new List<TypeInfo>(childList.Count);
                for (int i = 0; i < childList.Count; i++)
                {
                    target.ChildList.Add(signature.ResolveType(childList[i]));
                }
                target.State |= ArrayNode.NodeState.ChildrenResolved;
            }

            if (links != null)
            {
                target.links = new TypeInfo[links.Length];
                for (int i = 0; i < links.Length; i++)
                {
                    target.links[i] = signature.ResolveType(links[i]);
                }
            }
        }

        public override ArrayNode Substitute(MethodSignature signature)
        {
            // Shallow copy first; CopyChildrenInto then replaces the shared collections with
            // resolved ones.
            TreeNode copy = (TreeNode)MemberwiseClone();
            copy.cachedClone = null;
            CopyChildrenInto(signature, copy);
            return copy;
        }

        /// <summary>
        /// Rebuilds Bindings on every call. It first narrows the element type using the unresolved
        /// links that are compatible with it; each link is checked against the type chosen so far,
        /// so a later compatible link replaces an earlier one. The element type then becomes the
        /// root, and the children of the node and of its links go into a binding context.
        /// </summary>
        protected override void ProcessChildren(bool force)
        {
            Bindings = new BindingContext();
            if (links != null)
            {
                TypeInfo[] current = links;
                for (int i = 0; i < current.Length; i++)
                {
                    TypeInfo link = current[i];
                    TreeNode node = link as TreeNode;
                    // A linked TreeNode takes part through its CloneTree result; a null or already
                    // resolved candidate is ignored.
                    TypeInfo candidate = node != null ? node.CloneTree() : link;
                    if (candidate == null || candidate.IsResolved())
                    {
                        continue;
                    }
                    if (TypeInfo.AreCompatible(candidate, GetElementType(), false))
                    {
                        SetElementType(candidate);
                    }
                }
            }

            bool separate = false;
            // The same test as IsActive. When it passes, children go into the separate metadata
            // context instead of Bindings.
            if (GetElementType().TypeCode() != FieldDescriptor.FieldTypeCode.ByRef
                && GetElementType().TypeCode() != FieldDescriptor.FieldTypeCode.Array)
            {
                Bindings.AddRoot(GetElementType());
                separate = true;
                metadata = new BindingContext();
            }

            if (ChildArray() != null)
            {
                BindingContext target = Bindings;
                if (separate)
                {
                    target = metadata;
                }
                TypeInfo[] children = ChildArray();
                for (int i = 0; i < children.Length; i++)
                {
                    target.Add(children[i]);
                }
            }

            if (links != null)
            {
                TypeInfo[] current = links;
                for (int i = 0; i < current.Length; i++)
                {
                    TypeInfo link = current[i];
                    TreeNode node = link as TreeNode;
                    // Linked TreeNodes supply their ChildArray() snapshot, which is null when
                    // empty; other links supply GetChildren().
                    IList<TypeInfo> nested = node != null ? node.ChildArray() : link.GetChildren();
                    if (nested == null)
                    {
                        continue;
                    }
                    BindingContext target = Bindings;
                    if (separate)
                    {
                        target = metadata;
                    }
                    foreach (TypeInfo item in nested)
                    {
                        target.Add(item);
                    }
                }
            }
        }

        /// <summary>
        /// Checks the resolved children by reference identity, then searches links. Linked
        /// TreeNodes are searched recursively, and other links through ContainsType with false.
        /// Calling GetChildren here triggers the one-time child merge.
        /// </summary>
        public bool ContainsNode(TypeInfo target)
        {
            if (GetChildren() != null)
            {
                foreach (TypeInfo child in GetChildren())
                {
                    if (ReferenceEquals(child, target))
                    {
                        return true;
                    }
                }
            }
            if (Links() != null)
            {
                TypeInfo[] current = Links();
                for (int i = 0; i < current.Length; i++)
                {
                    TypeInfo link = current[i];
                    TreeNode node = link as TreeNode;
                    if (node != null)
                    {
                        if (node.ContainsNode(target))
                        {
                            return true;
                        }
                    }
                    else if (link.ContainsType(target, false))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// The provider must implement ISlotProvider, or the cast throws. Only the first
        /// SlotCount() entries of the slot array are examined.
        /// </summary>
        public static bool AnyNodeHasContent(object provider)
        {
            TreeNode[] nodes = ((ISlotProvider)provider).GetSlots();
            for (int i = 0; i < ((ISlotProvider)provider).SlotCount(); i++)
            {
                if (nodes[i].HasContent())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Same scan as AnyNodeHasContent, but uses the broader HasNestedContent test, in which any
        /// flag bit counts.
        /// </summary>
        public static bool AnyNodeHasNested(object provider)
        {
            TreeNode[] nodes = ((ISlotProvider)provider).GetSlots();
            for (int i = 0; i < ((ISlotProvider)provider).SlotCount(); i++)
            {
                if (nodes[i].HasNestedContent())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Compares deeply against each link and recurses only into the links of linked TreeNodes;
        /// children are never consulted.
        /// </summary>
        public bool LinksContain(TypeInfo target)
        {
            if (Links() == null)
            {
                return false;
            }
            TypeInfo[] current = Links();
            for (int i = 0; i < current.Length; i++)
            {
                TypeInfo link = current[i];
                if (ArrayEquality.DeepComparer.DeepEquals(link, target))
                {
                    return true;
                }
                TreeNode node = link as TreeNode;
                if (node != null && node.LinksContain(target))
                {
                    return true;
                }
            }
            return false;
        }

        public override TypeInfo Accept(TypeImporter importer)
        {
            // Hands the node to the importer's FindParameterType and returns that result.
            return importer.FindParameterType(this);
        }
    }
}
