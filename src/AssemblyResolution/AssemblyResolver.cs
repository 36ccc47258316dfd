/*
 * Resolves libraries for the resolver framework. It builds a list of search paths according to the
 * current settings level. It loads an assembly by path or short name, and if that fails it probes
 * each entry of SearchDirectories; modules are loaded the same way through a ModuleProvider. A
 * FileNotFoundException that no directory cures goes to ReportMissing, and a
 * BadImageFormatException goes to ReportBadImage. RegisterReferences hands the collected main
 * assembly to Loader under the root node and each other assembly under its paired node, so Loader
 * must be set before AddResolvedModules or RegisterReferences run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;

using App.Trees;
using Loading;
using Messages;
using ModuleCompilation;
using Modules;
using Providers;
using Resolvers;
using Tuples;

namespace AssemblyResolution
{
    partial class AssemblyResolver : ResolverBase<Assembly>
    {
        public AssemblyLoader Loader;

        public AssemblyLoader GetLoader()
        {
            return Loader;
        }

        private static string GetRuntimeDirectory()
        {
            return Path.GetDirectoryName(typeof(object).Assembly.Location);
        }

        public override string[] GetSearchPaths()
        {
            // Two paths are always added and each higher level adds one more, so level 4 yields
            // four entries, level 3 three, and level 2 or below only two.
            var paths = new List<string> (8);

            paths.Add(StringTable.Get(978));
            paths.Add(StringTable.Get(994));

            if((int)ResolverSettings.GetCurrent().Level > 2)
            {
                paths.Add(StringTable.Get(952));
            }
            if((int)ResolverSettings.GetCurrent().Level > 3)
            {
                paths.Add(StringTable.Get(165758));
            }

            return paths.ToArray();
        }

        /// <summary>
        /// Returns the assembly itself when it defines the default marker type by full name and
        /// null otherwise, so the result doubles as a filter.
        /// </summary>
        public override Assembly HasMarkerType(Assembly assembly)
        {
            if(assembly.GetType(ResolverSettings.GetDefaults().MarkerType.GetFullName()) != null)
            {
                return assembly;
            }

            return null;
        }

        public override Assembly ResolveAssembly(string name, bool optional)
        {
            Assembly assembly = null;

            try
            {
                try
                {
                    // A slash or backslash marks a file path for LoadFrom; any other name is
                    // passed to Assembly.Load.
                    if(name.IndexOfAny(new char[] {'/','\\'}) != -1)
                    {
                        assembly = Assembly.LoadFrom(name);
                    }
                    else
                    {
                        string shortName = name;
                        if(shortName.EndsWith(StringTable.Get(101632))
                            || shortName.EndsWith(StringTable.Get(165794)))
                        {
                            // When the name ends in either table suffix, four characters are cut
                            // from the end, so a 10-character name becomes its first 6 characters.
                            shortName = name.Substring(0, name.Length - 4);
                        }
                        assembly = Assembly.Load(shortName);
                    }
                }
                catch(FileNotFoundException)
                {
                    // Optional names are still probed but never reported as missing.
                    bool reportMissing = !optional;
                    foreach(string directory in SearchDirectories)
                    {
                        string path = Path.Combine(directory, name);
                        // The first suffix is appended unless the name already ends in either
                        // suffix.
                        if(!name.EndsWith(StringTable.Get(101632))
                            && !name.EndsWith(StringTable.Get(165794)))
                        {
                            path += StringTable.Get(101632);
                        }
                        try
                        {
                            assembly = Assembly.LoadFrom(path);
                            reportMissing = false;
                            break;
                        }
                        catch(FileNotFoundException)
                        {
                        }
                    }
                    // Being true here means every directory failed, so the returned assembly is
                    // null.
                    if(reportMissing)
                    {
                        ReportMissing(name);
                        return assembly;
                    }
                }
            }
            catch(BadImageFormatException)
            {
                // A corrupt image from the first load or from any probe is reported, and assembly
                // is still null at this point.
                ReportBadImage(name);
            }
            return assembly;
        }

        private Module TryLoadModule(ModuleProvider provider, string name)
        {
            try
            {
                try
                {
                    return provider.LoadModule(name);
                }
                catch(FileNotFoundException)
                {
                    foreach(string directory in SearchDirectories)
                    {
                        string path = Path.Combine(directory, name);
                        // Modules get their own suffix, appended the same way as for assemblies.
                        if(!name.EndsWith(StringTable.Get(165806)))
                        {
                            path += StringTable.Get(165806);
                        }
                        try
                        {
                            return provider.LoadModule(path);
                        }
                        catch(FileNotFoundException)
                        {
                        }
                    }
                    // Unlike ResolveAssembly, a module that no directory holds is always reported,
                    // since there is no optional flag.
                    ReportMissing(name);
                    return null;
                }
            }
            catch(BadImageFormatException)
            {
                ReportBadImage(name);
            }
            return null;
        }

        public void AddResolvedModules(ModuleProvider provider, TreeNode node)
        {
            foreach(string name in ResolverSettings.GetCurrent().ModuleNames)
            {
                // TryLoadModule has already reported any module that failed, so it is skipped and
                // the remaining names are still added.
                Module module = TryLoadModule(provider, name);
                if(module == null)
                {
                    continue;
                }
                ModuleAttributes attributes = Loader.CreateModuleAttributes(module, node);
                provider.AddModule(attributes);
            }
        }

        public override void RegisterReferences(EmitContext context)
        {
            Assembly mainAssembly;
            List<Pair<TreeNode, Assembly>> otherAssemblies;

            CollectAssemblies(context, out mainAssembly, out otherAssemblies);

            // Without a main assembly nothing is registered, not even the other assemblies.
            if(mainAssembly == null)
            {
                return;
            }

            Loader.Register(mainAssembly, context.GetRootNode());

            foreach(var pair in otherAssemblies)
            {
                Loader.Register(pair.get_Second(), pair.get_First());
            }
        }
    }
}
