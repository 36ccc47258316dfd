/*
 * Constructors of a well-known type looked up lazily by namespace and name (with arity 0 or
 * the given arity) in a compilation.
 */
namespace Resolution3
{
    public partial class LazySymbol
    {
        public LazySymbol(Metadata3.EmitContext context, deAGXGyztDnnCg6w7SE.TypeKind kind, string namespaceName, string name)
            : this(context, kind, namespaceName, name, 0)
        {
        }

        public LazySymbol(Metadata3.EmitContext context, deAGXGyztDnnCg6w7SE.TypeKind kind, string namespaceName, string name, int arity)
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
        public Descriptors2.TypeInfo v0Y4hsxxReS()
        {
            return GetOrResolveTarget();
        }

        public Descriptors2.TypeInfo ToTypeInfo()
        {
            return GetTarget();
        }

        /// <summary>
        /// The type, looked up silently; null when it is missing.
        /// </summary>
        public Descriptors2.TypeInfo GetTypeInfo()
        {
            return TryResolve() ? resolved : null;
        }

        /// <summary>
        /// The type, looked up now if it was not yet (reporting when it is missing).
        /// </summary>
        public Descriptors2.TypeInfo NI14hqvgvcl()
        {
            return GetOrResolveTarget();
        }
    }
}
