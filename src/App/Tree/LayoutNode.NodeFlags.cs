/*
 * The flag bits a LayoutNode keeps its state in, and the constructor that every block
 * constructor ends in: it links the block to its parent and takes over the parent's host
 * (Context) and enclosing explicit block (Root).
 */
using System.Collections.Generic;
namespace App.Tree
{
	public partial class LayoutNode
	{
		[System.Flags]
		public enum NodeFlags
		{
			None = 0,
			Enabled = 1,
			FallsThrough = 8,
			Selected = 16,
			Expanded = 512,
			Checked = 2048,
			FinallyBlock = 16384,
			Hidden = 32768,
			// A block the compiler made (Expanded under the name the state machine methods use).
			Generated = 512,
			// A generated block that flow analysis skips.
			Implicit = 2097152
		}

		// The explicit block this block belongs to (itself for an explicit block).
		public EmitNodes.EmitNodeType Scope
		{
			get { return Root; }
		}

		// The body whose parameters names in this block refer to.
		public Hosting.EmitterHost Binder
		{
			get { return Context; }
		}

		public EmitNodes.EmitNodeType Node
		{
			get { return Root; }
		}

		// Declares variables made outside the parser (while binding a lambda) as names of the body.
		public void AddBindings(HashSet<BindingNodes.BindingNode> bindings)
		{
			foreach (BindingNodes.BindingNode binding in bindings)
			{
				Context.GetEmitter().Emit(binding.GetName(), binding, false);
			}
		}

		public LayoutNode(LayoutNode parent, LayoutNode.NodeFlags flags, global::Context.SourceLocation key, global::Context.SourceLocation text)
		{
			Parent = parent;
			this.flags = flags;
			Key = key;
			Text = text;
			Children = new List<CodeModel.CodeNode>();
			owner = this;
			if (parent != null)
			{
				Context = parent.Context;
				Root = parent.Root;
			}
		}
	}
}
