/*
 * Constructors of a well-known type looked up lazily by namespace and name (with arity 0 or
 * the given arity) in a compilation.
 */
namespace WellKnownTypeLookups
{
    public partial class LazySymbol
    {
        public LazySymbol(ModuleCompilation.EmitContext context, MemberKinds.TypeKind kind, string namespaceName, string name)
            : this(context, kind, namespaceName, name, 0)
        {
        }

        public LazySymbol(ModuleCompilation.EmitContext context, MemberKinds.TypeKind kind, string namespaceName, string name, int arity)
        {
            this.context = context;
            this.kind = kind;
            this.namespaceName = namespaceName;
            this.name = name;
            this.arity = arity;
        }

        /// <summary>
        /// The type, looked up now if it was not yet (reporting when it is missing).
        /// </summary>
        public ModelTypes.TypeInfo v0Y4hsxxReS()
        {
            return GetOrResolveTarget();
        }

        public ModelTypes.TypeInfo ToTypeInfo()
        {
            return GetTarget();
        }

        /// <summary>
        /// The type, looked up silently; null when it is missing.
        /// </summary>
        public ModelTypes.TypeInfo GetTypeInfo()
        {
            return TryResolve() ? resolved : null;
        }

        /// <summary>
        /// The type, looked up now if it was not yet (reporting when it is missing).
        /// </summary>
        public ModelTypes.TypeInfo NI14hqvgvcl()
        {
            return GetOrResolveTarget();
        }
    }
}
