/*
 * Makes a stack allocation yield the well-known container type, instantiated over the element
 * type, instead of a raw pointer.
 */
using System.Runtime.CompilerServices;
using CodeGen.Nodes;

namespace CodeGen.ResolvedNodes
{
    internal class ResolvedEmitNode : EmitNode
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ResolvedEmitNode(Trees2.Expression2 left, Trees2.Expression2 right, Context.SourceLocation location)
            : base(left, right, location)
        {
            Startup.Initializer.EnsureInitialized();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void BindMember(Data.Options.OptionSet options, Descriptors2.TypeInfo memberType)
        {
            // If the container type cannot be resolved, the result falls back to Septenary.
            // Otherwise TryBindConstructor binds its (void*, int) constructor, and it also sets
            // Septenary when no such constructor exists.
            Descriptors2.TypeInfo containerType = options.GetCursor().GetWellKnownTypes().ContainerType.Resolve();
            if (containerType == null)
            {
                resolvedType = Descriptors.TypeDescriptor.Septenary;
                return;
            }

            resolvedType = containerType.MakeGenericType(options, new Descriptors2.TypeInfo[] { memberType });
            TryBindConstructor(options, resolvedType);
        }
    }
}
