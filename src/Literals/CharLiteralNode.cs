namespace Literals
{
	/// <summary>
	/// Character literal node that is always constant and reaches visitors through their ValueNode
	/// overload of Visit, like the other literal nodes.
	/// </summary>
	internal class CharLiteralNode : CharLiterals.CharConstant, VisitableNodes.IVisitable
	{
		public CharLiteralNode(Pipeline.Stages.PipelineStage stage, char value, Context.SourceLocation location)
			: base(stage, value, location)
		{
		}

		public override bool IsConstant()
		{
			return true;
		}

		public override object Accept(App.Visitors.NodeVisitor visitor)
		{
			return visitor.Visit((Dynamic.Conversion.ValueNode)this);
		}
	}
}
