/*
 * Base of every declared member (type, method, field, property...): its name, location,
 * modifiers, parent declaration and bookkeeping flags, with the validation and description steps
 * that declarations override.
 */
using ModelTypes;

namespace MemberModel
{
    public abstract partial class CacheBackend : LAGbpMl7ehLMrm3ihES.CustomAttributeTarget, MemberContexts.VisitContext
    {
        /// <summary>
        /// How a member came to be.
        /// </summary>
        [System.Flags]
        public enum EntryFlags
        {
            None = 0,
            Generated = 1 << 0,
        }

        /// <summary>
        /// Facts learnt while merging declarations of the same kind.
        /// </summary>
        [System.Flags]
        public enum KindFlags
        {
            None = 0,
            Merged = 1 << 0,
        }

        /// <summary>
        /// Work still to do on the member.
        /// </summary>
        [System.Flags]
        public enum PendingWorkFlags
        {
            None = 0,
            Pending = 1 << 0,
        }

        protected string name;
        protected Context.SourceLocation location;
        protected ModifierFlags.ModifierFlags modifiers;
        protected KindFlags kindFlags;
        protected TypeInfo handle;
        public EntryFlags Flags;
        public CacheBackend Parent;
        /// <summary>
        /// Work still to do on the member (Pending until its signature is checked).
        /// </summary>
        public PendingWorkFlags PendingWork;
        /// <summary>
        /// The generated type that declares the member.
        /// </summary>
        public Emit.Generated.ProxyTypeBase ContainingType;
        /// <summary>
        /// The member's type once resolved.
        /// </summary>
        public TypeInfo LihWrgMHvn;
        /// <summary>
        /// Compilation the member belongs to and where its diagnostics go; members without their
        /// own take their parent's.
        /// </summary>
        protected ModuleCompilation.EmitContext module;
        protected Sinks.DiagnosticSink diagnostics;

        public ModuleCompilation.EmitContext FindModule()
        {
            CacheBackend outer = Outer();
            return module == null && outer != null ? outer.FindModule() : module;
        }

        /// <summary>
        /// Where a member without its own compilation and sink takes them: its parent, or the
        /// type that declares it.
        /// </summary>
        private CacheBackend Outer()
        {
            CacheBackend outer = Parent ?? ContainingType;
            return ReferenceEquals(outer, this) ? null : outer;
        }

        /// <summary>
        /// The compilation (module) the member belongs to, under the names callers use.
        /// </summary>
        public ModuleCompilation.EmitContext ModuleRegistry
        {
            get { return FindModule(); }
        }

        /// <summary>
        /// The binder the member's declarations are bound with: its compilation.
        /// </summary>
        public CompilationContexts.Binder GetBinder()
        {
            return FindModule();
        }

        /// <summary>
        /// The compilation's current scope (it gives the pipeline stage).
        /// </summary>
        public ModuleCompilation.EmitContext GetOptions()
        {
            return FindModule().GetScope();
        }

        public ModuleCompilation.PredefinedMembers fR0457L91DA()
        {
            return FindModule().fR0457L91DA();
        }

        public ModuleCompilation.EmitContext GetState()
        {
            return FindModule();
        }

        public ModuleCompilation.EmitContext GetTypeSystem()
        {
            return FindModule();
        }

        public Sinks.DiagnosticSink FindDiagnosticSink()
        {
            CacheBackend outer = Outer();
            return diagnostics == null && outer != null ? outer.FindDiagnosticSink() : diagnostics;
        }

        public Sinks.DiagnosticSink GetDiagnostics()
        {
            return FindDiagnosticSink();
        }

        public TypeInfo zceao9qtbu6()
        {
            return LihWrgMHvn;
        }

        public ModifierFlags.ModifierFlags gFT8yvuNrQ()
        {
            return modifiers;
        }

        public void SetModifiers(ModifierFlags.ModifierFlags value)
        {
            modifiers = value;
        }

        public virtual string GetName()
        {
            return name;
        }

        // As a lookup context a member answers like the type that declares it; type
        // declarations and members with type parameters override the parts they add.

        private MemberContexts.VisitContext DeclaringContext()
        {
            object outer = (object)ContainingType ?? Parent;
            return ReferenceEquals(outer, this) ? null : outer as MemberContexts.VisitContext;
        }

        public virtual TypeInfo GetDocumentRange()
        {
            MemberContexts.VisitContext outer = DeclaringContext();
            return outer == null ? handle : outer.GetDocumentRange();
        }

        public virtual TypeEmit.TypeParameterSet GetSourceSpan()
        {
            MemberContexts.VisitContext outer = DeclaringContext();
            return outer == null ? null : outer.GetSourceSpan();
        }

        public virtual CacheBackend GetStringTable()
        {
            return this;
        }

        public virtual bool IsEmpty()
        {
            MemberContexts.VisitContext outer = DeclaringContext();
            return outer != null && outer.IsEmpty();
        }

        /// <summary>
        /// A static member has no instance to reach (this and base are refused in it).
        /// </summary>
        public virtual bool IsClosed()
        {
            return (modifiers & ModifierFlags.ModifierFlags.STATIC) != 0;
        }

        /// <summary>
        /// An unsafe context: the member, or what declares it, is marked unsafe.
        /// </summary>
        public virtual bool IsFinalized()
        {
            MemberContexts.VisitContext outer = DeclaringContext();
            return (modifiers & ModifierFlags.ModifierFlags.UNSAFE) != 0 || outer != null && outer.IsFinalized();
        }

        public virtual ModuleCompilation.EmitContext GetCursor()
        {
            return FindModule();
        }

        public virtual MethodDispatch.CallContext LookupEntry(string name, int arity)
        {
            MemberContexts.VisitContext outer = DeclaringContext();
            return outer == null ? null : outer.LookupEntry(name, arity);
        }

        public virtual Syntax.ExpressionNode EvaluateQuery(string name, int arity, Lookup.BindingKind kind, Context.SourceLocation location)
        {
            MemberContexts.VisitContext outer = DeclaringContext();
            return outer == null ? null : outer.EvaluateQuery(name, arity, kind, location);
        }

        public virtual Syntax.ExpressionNode FindByName(string name)
        {
            MemberContexts.VisitContext outer = DeclaringContext();
            return outer == null ? null : outer.FindByName(name);
        }

        public string GetSimpleName()
        {
            return name;
        }

        public Context.SourceLocation GetLocation()
        {
            return location;
        }

        public Context.SourceLocation irVa6s446EH()
        {
            return location;
        }

        public ModifierFlags.ModifierFlags GetModifiers()
        {
            return modifiers;
        }

        public void MarkVirtual()
        {
            modifiers |= ModifierFlags.ModifierFlags.VIRTUAL;
        }

        /// <summary>
        /// An abstract or extern member has no body of its own.
        /// </summary>
        public bool IsImplemented()
        {
            return (modifiers & (ModifierFlags.ModifierFlags.ABSTRACT | ModifierFlags.ModifierFlags.EXTERN)) == 0;
        }

        public CacheBackend GetDeclaringType()
        {
            return Parent;
        }

        /// <summary>
        /// The type the member stands for or belongs to.
        /// </summary>
        public TypeInfo GetHandle()
        {
            return handle;
        }

        public virtual bool IsSameKind(CacheBackend kind)
        {
            return kind != null && kind.GetType() == GetType();
        }

        public virtual bool Validate()
        {
            return true;
        }

        /// <summary>
        /// Defines the member; kinds with something to define override it.
        /// </summary>
        public virtual bool Define()
        {
            return Validate();
        }

        /// <summary>
        /// True when type is at least as visible as the member that uses it: a public member
        /// may only use public types.
        /// </summary>
        public bool HasConsistentAccessibility(TypeInfo type)
        {
            if (type == null || (modifiers & ModifierFlags.ModifierFlags.PUBLIC) == 0)
            {
                return true;
            }
            return type.IsBuiltIn() || type.IsGenericParameter() || (type.GetModifiers() & ModifierFlags.ModifierFlags.PUBLIC) != 0;
        }

        /// <summary>
        /// Records that the member's signature has been checked.
        /// </summary>
        public void MarkSignatureChecked()
        {
            PendingWork &= ~PendingWorkFlags.Pending;
        }

        /// <summary>
        /// Whether the asynchronous companions of a delegate are left out; the compiler always
        /// makes them.
        /// </summary>
        public bool OmitsAsyncMethods()
        {
            return false;
        }

        public bool IsGeneric()
        {
            return handle != null && handle.IsGeneric();
        }

        public virtual void Accept(App.Visitors.NodeVisitor visitor)
        {
        }

        /// <summary>
        /// Writes the member's symbol records; members that have none (most kinds) write
        /// nothing, and the kinds with records override this.
        /// </summary>
        public virtual void Accept(ModuleArchive.ModuleArchive2 archive)
        {
            // Nothing to record for a member without symbol records.
        }

        /// <summary>
        /// A tree builder for the member's bodies; without a symbol index no sequence points are
        /// recorded.
        /// </summary>
        public TreeBuilding.TreeBuilder CreateTreeBuilder()
        {
            return new TreeBuilding.TreeBuilder(null);
        }

        /// <summary>
        /// The member's name with its parents in front, as diagnostics quote it.
        /// </summary>
        public virtual string Describe()
        {
            if (Parent == null)
            {
                return GetName();
            }
            return Parent.Describe() + Messages.StringTable.Get(25006) + GetName();
        }

        public string ToDisplayString()
        {
            return Describe();
        }

        public virtual string FormatDetails()
        {
            return Describe();
        }

        public virtual string DescribeSignature()
        {
            return Describe();
        }

        /// <summary>
        /// The text diagnostics quote for the member.
        /// </summary>
        public string GetDiagnosticText()
        {
            return Describe();
        }

        /// <summary>
        /// What documentation ids put in front of the member's name; kinds that have one override
        /// this.
        /// </summary>
        public virtual string GetPrefix()
        {
            return string.Empty;
        }

        /// <summary>
        /// Adds to results the names starting with prefix that code in the member can use (the
        /// simple-name completion): a member passes on to what declares it, and type containers
        /// and namespace parts add their own names.
        /// </summary>
        public virtual void CollectCompletionNames(string prefix, System.Collections.Generic.List<string> results)
        {
            CacheBackend outer = (CacheBackend)ContainingType ?? Parent;
            if (outer != null && outer != this)
            {
                outer.CollectCompletionNames(prefix, results);
            }
        }

        /// <summary>
        /// The compilation the member is compiled in (its diagnostics and settings).
        /// </summary>
        public ModuleCompilation.EmitContext GetSession()
        {
            return FindModule();
        }

        /// <summary>
        /// The documentation text written for the member, null when it has none.
        /// </summary>
        public string RawContent;

        public string GetRawContent()
        {
            return RawContent;
        }

        /// <summary>
        /// The documentation comment the parser gathered before the declaration (a member's, a
        /// container's); null when there was none.
        /// </summary>
        public void AxsaoBtjPp8(string text)
        {
            RawContent = text;
        }

        public void SetText(string text)
        {
            RawContent = text;
        }

        /// <summary>
        /// The member's own type parameters, which documentation typeparam tags name; null when it
        /// has none.
        /// </summary>
        public virtual TypeEmit.TypeParameterSet GetPages()
        {
            return null;
        }

        /// <summary>
        /// HasConsistentAccessibility under the name member declarations check their type with.
        /// </summary>
        public bool IsComplete(TypeInfo type)
        {
            return HasConsistentAccessibility(type);
        }
    }
}
