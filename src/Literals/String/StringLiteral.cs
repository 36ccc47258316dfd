using App.Visitors;
using Context;
using Dynamic.Conversion;
using IL.Strings;
using Pipeline.Stages;
using ModuleStartup;
using VisitableNodes;

namespace Literals.String
{
	internal class StringLiteral : StringConstant, IVisitable
	{
		public StringLiteral(PipelineStage stage, string value, SourceLocation location)
			: base(stage, value, location)
		{
			Initializer.EnsureInitialized();
		}

		public override bool IsWrapper()
		{
			return true;
		}

		public override object Accept(NodeVisitor visitor)
		{
			return visitor.Visit((ValueNode)this);
		}
	}
}
