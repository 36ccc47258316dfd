/*
 * The resolver of one compilation: it imports through its own loader, probes the runtime's
 * directory for names it cannot load, and makes the compilation's references current.
 */
using System.Collections.Generic;
using Loading;
using ModuleCompilation;
using Resolvers;

namespace AssemblyResolution
{
    partial class AssemblyResolver
    {
        public AssemblyResolver(EmitContext module, IEnumerable<string> references)
            : base(module)
        {
            Loader = new AssemblyLoader(module);
            SearchDirectories.Add(GetRuntimeDirectory());
            ResolverSettings.SetCurrent(new ResolverSettings(module.GetCompilerSettings().Version, references));
        }
    }
}
