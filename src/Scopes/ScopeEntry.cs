/*
 * A label declared in a block: it is registered with the block's host under its name, so goto
 * statements find it, and it marks its IL label where it stands.
 */
using App.Tree;
using Context;
using ILWriting;
using System.Reflection.Emit;
namespace Scopes
{
	public class ScopeEntry : CodeModel.CodeNode
	{
		private readonly string name;

		private readonly LayoutNode scope;

		private Label label;

		private bool defined;

		private bool referenced;

		public ScopeEntry(string name, LayoutNode scope, SourceLocation location)
		{
			this.name = name;
			this.scope = scope;
			Target = location;
		}

		public string GetName()
		{
			return name;
		}

		public LayoutNode GetScope()
		{
			return scope;
		}

		public bool IsReferenced()
		{
			return referenced;
		}

		public void MarkReferenced()
		{
			referenced = true;
		}

		public Label GetLabel(ILWriter writer)
		{
			if (!defined)
			{
				label = writer.DefineLabel();
				defined = true;
			}
			return label;
		}

		protected override void EmitBody(ILWriter writer)
		{
			writer.MarkLabel(GetLabel(writer));
		}

		protected override void CopyTo(TreeCloning.CloneContext cloneContext, CodeModel.CodeNode target)
		{
			((ScopeEntry)target).defined = false;
		}

		// A label never ends the flow through it.
		protected override bool TryMatch(FlowAnalysis.CanHandleContext context)
		{
			return false;
		}

		public override object Accept(App.Visitors.NodeVisitor visitor)
		{
			return visitor.Visit(this);
		}
	}
}
