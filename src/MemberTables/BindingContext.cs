/*
 * The member table of a type: its members (and nested types) grouped by name, filled when the
 * type's definition binds them or its children are merged in, and shared by every lookup on that
 * type. The static lookups find a member by a FieldAccess on a type and, unless the mode keeps to
 * the declared members, on its base types in turn. Empty is the shared empty table of types
 * whose members are not read.
 */
using System.Collections.Generic;
using Bindings;
using ModelTypes;
using MemberFilters;
using ModelMembers;

namespace MemberTables
{
    public class BindingContext
    {
        public static readonly BindingContext Empty = new BindingContext(0);

        public const BindingMode Default = BindingMode.Default;

        /// <summary>
        /// The name the indexers of a type are asked for by (CollectNodes gives its indexers).
        /// </summary>
        public const string DefaultMode = "<indexer>";

        private readonly Dictionary<string, List<ArrayNode>> byName;

        private readonly List<ArrayNode> all;

        public BindingContext() : this(4)
        {
        }

        public BindingContext(int capacity)
        {
            byName = new Dictionary<string, List<ArrayNode>>(capacity);
            all = new List<ArrayNode>(capacity);
        }

        public void Add(ArrayNode member)
        {
            string name = member.GetName() ?? string.Empty;
            List<ArrayNode> list;
            if (!byName.TryGetValue(name, out list))
            {
                list = new List<ArrayNode>(1);
                byName.Add(name, list);
            }
            list.Add(member);
            all.Add(member);
        }

        /// <summary>
        /// Adds a nested entity read from metadata.
        /// </summary>
        public void dEs4lM6TlW7(ArrayNode member) => Add(member);

        /// <summary>
        /// Adds a member declared in source, such as a field once it is defined.
        /// </summary>
        public void U4y4lqZM1tn(ArrayNode member) => Add(member);

        public void Register(ArrayNode member) => Add(member);

        public void BYs4lnKoHMY(ArrayNode member) => Add(member);

        /// <summary>
        /// Makes a member also findable under another name (the paired accessor's alias). The
        /// caller may pass its declaration; the table holds members, so a declaration that is not
        /// itself a member is not filed. The signature is the one the member is declared with and
        /// is not needed to file it.
        /// </summary>
        public void AddAlias(object member, string alias, object signature)
        {
            ArrayNode node = member as ArrayNode;
            if (node == null)
                return;
            List<ArrayNode> list;
            if (!byName.TryGetValue(alias, out list))
            {
                list = new List<ArrayNode>(1);
                byName.Add(alias, list);
            }
            list.Add(node);
        }

        /// <summary>
        /// Adds the type the table's members come from, so it can be found by its own name.
        /// </summary>
        public void AddRoot(TypeInfo type)
        {
            if (type != null)
                Add(type);
        }

        private IList<ArrayNode> Find(string name)
        {
            List<ArrayNode> list;
            return byName.TryGetValue(name, out list) ? list : null;
        }

        private IList<ArrayNode> GetAll() => all;

        /// <summary>
        /// The table of a type, bound from its definition the first time, or made from the
        /// members it holds when its definition binds none.
        /// </summary>
        private static BindingContext Of(TypeInfo type)
        {
            if (type.Bindings == null)
            {
                BindingContext loaded = null;
                type.Bind(type, false, ref loaded);
                if (loaded == null)
                {
                    loaded = new BindingContext();
                    ArrayNode[] members = type.GetMembers();
                    if (members != null)
                    {
                        foreach (ArrayNode member in members)
                            loaded.Add(member);
                    }
                }
                type.Bindings = loaded;
            }
            return type.Bindings;
        }

        /// <summary>
        /// The first member matching the access on the type, then on each base type unless the
        /// mode keeps to declared members. InstanceOnly skips static members. Null when none
        /// matches.
        /// </summary>
        public static ArrayNode FindMember(object type, FieldAccess access, BindingMode mode)
        {
            bool declaredOnly = (mode & (BindingMode.Declared | BindingMode.DeclaredOnly | BindingMode.Constructor)) != 0;
            for (TypeInfo current = (TypeInfo)type; current != null; current = declaredOnly ? null : current.GetBaseType())
            {
                IList<ArrayNode> candidates = access.Name != null ? Of(current).Find(access.Name) : Of(current).GetAll();
                if (candidates == null)
                    continue;
                foreach (ArrayNode member in candidates)
                {
                    if ((mode & BindingMode.InstanceOnly) != 0 && member.IsStatic())
                        continue;
                    if (access.Matches(member))
                        return member;
                }
            }
            return null;
        }

        public static ArrayNode Lookup(object type, FieldAccess access, BindingMode mode) => FindMember(type, access, mode);

        public static ArrayNode Bind(object type, FieldAccess access, BindingMode mode) => FindMember(type, access, mode);

        /// <summary>
        /// A nested type by name and arity on the type or, unless declaredOnly, on its bases.
        /// </summary>
        public static TypeInfo FindNestedType(TypeInfo container, string name, int arity, bool declaredOnly)
        {
            for (TypeInfo current = container; current != null; current = declaredOnly ? null : current.GetBaseType())
            {
                IList<ArrayNode> candidates = Of(current).Find(name);
                if (candidates == null)
                    continue;
                foreach (ArrayNode member in candidates)
                {
                    TypeInfo nested = member as TypeInfo;
                    if (nested != null && nested.Flags() == arity)
                        return nested;
                }
            }
            return null;
        }

        /// <summary>
        /// The member of container that stands where member stands in member's own declaring
        /// type (same name, arity and kind), or member itself when container has none.
        /// </summary>
        public static T GetMember<T>(TypeInfo container, T member) where T : ArrayNode
        {
            IList<ArrayNode> candidates = Of(container).Find(member.GetName() ?? string.Empty);
            if (candidates != null)
            {
                foreach (ArrayNode candidate in candidates)
                {
                    T found = candidate as T;
                    if (found != null && found.Flags() == member.Flags() && found.Kind == member.Kind)
                        return found;
                }
            }
            return member;
        }

        /// <summary>
        /// Every member of the name on the type and, unless declaredOnly, on its bases.
        /// </summary>
        public static IList<ArrayNode> rhx4luc0fgd(TypeInfo type, string name, bool declaredOnly)
        {
            List<ArrayNode> result = new List<ArrayNode>();
            for (TypeInfo current = type; current != null; current = declaredOnly ? null : current.GetBaseType())
            {
                IList<ArrayNode> candidates = Of(current).Find(name);
                if (candidates != null)
                    result.AddRange(candidates);
            }
            return result;
        }

        /// <summary>
        /// Every member of the type and, unless declaredOnly, of its bases; InstanceOnly skips
        /// static members. Null when there are none.
        /// </summary>
        public static IList<ArrayNode> CollectNodes(TypeInfo type, BindingMode mode, bool declaredOnly)
        {
            List<ArrayNode> result = new List<ArrayNode>();
            for (TypeInfo current = type; current != null; current = declaredOnly ? null : current.GetBaseType())
            {
                foreach (ArrayNode member in Of(current).GetAll())
                {
                    if ((mode & BindingMode.InstanceOnly) == 0 || !member.IsStatic())
                        result.Add(member);
                }
            }
            return result.Count == 0 ? null : result;
        }

        /// <summary>
        /// The members filed under name on the type and, unless declaredOnly, on its bases; for
        /// DefaultMode, its indexers (FindBindings).
        /// </summary>
        public static IList<ArrayNode> CollectNodes(TypeInfo type, string name, bool declaredOnly)
        {
            if (name == DefaultMode)
                return FindBindings(type, BindingMode.Default, declaredOnly);
            return rhx4luc0fgd(type, name, declaredOnly);
        }

        /// <summary>
        /// The indexers of the type and, unless declaredOnly, of its bases: the properties whose
        /// accessors take index parameters (what an element access on a value of the type can go
        /// to). Null when there are none.
        /// </summary>
        public static IList<ArrayNode> FindBindings(TypeInfo type, BindingMode mode, bool declaredOnly)
        {
            IList<ArrayNode> members = CollectNodes(type, mode, declaredOnly);
            if (members == null)
                return null;
            List<ArrayNode> result = new List<ArrayNode>();
            foreach (ArrayNode member in members)
            {
                ModelProperties.PropertyDefinition property = member as ModelProperties.PropertyDefinition;
                if (property == null)
                    continue;
                if (property.HasGetter() ? property.Get.GetParameters().GetCount() > 0 : property.HasSetter() && property.Set.GetParameters().GetCount() > 1)
                    result.Add(member);
            }
            return result.Count == 0 ? null : result;
        }

        public static TypeInfo Resolve(TypeInfo container, string name, int arity, bool declaredOnly) => FindNestedType(container, name, arity, declaredOnly);

        public static IList<ArrayNode> FindMembers(TypeInfo type, string name, bool declaredOnly) => rhx4luc0fgd(type, name, declaredOnly);

        /// <summary>
        /// The user-defined operators of a kind on the type and, unless declaredOnly, on its
        /// bases, found under the operator's metadata name. Null when there are none.
        /// </summary>
        public static IList<ArrayNode> FindOperator(TypeInfo type, Metadata.Descriptors.ElementDescriptor.NodeKind kind, bool declaredOnly)
        {
            IList<ArrayNode> found = rhx4luc0fgd(type, Metadata.Descriptors.ElementDescriptor.GetName(kind), declaredOnly);
            return found.Count == 0 ? null : found;
        }

        public static IList<ArrayNode> GetOperatorMethods(TypeInfo type, Metadata.Descriptors.ElementDescriptor.NodeKind kind, bool declaredOnly) => FindOperator(type, kind, declaredOnly);

        public static ArrayNode FindConstructor(object type, FieldAccess access, BindingMode mode) => FindMember(type, access, mode);

        /// <summary>
        /// The table of a constructed generic type: the definition's members, each copied with
        /// the type arguments in place of the type parameters (ArrayNode.Substitute) and declared
        /// by the constructed type, under the same names; nested types stay as they are, and a
        /// property's accessors are the copies of its definition's accessors.
        /// </summary>
        public static BindingContext Construct(TypeInfo definition, TypeInfo constructed, Metadata.Signatures.MethodSignature signature)
        {
            BindingContext table = Of(definition);
            // While the members are copied, the constructed type's table holds its nested types,
            // so that a member type nested in it (List<T>.Enumerator) is found again on it
            // without building the table again.
            BindingContext nested = new BindingContext();
            foreach (ArrayNode member in table.all)
            {
                if (member is TypeInfo)
                    nested.Add(member);
            }
            constructed.Bindings = nested;
            BindingContext result = new BindingContext(table.all.Count);
            Dictionary<ArrayNode, ArrayNode> copies = new Dictionary<ArrayNode, ArrayNode>(ReferenceComparers.ReferenceComparer<ArrayNode>.Instance);
            foreach (KeyValuePair<string, List<ArrayNode>> entry in table.byName)
            {
                List<ArrayNode> list = new List<ArrayNode>(entry.Value.Count);
                foreach (ArrayNode member in entry.Value)
                    list.Add(CopyOf(member, constructed, signature, copies));
                result.byName.Add(entry.Key, list);
            }
            foreach (ArrayNode member in table.all)
                result.all.Add(CopyOf(member, constructed, signature, copies));
            foreach (ArrayNode member in result.all)
            {
                ModelProperties.PropertyDefinition property = member as ModelProperties.PropertyDefinition;
                if (property != null)
                    property.MapAccessors(accessor => (ModelMethods.AttributeBuilderSource)CopyOf(accessor, constructed, signature, copies));
            }
            return result;
        }

        private static ArrayNode CopyOf(ArrayNode member, TypeInfo constructed, Metadata.Signatures.MethodSignature signature, Dictionary<ArrayNode, ArrayNode> copies)
        {
            if (member is TypeInfo)
                return member;
            ArrayNode copy;
            if (!copies.TryGetValue(member, out copy))
            {
                copy = member.Substitute(signature);
                copy.SetDeclaringType(constructed);
                copies.Add(member, copy);
            }
            return copy;
        }
    }
}
