/*
 * A property declared in source, as far as its automatic backing field goes: the module it is
 * declared in and, once defined, the backing field (which knows the scope it belongs to).
 */
using Checksums;

namespace Identifiers
{
    public class IdentifierNode
    {
        private ChecksumCalculator resolved;

        /// <summary>
        /// The module the property is declared in.
        /// </summary>
        public ModuleCompilation.EmitContext Registry;

        /// <summary>
        /// The backing field; null until the declaration has been defined (or when the property
        /// has none).
        /// </summary>
        public ChecksumCalculator GetResolved()
        {
            return resolved;
        }

        /// <summary>
        /// The backing field (GetResolved under the name name lookups use).
        /// </summary>
        public ChecksumCalculator GetValue()
        {
            return resolved;
        }
    }
}
