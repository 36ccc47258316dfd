using App.Visitors;
using Context;
using Dynamic.Conversion;
using IL.Constants;
using Pipeline.Stages;
using ModuleStartup;
using VisitableNodes;

namespace Literals.Decimal
{
	internal class DecimalLiteral : DecimalConstant, IVisitable
	{
		public DecimalLiteral(PipelineStage stage, decimal value, SourceLocation location)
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
