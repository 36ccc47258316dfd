/*
 * The state and overridable steps of ProxyTypeBase that its two first-commit halves use: the
 * static name tables, the sealed/frozen/hidden flags, the zero-arity member cache, the member-name
 * bookkeeping of CollectMemberNames, and the virtual steps (type attributes, base types, checks,
 * emission) that each kind of type declaration overrides.
 */
using System.Collections.Generic;
using System.Reflection;

namespace Emit.Generated
{
	public abstract partial class ProxyTypeBase
	{
		public static readonly string[] ModifierNames;
		public static readonly string[] SpecialNames;

		private MemberFlags flags;

		/// <summary>
		/// FindMember's cache of zero-arity Default lookups; a null value records a failed name.
		/// </summary>
		private readonly Dictionary<string, Syntax.ExpressionNode> memberCache = new Dictionary<string, Syntax.ExpressionNode>();

		private bool hasUnnamedMember;
		private string lastMemberName;

		/// <summary>
		/// The interface methods still to implement; set by CanEmitMembers for structs and
		/// classes only, and null when they list no interface methods.
		/// </summary>
		protected TypeWrapperFactory typeWrapper;

		public TypeWrapperFactory GetPendingImplementations()
		{
			return typeWrapper;
		}

		/// <summary>
		/// Counts of compiler-made members this type holds (lambda methods, cache fields, hoisted
		/// fields); each new member takes the next number for its name.
		/// </summary>
		private int lambdaCount;
		public int CacheFieldCount;
		public int FieldCount;

		/// <summary>
		/// The number the next proxy method made on this type takes for its name.
		/// </summary>
		public int ProxyMethodCount;

		/// <summary>
		/// The declared name of this type with its type parameters and location.
		/// </summary>
		public MemberNames.CacheOptions GetDeclaredName()
		{
			return new MemberNames.CacheOptions(name, typeParameters, location);
		}

		public int GetLambdaCount()
		{
			return lambdaCount;
		}

		public void SetLambdaCount(int value)
		{
			lambdaCount = value;
		}

		/// <summary>
		/// The type that receives the compiler-made members of code declared in this one: the
		/// type itself.
		/// </summary>
		public ProxyTypeBase GetProxyType()
		{
			return this;
		}

		/// <summary>
		/// Defines the type now if it is not complete yet, so its members exist before they are
		/// looked up.
		/// </summary>
		public void EnsureInitialized()
		{
			if (!IsComplete())
			{
				Define();
			}
		}

		/// <summary>
		/// The member whose declaration names the base class while members are defined; null
		/// when none does.
		/// </summary>
		protected MemberDeclarations.AttributeSpec activeMember;

		/// <summary>
		/// The attributes applied to this declaration.
		/// </summary>
		protected ItemRegistry.ItemCollection NameChecker
		{
			get
			{
				return handler;
			}
		}

		/// <summary>
		/// The compilation context whose options (warning level) apply to this declaration.
		/// </summary>
		private ModuleCompilation.EmitContext Context()
		{
			return GetModule();
		}

		/// <summary>
		/// The declaration that speaks for all parts of a partial type: the first part.
		/// </summary>
		public ProxyTypeBase PrimaryDefinition()
		{
			return (ProxyTypeBase)(primary ?? this);
		}

		/// <summary>
		/// Compiler-generated declarations draw no warnings about their members.
		/// </summary>
		public bool SuppressesWarnings()
		{
			return (Flags & MemberModel.CacheBackend.EntryFlags.Generated) != 0;
		}

		/// <summary>
		/// Whether a sealed base class is an error for this kind; kinds with a fixed base
		/// (enums, delegates, structs) never check it.
		/// </summary>
		protected virtual bool ShouldCheckOwner()
		{
			return true;
		}

		/// <summary>
		/// Whether this kind adds members of its own after the declared ones; the base adds none.
		/// </summary>
		protected virtual bool HasDefaultMembers()
		{
			return false;
		}

		/// <summary>
		/// Adds the members HasDefaultMembers announced; kinds that answer true override it.
		/// </summary>
		protected virtual void AddDefaultMembers()
		{
			throw new System.NotSupportedException(GetName());
		}

		/// <summary>
		/// Whether the sealed modifier is meaningful for this kind.
		/// </summary>
		protected virtual bool AllowsSealing()
		{
			return true;
		}

		/// <summary>
		/// A type no other type can derive from: sealed by declaration or by kind.
		/// </summary>
		public bool IsFinalType()
		{
			return IsSealed() || (modifiers & ModifierFlags.ModifierFlags.SEALED) != 0;
		}

		/// <summary>
		/// Puts an applied attribute on the TypeBuilder.
		/// </summary>
		public override void WriteDefinition(EmitSupport.EmitContext attribute, ModelMethods.AttributeBuilderSource constructor, byte[] data, AttributeEmission.AttributeRegistry registry)
		{
			Builder.SetCustomAttribute(constructor.GetConstructor(), data);
		}

		/// <summary>
		/// The name written into the default-member attribute: the one member name
		/// CollectMemberNames found.
		/// </summary>
		protected string GetDefaultMemberName()
		{
			return lastMemberName;
		}

		/// <summary>
		/// Visibility and nesting from the declared modifiers; kinds add their own layout and
		/// semantics bits on top. A type the parser declared inside another type is nested.
		/// </summary>
		protected virtual TypeAttributes GetTypeAttributes()
		{
			bool isPublic = (modifiers & ModifierFlags.ModifierFlags.PUBLIC) != 0;
			if (GetDeclaringType() == null && !(EnclosingContainer is ProxyTypeBase))
			{
				return isPublic ? TypeAttributes.Public : TypeAttributes.NotPublic;
			}
			if (isPublic)
			{
				return TypeAttributes.NestedPublic;
			}
			if ((modifiers & ModifierFlags.ModifierFlags.PROTECTED) != 0)
			{
				return (modifiers & ModifierFlags.ModifierFlags.INTERNAL) != 0 ? TypeAttributes.NestedFamORAssem : TypeAttributes.NestedFamily;
			}
			if ((modifiers & ModifierFlags.ModifierFlags.INTERNAL) != 0)
			{
				return TypeAttributes.NestedAssembly;
			}
			return TypeAttributes.NestedPrivate;
		}

		/// <summary>
		/// The resolved base list; baseClass receives the expression naming the base class when
		/// the list has one. Kinds with a fixed base (enums, delegates) set Owner themselves and
		/// return null.
		/// </summary>
		protected virtual ModelTypes.TypeInfo[] GetInterfaces(out Syntax.ExpressionNode baseClass)
		{
			baseClass = null;
			List<Syntax.ExpressionNode> bases = GetDeclaredBases();
			if (bases == null)
			{
				return ChildTypes;
			}
			// The bases written after the name: a class's first one names its base class unless
			// it is an interface; the others are interfaces.
			List<ModelTypes.TypeInfo> interfaces = new List<ModelTypes.TypeInfo>();
			for (int i = 0; i < bases.Count; i++)
			{
				ModelTypes.TypeInfo resolved = bases[i].Resolve(this, false);
				if (resolved == null)
				{
					continue;
				}
				if (i == 0 && Kind == MemberKinds.TypeKind.Class && !resolved.IsInterface())
				{
					baseClass = bases[i];
					continue;
				}
				interfaces.Add(resolved);
			}
			return interfaces.Count == 0 ? null : interfaces.ToArray();
		}

		/// <summary>
		/// CLS-compliance checks of the declaration; false stops the checks of derived kinds.
		/// </summary>
		protected virtual bool ValidateMembers()
		{
			return true;
		}

		/// <summary>
		/// Runs after the members are defined; kinds that generate members of their own (a struct's
		/// default constructor) override it. The base has nothing to add and succeeds.
		/// </summary>
		protected virtual bool PrepareRecords()
		{
			return true;
		}

		/// <summary>
		/// Whether values of this type need marshalling when passed to native code.
		/// </summary>
		public virtual bool RequiresMarshalling()
		{
			return false;
		}

		/// <summary>
		/// Defines what a kind adds to its TypeBuilder before the members (an enum's value field);
		/// a plain declaration adds nothing here.
		/// </summary>
		protected virtual void EmitDefinitions()
		{
			return;
		}

		/// <summary>
		/// Type-level settings written after the members: the base writes the default-member
		/// attribute; kinds add their own attributes or security.
		/// </summary>
		public virtual void ApplyMethodSettings()
		{
			ApplyAssemblyAttributes();
		}

		/// <summary>
		/// The emission step before the type-level settings (ApplyMethodSettings): kinds that emit
		/// method bodies of their own (a delegate's) override it; the base has none.
		/// </summary>
		public virtual void CompleteBuild()
		{
		}
	}
}
