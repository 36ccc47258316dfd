/*
 * One source file as the compilation holds it: the outermost namespace part of the file (its
 * declared namespace is the module's root namespace), which the parser starts its scopes at and
 * adds the file's declarations to, and a container node that the visitor
 * (App.Visitors.NodeVisitor) walks child by child.
 */
namespace DocumentTree
{
    public class ResourceNode : global::Hosting.BindingScope
    {
        private readonly string fileName;

        public ResourceNode(ModuleCompilation.EmitContext module, string fileName) : base(module, module.GetGlobalNamespace(), null, null)
        {
            this.fileName = fileName;
        }

        public string GetFileName()
        {
            return fileName;
        }
    }
}
