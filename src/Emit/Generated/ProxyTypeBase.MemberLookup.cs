/*
 * Models a class emitted at runtime for a scripting compiler. EvaluateQuery resolves a name in three
 * steps: the zero-arity member table, then a nested type of the type or its bases, then the
 * container the type is declared in (the module registry for a type in none). Default-binding, zero-arity answers are cached by name. Sealed, frozen and hidden
 * state share one flags field. TypeWrapper answers the same queries for another ArrayType, without
 * a cache. ContainsMember reports a cyclic dependency when a symbol is absent, and DerivesFrom
 * walks the parent chain.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Emit.Generated
{
	/// <summary>
	/// A data structure that contains the information to define and construct an object
	/// represents a class.
	/// </summary>
	public abstract partial class ProxyTypeBase : TypeContainers.ArrayType, TypeDefinitions.FieldSource, DefinitionAttributes.ICustomAttributes
	{
		/// <summary>
		/// Fills the two static name tables once per process. "void" appears in both ModifierNames
		/// and SpecialNames.
		/// </summary>
		static ProxyTypeBase()
		{
			ModifierNames = new string[] {
				"void"
			};

			SpecialNames = new string[] {
				"void",
				"task"
			};
		}

		public virtual bool CanOverride() => false;

		public override string GetDisplayName()
		{
			return "class";
		}

		/// <summary>
		/// Forwards each query to the wrapped ArrayType. Member lookups that the wrapped type's
		/// member table cannot answer fall back to its module registry.
		/// </summary>
		public struct TypeWrapper : MemberContexts.VisitContext, LAGbpMl7ehLMrm3ihES.BindingContext
		{
			// The class being wrapped.
			private TypeContainers.ArrayType wrapped;

			public TypeWrapper(TypeContainers.ArrayType cls)
			{
				wrapped = cls;
			}

			public CompilationContexts.Binder GetContext()
			{
				return wrapped.FindModule();
			}

			public ModelTypes.TypeInfo GetDocumentRange()
			{
				return wrapped.GetPrimaryPart().GetBaseType();
			}

			public TypeEmit.TypeParameterSet GetSourceSpan()
			{
				return wrapped.GetPrimaryPart().GetMemberTable();
			}

			public MemberModel.CacheBackend GetStringTable()
			{
				return wrapped;
			}

			public bool IsEmpty()
			{
				return wrapped.IsComplete();
			}

			public bool IsClosed()
			{
				return wrapped.IsLoaded();
			}

			public bool IsFinalized()
			{
				return wrapped.IsReady();
			}

			public ModuleCompilation.EmitContext GetCursor()
			{
				return wrapped.GetOwner();
			}

			public ModuleCompilation.EmitContext GetCompilationContext()
			{
				return GetCursor();
			}

			public string GetName()
			{
				return wrapped.GetName();
			}

			public MethodDispatch.CallContext LookupEntry(string name, int paramCount)
			{
				return null;
			}

			public Syntax.ExpressionNode FindByName(string name)
			{
				return wrapped.ModuleRegistry.LookupType(name);
			}

			/// <summary>
			/// Works like the class's own EvaluateQuery, but keeps no cache and tries no runtime
			/// member. The caller's location is carried into the TypeLookup it returns.
			/// </summary>
			public Syntax.ExpressionNode EvaluateQuery(string name, int paramCount, Lookup.BindingKind kind, Context.SourceLocation location)
			{
				// Only zero-arity names can match the member table, so any other arity goes
				// straight to the registry.
				if (paramCount != 0)
				{
					return wrapped.ModuleRegistry.FindMember(name, paramCount, kind, location);
				}

				TypeEmit.TypeParameterSet parameters = GetSourceSpan();

				if (parameters == null)
				{
					return wrapped.ModuleRegistry.FindMember(name, paramCount, kind, location);
				}

				TypeParameterDeclarations.CallNode call = parameters.FindByName(name);

				if (call == null)
				{
					return wrapped.ModuleRegistry.FindMember(name, paramCount, kind, location);
				}

				return new Metadata.Helpers.TypeLookup(call, location);
			}
		}

		/// <summary>
		/// Mark the type as sealed.
		/// </summary>
		public void MarkSealed()
		{
			flags |= MemberFlags.Sealed;
		}

		/// <summary>
		/// Mark the type as frozen.
		/// </summary>
		public void MarkFrozen()
		{
			flags |= MemberFlags.Frozen;
		}

		/// <returns>Is the type a sealed declaration?</returns>
		public bool IsSealed()
		{
			return (flags & MemberFlags.Sealed) != 0;
		}

		/// <returns>Has the type been frozen?</returns>
		public bool IsFrozen()
		{
			return (flags & MemberFlags.Frozen) != 0;
		}

		/// <returns>Is the type hidden?</returns>
		public bool IsHidden()
		{
			return (flags & MemberFlags.Hidden) != 0;
		}

		/// <summary>
		/// Sets or clears only the Hidden bit and leaves Sealed and Frozen as they were.
		/// </summary>
		public void SetHidden(bool value)
		{
			if (value)
				flags |= MemberFlags.Hidden;
			else
				flags &= ~MemberFlags.Hidden;
		}

		public override void Accept(ModuleArchive.ModuleArchive2 gcx)
		{
			// When IsSecondaryPart() is true the visitor stops here and childNodes are not visited.
			if (IsSecondaryPart())
				return;

			foreach (MemberModel.CacheBackend node in childNodes)
				node.Accept(gcx);
		}

		public override bool IsResolved()
		{
			// When IsSecondaryPart() is true, resolution is taken from GetPrimaryPart() instead of the base
			// implementation.
			if (IsSecondaryPart())
				return GetPrimaryPart().IsResolved();

			return base.IsResolved();
		}

		bool TypeDefinitions.FieldSource.IsInternalsVisibleTo(AssemblyHandles.AssemblyHandle target)
		{
			return GetOwner().GetCompiledAssembly() == target;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool ContainsMember(MemberDeclarations.AttributeSpec symbol)
		{
			// Searches the member list and one level of nested members, comparing each by
			// reference to the symbol's ModelMember.
			ModelTypes.TypeInfo[] members = GetPrimaryPart().OCkexVVWaS();

			if (members != null)
			{
				// Is it in this type; a member?
				foreach (ModelTypes.TypeInfo member in members)
				{
					if (member == symbol.ModelMember)
					{
						return true;
					}

					if (member == null)
					{
						return true;
					}

					IList<ModelTypes.TypeInfo> nested = member.ODGaqpOqIZP();

					if (nested != null)
					{
						foreach (ModelTypes.TypeInfo nestedMember in nested)
						{
							if (nestedMember == symbol.ModelMember)
							{
								return true;
							}
						}
					}
				}
			}

			// Reached only when no match was found. The symbol's ModelMember is passed to
			// BbP4BXOnDa0, then error 540 is reported with both symbols' GetDiagnosticText() values.
			this.FindDiagnosticSink().BbP4BXOnDa0(symbol.ModelMember);

			this.FindDiagnosticSink().h494BMUOpMm(540,
				symbol.irVa6s446EH(),
				"Cyclic dependency involving",
				symbol.GetDiagnosticText(),
				symbol.ModelMember.GetDiagnosticText()
			);

			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool DerivesFrom(ModelTypes.TypeInfo other)
		{
			// Discontinue the search when the actual
			// declarations are not found.
			if (Builder == null)
			{
				return false;
			}

			// Walk the 'super' chain, checking to see if we 
			//  are a subtype of the other type
			ModelTypes.TypeInfo temp = Parent;
			// The search starts at Parent, not this type, and compares AMN4uXapeNY() values. For C
			// : B : A, DerivesFrom(A) checks B, then A, and returns true.
			do
			{
				if (temp.AMN4uXapeNY() == other.AMN4uXapeNY())
				{
					return true;
				}

				// Moves one step up the chain. The loop ends when eIwaqfFtswQ() returns null.
				temp = temp.eIwaqfFtswQ();
			}
			while (temp != null);

			return false;
		}

		/// <summary>
		/// Get a symbol by name, type parameters, and relationship.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override Syntax.ExpressionNode EvaluateQuery(string name, int paramCount, Lookup.BindingKind relationship, Context.SourceLocation context)
		{
			Syntax.ExpressionNode symbol;

			// Is the symbol cached?
			if (paramCount == 0 && memberCache.TryGetValue(name, out symbol) && relationship != Lookup.BindingKind.Direct)
			{
				// Direct lookups bypass the cache. A cached null is returned as a hit, so a name
				// that once failed is not searched again.
				return symbol;
			}

			symbol = null;

			if (paramCount == 0)
			{
				// Zero-arity names are first matched against the member table, with the default
				// source location.
				TypeEmit.TypeParameterSet parameters = GetMemberTable();

				if (parameters != null)
				{
					TypeParameterDeclarations.CallNode call = parameters.FindByName(name);

					if (call != null)
						symbol = new Metadata.Helpers.TypeLookup(call, global::Context.SourceLocation.gtw43pt4v0B);
				}
			}

			if (symbol == null)
			{
				// If the base type yields a member, it is used when IsUsableFrom(this) accepts it or
				// the binding is Direct. Otherwise the registry is asked.
				ModelTypes.TypeInfo member = CreateRuntimeMember(name, paramCount);

				if (member != null && (member.IsUsableFrom(this) || relationship == Lookup.BindingKind.Direct))
				{
					symbol = new Rewriting.PassthroughNode(member, global::Context.SourceLocation.gtw43pt4v0B);
				}
				else
				{
					// The value is read before and after the registry lookup. If it changed, the
					// result is returned without being cached.
					int version = FindModule().O2unWMou62().Qia4B8Hr96Y();

					// The container the type is declared in (an enclosing type, a namespace part
					// with its usings) answers next; the module answers for a type in none.
					symbol = EnclosingContainer != null ? EnclosingContainer.EvaluateQuery(name, paramCount, relationship, context) : ModuleRegistry.FindMember(name, paramCount, relationship, context);

					if (version != FindModule().O2unWMou62().Qia4B8Hr96Y())
					{
						return symbol;
					}
				}
			}

			// Only zero-arity Default lookups are stored, and null results are stored too.
			if (paramCount == 0 && relationship == Lookup.BindingKind.Default)
			{
				memberCache[name] = symbol;
			}

			return symbol;
		}

		/// <summary>
		/// Builds the member from GetPrimaryPart().GetBaseType(), passing false as the last argument.
		/// </summary>
		private ModelTypes.TypeInfo CreateRuntimeMember(string name, int paramCount)
		{
			return MemberTables.BindingContext.FindNestedType(GetPrimaryPart().GetBaseType(), name, paramCount, false);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Bind(ModelTypes.TypeInfo symbol, bool throwErrorOnNoMemRep, ref MemberTables.BindingContext gen)
		{
			// Every call throws, and the type's name is included in the message.
			throw new System.NotSupportedException("Not a runtime type: " + GetName());
		}
	}
}
