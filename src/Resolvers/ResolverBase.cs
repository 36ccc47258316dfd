/*
 * Reference loading apart from how an assembly is represented: the directories a name is probed
 * in, the reports of a missing or unreadable file, and the collection of the core library and of
 * the other references the settings name (the first reference that defines the marker type counts
 * as the core library when none was loaded). AssemblyResolution.AssemblyResolver loads them
 * through System.Reflection.
 */
using System.Collections.Generic;
using App.Trees;
using ModuleCompilation;
using Tuples;

namespace Resolvers
{
    public abstract class ResolverBase<T> where T : class
    {
        protected readonly EmitContext module;

        protected readonly List<string> SearchDirectories = new List<string>();

        protected ResolverBase(EmitContext module)
        {
            this.module = module;
        }

        /// <summary>
        /// The libraries loaded by default with the references.
        /// </summary>
        public abstract string[] GetSearchPaths();

        /// <summary>
        /// The assembly when it defines the marker type, else null.
        /// </summary>
        public abstract T HasMarkerType(T assembly);

        public abstract T ResolveAssembly(string name, bool optional);

        public abstract void RegisterReferences(EmitContext context);

        protected void ReportMissing(string name)
        {
            module.O2unWMou62().aDJ4B20NUDw(6, "{0}", name);
        }

        protected void ReportBadImage(string name)
        {
            module.O2unWMou62().aDJ4B20NUDw(9, "{0}", name);
        }

        /// <summary>
        /// Loads the core library, then each reference and default library once; every other
        /// assembly is paired with the root namespace it is imported under.
        /// </summary>
        protected void CollectAssemblies(EmitContext context, out T mainAssembly, out List<Pair<TreeNode, T>> otherAssemblies)
        {
            ResolverSettings settings = ResolverSettings.GetCurrent();
            otherAssemblies = new List<Pair<TreeNode, T>>();
            mainAssembly = settings.CoreLibrary == null ? null : ResolveAssembly(settings.CoreLibrary, false);

            foreach (string reference in settings.References)
            {
                T assembly = ResolveAssembly(reference, false);
                if (assembly == null || assembly == mainAssembly)
                {
                    continue;
                }
                if (mainAssembly == null && HasMarkerType(assembly) != null)
                {
                    mainAssembly = assembly;
                    continue;
                }
                AddOnce(otherAssemblies, new Pair<TreeNode, T>(context.GetRootNode(), assembly));
            }

            foreach (string name in GetSearchPaths())
            {
                T assembly = ResolveAssembly(name, true);
                if (assembly != null && assembly != mainAssembly)
                {
                    AddOnce(otherAssemblies, new Pair<TreeNode, T>(context.GetRootNode(), assembly));
                }
            }
        }

        private static void AddOnce(List<Pair<TreeNode, T>> assemblies, Pair<TreeNode, T> entry)
        {
            if (!assemblies.Contains(entry))
            {
                assemblies.Add(entry);
            }
        }
    }
}
