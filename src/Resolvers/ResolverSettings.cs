/*
 * What the assembly resolver loads for one compilation: the core library it loads first, the
 * references given, the modules added to the compiled assembly and the language level that
 * decides which default libraries come with them. GetCurrent is the compilation being run (each
 * resolver makes its settings current); GetDefaults holds the type that marks a core library.
 */
using System.Collections.Generic;

namespace Resolvers
{
    public class ResolverSettings
    {
        private static ResolverSettings current = new ResolverSettings(AccessModes.AccessMode.Default, null);
        private static readonly ResolverSettings defaults = new ResolverSettings(AccessModes.AccessMode.Default, null);

        public readonly AccessModes.AccessMode Level;

        /// <summary>
        /// The core library, loaded before any reference: the runtime's own.
        /// </summary>
        public readonly string CoreLibrary = typeof(object).Assembly.Location;

        public readonly List<string> References = new List<string>();

        public readonly List<string> ModuleNames = new List<string>();

        /// <summary>
        /// The type a core library defines (System.Object), looked up by its full name.
        /// </summary>
        public readonly WellKnownTypeLookups.LazySymbol MarkerType = new WellKnownTypeLookups.LazySymbol(null, MemberKinds.TypeKind.Class, typeof(object).Namespace, typeof(object).Name);

        public ResolverSettings(AccessModes.AccessMode level, IEnumerable<string> references)
        {
            Level = level;
            if (references != null)
            {
                References.AddRange(references);
            }
        }

        public static ResolverSettings GetCurrent()
        {
            return current;
        }

        public static void SetCurrent(ResolverSettings settings)
        {
            current = settings;
        }

        public static ResolverSettings GetDefaults()
        {
            return defaults;
        }
    }
}
