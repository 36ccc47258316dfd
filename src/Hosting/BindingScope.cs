/*
 * The names in force in one namespace part of a source file: the namespace it declares, its using
 * aliases, and the enclosing scope. It is a container like a type declaration, so the visitor walks
 * the types declared in it. Lookups try the declared namespace and its parents first, then the
 * aliases, and last the enclosing scope.
 */
using System.Collections.Generic;
using TypeContainers;
using Context;
using ModelTypes;
using MemberNames;
using Lookup;
using MemberModel;
using MethodDispatch;
using MemberContexts;
using Syntax;
using TypeEmit;
using NamespaceScopes;

namespace Hosting
{
    public class BindingScope : ArrayType
    {
        private readonly LookupScope declared;
        private readonly CacheOptions name;
        private readonly Dictionary<string, ExpressionNode> aliases = new Dictionary<string, ExpressionNode>();

        /// <summary>
        /// The scope this one is nested in; null at the top of a file.
        /// </summary>
        public readonly VisitContext EnclosingScope;

        public BindingScope(ModuleCompilation.EmitContext host, LookupScope declared, CacheOptions name, VisitContext parent)
        {
            module = host;
            // The declarations of the namespace report where the module does.
            diagnostics = host == null ? null : host.GetDiagnosticSink();
            this.declared = declared;
            this.name = name;
            EnclosingScope = parent;
        }

        public ModuleCompilation.EmitContext Host()
        {
            return module;
        }

        /// <summary>
        /// A simple name looked up among the members that `using static` directives of the
        /// enclosing namespace parts import. The namespace parts built here record no static
        /// imports, so there is never such a member and the result is null.
        /// </summary>
        public static ExpressionModel.Expression2 Lookup(Data.Options.OptionSet options, string name, int arity, SourceLocation location)
        {
            return null;
        }

        /// <summary>
        /// The namespace that this part of the file declares.
        /// </summary>
        public LookupScope GetDeclaredNamespace()
        {
            return declared;
        }

        /// <summary>
        /// The declared namespace name; each link names one more enclosing level.
        /// </summary>
        public CacheOptions GetDeclaredName()
        {
            return name;
        }

        /// <summary>
        /// The target of a using alias of that name; null when there is none.
        /// </summary>
        public ExpressionNode LookupAlias(string alias)
        {
            ExpressionNode target;
            return aliases.TryGetValue(alias, out target) ? target : null;
        }

        /// <summary>
        /// A type of that name, without type arguments, in the declared namespace, else through
        /// an alias.
        /// </summary>
        public ExpressionNode LookupType(string typeName)
        {
            ExpressionNode found = declared.LookupTypeOrNamespace(this, typeName, 0, BindingKind.Type, SourceLocation.None);
            return found ?? LookupAlias(typeName);
        }

        /// <summary>
        /// The extension methods of that name and arity for calls on target, searched from the
        /// given level of enclosing namespaces outwards. No extension methods are looked up in
        /// namespaces here, so there are none.
        /// </summary>
        public CallContext ResolveCall(VisitContext target, string methodName, int arity, int position)
        {
            return null;
        }

        // A namespace part of a file sits in no type, type parameter list or member.
        public override TypeInfo GetDocumentRange() { return null; }
        public override TypeParameterSet GetSourceSpan() { return null; }
        public override CacheBackend GetStringTable() { return null; }
        public override bool IsFinalized() { return false; }

        public override string GetName()
        {
            return declared.GetDisplayName();
        }

        /// <summary>
        /// No member is declared directly in a namespace part.
        /// </summary>
        public override CallContext LookupEntry(string entryName, int arity)
        {
            return null;
        }

        /// <summary>
        /// Looks the name up in the declared namespace, then among the aliases, then in each
        /// enclosing namespace, and last in the enclosing scope.
        /// </summary>
        public override ExpressionNode EvaluateQuery(string lookupName, int arity, BindingKind kind, SourceLocation location)
        {
            ExpressionNode found = declared.LookupTypeOrNamespace(this, lookupName, arity, kind, location) ?? LookupAlias(lookupName);
            for (LookupScope parent = declared.GetParent(); found == null && parent != null; parent = parent.GetParent())
                found = parent.LookupTypeOrNamespace(this, lookupName, arity, kind, location);
            if (found != null || EnclosingScope == null)
                return found;
            return EnclosingScope.EvaluateQuery(lookupName, arity, kind, location);
        }

        public override ExpressionNode FindByName(string typeName)
        {
            return LookupType(typeName);
        }

        /// <summary>
        /// Completion names: the namespaces and types of the declared namespace and of each one
        /// enclosing it, the aliases, then those of the enclosing scope.
        /// </summary>
        public override void CollectCompletionNames(string prefix, List<string> results)
        {
            for (LookupScope scope = declared; scope != null; scope = scope.GetParent())
            {
                foreach (string childName in scope.GetNames())
                {
                    if (childName.StartsWith(prefix, System.StringComparison.Ordinal))
                        results.Add(childName);
                }
            }
            foreach (string alias in aliases.Keys)
            {
                if (alias.StartsWith(prefix, System.StringComparison.Ordinal))
                    results.Add(alias);
            }
            CacheBackend outer = EnclosingScope as CacheBackend;
            if (outer != null)
                outer.CollectCompletionNames(prefix, results);
        }

        /// <summary>
        /// A namespace takes no attributes.
        /// </summary>
        public override System.AttributeTargets GetAttributeTargets()
        {
            return (System.AttributeTargets)0;
        }

        public override void WriteDefinition(EmitSupport.EmitContext attribute, ModelMethods.AttributeBuilderSource constructor, byte[] data, AttributeEmission.AttributeRegistry registry)
        {
            throw new System.NotSupportedException();
        }

        private readonly List<BindingScope> children = new List<BindingScope>();
        private readonly List<EmitterCore.MemberEmitterBase> usings = new List<EmitterCore.MemberEmitterBase>();
        private readonly List<FallbackEmit.FallbackEmitter> aliasDirectives = new List<FallbackEmit.FallbackEmitter>();
        private readonly List<ItemRegistry.ItemCollection> releasedItems = new List<ItemRegistry.ItemCollection>();

        /// <summary>
        /// A type or a nested namespace part has been declared in this part; using directives may no
        /// longer follow.
        /// </summary>
        public bool HasDeclarations;

        /// <summary>
        /// Set by the parser for a namespace part written with a file-wide form.
        /// </summary>
        public bool jaE4rORVess;

        /// <summary>
        /// A namespace part nested in parent, declaring the namespace name below parent's.
        /// </summary>
        public BindingScope(CacheOptions name, BindingScope parent)
            : this(parent.Host(), parent.declared.GetNamespace(name.ToString(), true), name, parent)
        {
        }

        /// <summary>
        /// The namespace part this one is nested in; null at the top of a file.
        /// </summary>
        public new BindingScope Parent
        {
            get { return EnclosingScope as BindingScope; }
        }

        public void AddChild(BindingScope child)
        {
            children.Add(child);
        }

        public IList<BindingScope> GetChildren()
        {
            return children;
        }

        /// <summary>
        /// A using directive of this part (a namespace or a static class imported).
        /// </summary>
        public void AddMember(EmitterCore.MemberEmitterBase directive)
        {
            usings.Add(directive);
        }

        /// <summary>
        /// A using alias or extern alias directive of this part.
        /// </summary>
        public void AddEmitter(FallbackEmit.FallbackEmitter directive)
        {
            aliasDirectives.Add(directive);
        }

        public IList<EmitterCore.MemberEmitterBase> GetUsings()
        {
            return usings;
        }

        public IList<FallbackEmit.FallbackEmitter> GetAliasDirectives()
        {
            return aliasDirectives;
        }

        /// <summary>
        /// Attributes written where this part takes none; kept with the part after they were reported.
        /// </summary>
        public void ReleaseItems(ItemRegistry.ItemCollection items)
        {
            releasedItems.Add(items);
        }
    }
}
