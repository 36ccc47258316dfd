/*
 * A namespace as a lookup scope: it has a name, an enclosing scope, child namespaces and the types
 * declared in it under their name and arity. Lookups answer a type, a child namespace, or null when
 * the name is not found here.
 */
using System.Collections.Generic;
using Context;
using ModelTypes;
using Lookup;
using MemberContexts;
using Syntax;

namespace NamespaceScopes
{
    public class LookupScope
    {
        private readonly string name;
        private readonly LookupScope parent;
        private readonly Dictionary<string, LookupScope> namespaces = new Dictionary<string, LookupScope>();
        private readonly Dictionary<string, IList<TypeInfo>> types = new Dictionary<string, IList<TypeInfo>>();
        private readonly Dictionary<KeyValuePair<string, int>, TypeInfo> typesByArity = new Dictionary<KeyValuePair<string, int>, TypeInfo>();

        public LookupScope()
        {
            name = string.Empty;
        }

        public LookupScope(LookupScope parent, string name)
        {
            this.parent = parent;
            this.name = name;
        }

        public virtual string GetName()
        {
            return name;
        }

        /// <summary>
        /// The dotted name from the outermost named scope down to this one; the root shows empty.
        /// </summary>
        public virtual string GetDisplayName()
        {
            if (parent == null || parent.GetName().Length == 0)
                return name;
            return parent.GetDisplayName() + Messages.StringTable.Get(25006) + name;
        }

        /// <summary>
        /// The enclosing scope, null for the root.
        /// </summary>
        public LookupScope GetParent()
        {
            return parent;
        }

        /// <summary>
        /// The namespace of that dotted name below this one; with create, missing levels are made
        /// on the way, otherwise a missing level gives null. An empty name is this namespace.
        /// </summary>
        public LookupScope GetNamespace(string dottedName, bool create)
        {
            LookupScope scope = this;
            if (string.IsNullOrEmpty(dottedName))
                return scope;
            foreach (string part in dottedName.Split('.'))
            {
                LookupScope child;
                if (!scope.namespaces.TryGetValue(part, out child))
                {
                    if (!create)
                        return null;
                    child = new LookupScope(scope, part);
                    scope.namespaces.Add(part, child);
                }
                scope = child;
            }
            return scope;
        }

        public bool TryGetNamespace(string childName, out LookupScope scope)
        {
            return namespaces.TryGetValue(childName, out scope);
        }

        /// <summary>
        /// Every type declared here under the name, whatever its arity; null when there is none.
        /// </summary>
        public IList<TypeInfo> GetTypesByName(string typeName)
        {
            IList<TypeInfo> list;
            return types.TryGetValue(typeName, out list) ? list : null;
        }

        /// <summary>
        /// Finds the type of that name and arity. A negative arity probes for the name with any
        /// other arity, so a caller can tell that type arguments were wrong.
        /// </summary>
        public virtual TypeInfo LookupType(VisitContext context, string typeName, int arity, BindingKind kind, SourceLocation location)
        {
            if (arity >= 0)
            {
                TypeInfo found;
                return typesByArity.TryGetValue(new KeyValuePair<string, int>(typeName, arity), out found) ? found : null;
            }
            foreach (KeyValuePair<KeyValuePair<string, int>, TypeInfo> entry in typesByArity)
            {
                if (entry.Key.Key == typeName && entry.Key.Value != -arity - 1)
                    return entry.Value;
            }
            return null;
        }

        /// <summary>
        /// A type wins over a namespace of the same name; a namespace is only found without type
        /// arguments.
        /// </summary>
        public virtual ExpressionNode LookupTypeOrNamespace(VisitContext context, string childName, int arity, BindingKind kind, SourceLocation location)
        {
            TypeInfo type = LookupType(context, childName, arity, kind, location);
            if (type != null)
                return new Rewriting.PassthroughNode(type, location);
            LookupScope scope;
            if (arity == 0 && TryGetNamespace(childName, out scope))
                return new NamespaceExpressions.BindingNode(scope, location);
            return null;
        }

        /// <summary>
        /// The entity a completion for the name would offer here, or null when there is none.
        /// </summary>
        public virtual ExpressionNode GetCompletions(VisitContext context, string prefix, int arity, BindingKind kind, SourceLocation location)
        {
            return LookupTypeOrNamespace(context, prefix, arity, kind, location);
        }

        public virtual LookupScope GetCompetionInfo(VisitContext context, string prefix, int arity)
        {
            LookupScope scope;
            return TryGetNamespace(prefix, out scope) ? scope : null;
        }

        /// <summary>
        /// The names of the child namespaces and types declared here (completion offers them).
        /// </summary>
        public IEnumerable<string> GetNames()
        {
            foreach (string childName in namespaces.Keys)
                yield return childName;
            foreach (string typeName in types.Keys)
                yield return typeName;
        }

        /// <summary>
        /// Files a type declared here under its name and arity.
        /// </summary>
        public void AddType(TypeInfo type)
        {
            IList<TypeInfo> list;
            if (!types.TryGetValue(type.GetName(), out list))
            {
                list = new List<TypeInfo>();
                types.Add(type.GetName(), list);
            }
            list.Add(type);
            typesByArity[new KeyValuePair<string, int>(type.GetName(), type.ahua6BB3Rod())] = type;
        }
    }
}
