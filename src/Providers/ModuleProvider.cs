/*
 * The modules of the assembly being compiled: loads a module file the settings name, and keeps
 * the imported modules (Modules.ModuleAttributes) the assembly is made of.
 */
using System.Collections.Generic;
using System.Reflection;

namespace Providers
{
    public class ModuleProvider
    {
        private readonly List<Modules.ModuleAttributes> modules = new List<Modules.ModuleAttributes>();

        /// <summary>
        /// A missing file throws FileNotFoundException and an unreadable one
        /// BadImageFormatException, as the resolver's probing expects.
        /// </summary>
        public Module LoadModule(string name)
        {
            return Assembly.LoadFrom(name).ManifestModule;
        }

        public void AddModule(Modules.ModuleAttributes module)
        {
            modules.Add(module);
        }
    }
}
