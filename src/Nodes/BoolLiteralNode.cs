namespace Nodes
{
	/// <summary>
	/// Boolean literal node that is always constant and reaches visitors through their ValueNode
	/// overload of Visit rather than a type-specific one.
	/// </summary>
	internal class BoolLiteralNode : BoolLiterals.BoolNodeBase, VisitableNodes.IVisitable
	{
		public BoolLiteralNode(Pipeline.Stages.PipelineStage stage, bool value, Context.SourceLocation location)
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

		/// <summary>
		/// The literal as the parser builds it, with the module's core types (the pipeline stage that
		/// holds them).
		/// </summary>
		public BoolLiteralNode(ModuleCompilation.CoreTypes types, bool value, Context.SourceLocation location)
			: this((Pipeline.Stages.PipelineStage)types, value, location)
		{
		}
	}
}
