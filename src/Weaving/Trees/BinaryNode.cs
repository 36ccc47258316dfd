/*
 * Holds a binding on the left and an expression on the right. Only the right side can be replaced,
 * and only it gets a deep copy when the node is cloned.
 */
using BindingNodes;
using TreeCloning;
using ExpressionModel;

namespace Weaving.Trees
{
    public class BinaryNode
    {
        private BindingNode left;

        private Expression2 right;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public BindingNode GetLeft()
        {
            return left;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Expression2 GetRight()
        {
            return right;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetRight(Expression2 value)
        {
            right = value;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual BinaryNode DeepClone(CloneContext context)
        {
            // MemberwiseClone copies both fields by reference, so the clone shares the left
            // binding with the original.
            BinaryNode clone = (BinaryNode)MemberwiseClone();
            if (right != null)
            {
                // Only the right expression gets its own copy; if right is null, the clone keeps a
                // null right.
                clone.right = right.DeepClone(context);
            }
            return clone;
        }

        /// <summary>
        /// A further variable of a declaration: its binding and its initializer (null when it has none).
        /// </summary>
        public BinaryNode(BindingNode left, Expression2 right)
        {
            this.left = left;
            this.right = right;
        }
    }
}
