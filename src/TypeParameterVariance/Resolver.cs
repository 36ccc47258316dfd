/*
 * Walks a tree node or a type and passes sign-like EmitFlags down through it. At a node, it calls
 * Apply on the node's declaration when the flags disagree with the node's own owner flag. At a
 * type, it recurses into each child type, and for an array proxy into its inner type.
 */
using System.Runtime.CompilerServices;
using VarianceAndAddressFlags;

namespace TypeParameterVariance
{
    
    #nullable disable
    public class Resolver
    {
        private EmitFlags kind;
    
        private Context.SourceLocation target;
    
        [MethodImpl(MethodImplOptions.NoInlining)]
        public EmitFlags Kind() => this.kind;
    
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Context.SourceLocation Target() => this.target;
    
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static EmitFlags Resolve(
          object source,
          EmitFlags flags,
          object context)
        {
            TreeModel.TreeNode node = source as TreeModel.TreeNode;
            if (node != null)
            {
                EmitFlags owner = node.Owner();
                // Apply runs when flags are None but the owner is not, or when flags and owner are
                // the opposite Positive and Negative values; the incoming flags are returned
                // unchanged either way.
                if ((flags == EmitFlags.None && owner != EmitFlags.None)
                    || (flags == EmitFlags.Positive && owner == EmitFlags.Negative)
                    || (flags == EmitFlags.Negative && owner == EmitFlags.Positive))
                    ((TypeParameterDeclarations.CallNode) (object) node.Declaration()).Apply((MemberContexts.VisitContext) context, flags);
                return flags;
            }
            ModelTypes.TypeInfo type = (ModelTypes.TypeInfo) source;
            // A type with no type arguments that is not an array proxy yields None; an array proxy is
            // resolved through its inner type with the same flags.
            if (type.GetTypeArguments().Length == 0)
            {
                ArrayTypeProxies.ArrayTypeProxy proxy = source as ArrayTypeProxies.ArrayTypeProxy;
                if (proxy == null)
                    return EmitFlags.None;
                return Resolve(proxy.Inner(), flags, context);
            }
            TreeModel.TreeNode[] nodes = type.Declaration().GetDeclaredTypeParameters();
            ModelTypes.TypeInfo[] children = TypeAnalysis.TypeHelpers.GetChildren(source);
            for (int index = 0; index < children.Length; ++index)
            {
                EmitFlags childOwner = nodes[index].Owner();
                // Each child is paired with the declaration node at the same index and gets the
                // product of that node's owner value and the incoming flags; the children's
                // results are discarded.
                Resolve(children[index], (EmitFlags) ((int) childOwner * (int) flags), context);
            }
            return flags;
        }

        /// <summary>
        /// A variance (or other sign-like flags) written at target.
        /// </summary>
        public Resolver(EmitFlags kind, Context.SourceLocation target)
        {
            this.kind = kind;
            this.target = target;
        }
    }
}
