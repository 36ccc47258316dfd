/*
 * State of one deep copy of a statement tree: it maps each block already copied to its copy, so
 * references between blocks (parents, hosts, explicit roots) point into the copy. A block not yet
 * copied is copied when first looked up.
 */
using System.Collections.Generic;
using App.Tree;
namespace TreeCloning
{
	public class CloneContext
	{
		private readonly Dictionary<LayoutNode, LayoutNode> blocks = new Dictionary<LayoutNode, LayoutNode>();

		public void Associate(LayoutNode from, LayoutNode to)
		{
			blocks[from] = to;
		}

		public LayoutNode GetOrClone(LayoutNode from)
		{
			if (from == null)
			{
				return null;
			}
			LayoutNode to;
			if (!blocks.TryGetValue(from, out to))
			{
				to = (LayoutNode)from.Clone(this);
			}
			return to;
		}

		public T Map<T>(T from) where T : LayoutNode
		{
			return (T)GetOrClone(from);
		}

		public EmitNodes.EmitNodeType MapRoot(EmitNodes.EmitNodeType from)
		{
			return Map(from);
		}

		public LayoutNode Clone(LayoutNode from)
		{
			return GetOrClone(from);
		}
	}
}
