/*
 * An imported module: the reflection module and the root namespace its types were filed under.
 */
using System.Reflection;

namespace Modules
{
    public class ModuleAttributes
    {
        public readonly Module Module;

        public readonly App.Trees.TreeNode Root;

        public ModuleAttributes(Module module, App.Trees.TreeNode root)
        {
            Module = module;
            Root = root;
        }
    }
}
