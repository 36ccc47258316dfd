/*
 * Base of declared type containers (classes, structs, interfaces and the nested types they
 * hold): it keeps the TypeBuilder, the declared bases, the member nodes in declaration order and
 * the enclosing container, and answers the name lookups code inside it makes (VisitContext).
 * Partial declarations point at their primary part through GetPrimaryPart().
 */
using System.Collections.Generic;
using System.Reflection.Emit;
using ModelTypes;
using MemberModel;
namespace TypeContainers
{
	public abstract partial class ArrayType : CacheBackend, MemberContexts.VisitContext
	{
		public TypeBuilder Builder;

		// The declared base class and interfaces, null when none were written.
		public TypeInfo[] ChildTypes;

		protected List<CacheBackend> childNodes = new List<CacheBackend>();

		// The resolved base class.
		public TypeInfo Owner;

		// This container's own type.
		public TypeInfo Parent;

		// The enclosing container, null at the top of a module.
		public ArrayType EnclosingContainer;

		protected ArrayType primary;

		protected TypeEmit.TypeParameterSet typeParameters;

		public MemberKinds.TypeKind Kind;

		// The members declared here, by name, for lookups into the type while it is built.
		protected MemberTables.BindingContext memberCache = new MemberTables.BindingContext();

		public TypeBuilder jkIg5r5MKl
		{
			get { return Builder; }
		}

		public ModuleCompilation.EmitContext GetOwner()
		{
			return module;
		}

		// Loaded: the TypeBuilder exists; ready: the type has been created.
		public bool IsLoaded()
		{
			return Builder != null;
		}

		public bool IsReady()
		{
			return IsComplete();
		}

		public virtual string ToString2()
		{
			return GetName();
		}

		public virtual string MapName()
		{
			return GetName();
		}

		// The type being defined.
		public TypeInfo GetDefinition()
		{
			return Parent;
		}

		public TypeInfo[] GetDeclaredInterfaces()
		{
			return ChildTypes;
		}

		public MemberTables.BindingContext nXfeu6NeXF()
		{
			return memberCache;
		}

		public MemberTables.BindingContext GetMemberCache()
		{
			return memberCache;
		}

		// The type as code inside it sees it (with its own type parameters as arguments).
		public TypeInfo Ao0aM9IOQbc()
		{
			return Parent;
		}

		public TypeInfo GetCurrentType()
		{
			return Parent;
		}

		public TypeInfo kweelg6FpS()
		{
			return Parent;
		}

		public TypeInfo QeJe7AMrSK()
		{
			return Parent;
		}

		// The member list new declarations are added to.
		public List<CacheBackend> YcEePfJ7lW()
		{
			return childNodes;
		}

		// Field initializers, run by the constructors in declaration order.
		protected List<Pipeline.CompositeStage> initializers;

		public void AddFieldInitializer(CacheBackend member, Pipeline.CompositeStage initializer)
		{
			if (initializers == null)
			{
				initializers = new List<Pipeline.CompositeStage>();
			}
			initializers.Add(initializer);
		}

		// The field initializers AddFieldInitializer gathered; null when there are none.
		public List<Pipeline.CompositeStage> GetInitializers()
		{
			return initializers;
		}

		public ArrayType GetPartialContainer()
		{
			return GetPrimaryPart();
		}

		public bool HasInstanceFields()
		{
			foreach (CacheBackend node in childNodes)
			{
				if (node is Checksums.ChecksumCalculator && !node.GetModifiers().HasFlag(ModifierFlags.ModifierFlags.STATIC))
				{
					return true;
				}
			}
			return false;
		}

		public void AddMember(CacheBackend member)
		{
			childNodes.Add(member);
		}

		public void PAHZsbK4vS(CacheBackend member)
		{
			AddMember(member);
		}

		public Sinks.DiagnosticSink Report()
		{
			return diagnostics;
		}

		// Takes the first declared base that is a class as the base type.
		public void UpdateBaseType()
		{
			if (ChildTypes != null && ChildTypes.Length > 0 && ChildTypes[0] != null && ChildTypes[0].IsClass())
			{
				Owner = ChildTypes[0];
			}
		}

		public List<CacheBackend> GetMembers()
		{
			return childNodes;
		}

		public IEnumerable<ArrayType> GetChildren()
		{
			foreach (CacheBackend node in childNodes)
			{
				ArrayType child = node as ArrayType;
				if (child != null)
				{
					yield return child;
				}
			}
		}

		public ModuleCompilation.EmitContext GetModule()
		{
			return module;
		}

		public ModuleCompilation.EmitContext GetCompiler()
		{
			return module;
		}

		public Sinks.DiagnosticSink Reporter()
		{
			return diagnostics;
		}

		public Sinks.DiagnosticSink GetReport()
		{
			return diagnostics;
		}

		public ModuleCompilation.EmitContext ModuleRegistry
		{
			get { return module; }
		}

		// The module, which keeps the attributes written for the assembly or module as a whole.
		public ModuleCompilation.EmitContext GetRegistry()
		{
			return module;
		}

		public ModuleCompilation.EmitContext MemberRegistry()
		{
			return module;
		}

		// The primary part of a partial declaration; the container itself otherwise.
		public ArrayType GetPrimaryPart()
		{
			return primary ?? this;
		}

		// True for a secondary part of a partial declaration, which defers to its primary part.
		public bool IsSecondaryPart()
		{
			return primary != null && primary != this;
		}

		// True inside a generic type declaration.
		public bool IsGenericContext()
		{
			return typeParameters != null || (EnclosingContainer != null && EnclosingContainer.IsGenericContext());
		}

		// The type the declaration stands for, where its nested types are looked up first (as the
		// first commit's callers use it; Owner is its base class).
		public TypeInfo GetBaseType()
		{
			return Parent;
		}

		public TypeEmit.TypeParameterSet GetMemberTable()
		{
			return typeParameters;
		}

		public TypeInfo[] OCkexVVWaS()
		{
			return ChildTypes;
		}

		// Set on the view a container is shown through; the root of a view tree carries one.
		public object NraaoRYj7Nw()
		{
			return null;
		}

		public bool IsImported()
		{
			return Builder == null;
		}

		public bool IsComplete()
		{
			return Builder != null && Builder.IsCreated();
		}

		public override bool Define()
		{
			return true;
		}

		// Checks the members once the type is defined; containers with members override it.
		public virtual void VerifyMembers()
		{
		}

		public virtual bool IsResolved()
		{
			return Parent != null;
		}

		public virtual string GetDisplayName()
		{
			return GetName();
		}

		public override void Accept(ModuleArchive.ModuleArchive2 archive)
		{
			foreach (CacheBackend node in childNodes)
			{
				ArrayType child = node as ArrayType;
				if (child != null)
				{
					child.Accept(archive);
				}
			}
		}

		public override TypeInfo GetDocumentRange()
		{
			return Parent;
		}

		public override TypeEmit.TypeParameterSet GetSourceSpan()
		{
			return typeParameters;
		}

		public override TypeEmit.TypeParameterSet GetPages()
		{
			return typeParameters;
		}

		public override CacheBackend GetStringTable()
		{
			return this;
		}

		public override bool IsEmpty()
		{
			return false;
		}

		public override ModuleCompilation.EmitContext GetCursor()
		{
			return module;
		}

		public override MethodDispatch.CallContext LookupEntry(string name, int arity)
		{
			return EnclosingContainer != null ? EnclosingContainer.LookupEntry(name, arity) : null;
		}

		public override Syntax.ExpressionNode EvaluateQuery(string name, int arity, Lookup.BindingKind kind, Context.SourceLocation location)
		{
			return EnclosingContainer != null ? EnclosingContainer.EvaluateQuery(name, arity, kind, location) : null;
		}

		public override Syntax.ExpressionNode FindByName(string name)
		{
			return EnclosingContainer != null ? EnclosingContainer.FindByName(name) : null;
		}

		// Completion names: the members declared here, the static members of the base types,
		// then those of what encloses the type.
		public override void CollectCompletionNames(string prefix, List<string> results)
		{
			foreach (CacheBackend node in childNodes)
			{
				string memberName = node.GetName();
				if (memberName != null && memberName.StartsWith(prefix, System.StringComparison.Ordinal))
				{
					results.Add(memberName);
				}
			}
			IList<ModelMembers.ArrayNode> inherited = Owner == null ? null : MemberTables.BindingContext.CollectNodes(Owner, Bindings.BindingMode.Default, false);
			if (inherited != null)
			{
				foreach (ModelMembers.ArrayNode member in inherited)
				{
					string memberName = member.GetName();
					if (member.IsStatic() && memberName != null && memberName.StartsWith(prefix, System.StringComparison.Ordinal))
					{
						results.Add(memberName);
					}
				}
			}
			if (EnclosingContainer != null)
			{
				EnclosingContainer.CollectCompletionNames(prefix, results);
			}
			else
			{
				base.CollectCompletionNames(prefix, results);
			}
		}

		// The attributes written on the declaration; null when none were.
		protected ItemRegistry.ItemCollection attributes;

		public ItemRegistry.ItemCollection GetItems()
		{
			return attributes;
		}

		/// <summary>
		/// A type declared in this container.
		/// </summary>
		public void AddDeclaredType(ArrayType type)
		{
			AddMember(type);
		}

		/// <summary>
		/// The part that holds the declaration's shared state (itself unless partial).
		/// </summary>
		public ArrayType GetContainer()
		{
			return GetPartialContainer();
		}

		/// <summary>
		/// The constraint clauses written after the declaration, each given to the type parameter it
		/// names; a clause naming no type parameter of the declaration is reported.
		/// </summary>
		public void SetItems(List<EntityMerge.MergeProcessor> clauses)
		{
			foreach (EntityMerge.MergeProcessor clause in clauses)
			{
				TypeParameterDeclarations.CallNode parameter = typeParameters == null ? null : typeParameters.FindByName(clause.Context().Name);
				if (parameter == null)
				{
					diagnostics.Report(699, clause.Reporter(), "{0}", clause.Context().Name);
					continue;
				}
				parameter.SetConstraints(clause);
			}
		}
	}
}
