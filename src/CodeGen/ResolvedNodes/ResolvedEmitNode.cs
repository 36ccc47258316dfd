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
        public ResolvedEmitNode(ExpressionModel.Expression2 left, ExpressionModel.Expression2 right, Context.SourceLocation location)
            : base(left, right, location)
        {
            Startup.Initializer.EnsureInitialized();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void BindMember(Data.Options.OptionSet options, ModelTypes.TypeInfo memberType)
        {
            // If the container type cannot be resolved, the result falls back to Septenary.
            // Otherwise TryBindConstructor binds its (void*, int) constructor, and it also sets
            // Septenary when no such constructor exists.
            ModelTypes.TypeInfo containerType = options.GetCursor().GetWellKnownTypes().ContainerType.Resolve();
            if (containerType == null)
            {
                resolvedType = Descriptors.TypeDescriptor.Septenary;
                return;
            }

            resolvedType = containerType.MakeGenericType(options, new ModelTypes.TypeInfo[] { memberType });
            TryBindConstructor(options, resolvedType);
        }
    }
}
