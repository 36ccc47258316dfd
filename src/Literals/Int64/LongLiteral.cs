/*
 * Represents a signed 64-bit literal in the expression pipeline as a node that always reports
 * itself constant and hands itself to visitors.
 */
using Int64Literals;
using App.Visitors;
using Context;
using Dynamic.Conversion;
using Pipeline.Stages;
using ModuleStartup;
using VisitableNodes;

namespace Literals.Int64
{
	internal class LongLiteral : Int64Constant, IVisitable
	{
		public LongLiteral(PipelineStage stage, long value, SourceLocation location)
			: base(stage, value, location)
		{
			Initializer.EnsureInitialized();
		}

		public override bool IsConstant()
		{
			return true;
		}

		public override object Accept(NodeVisitor visitor)
		{
			// The cast selects the visitor's ValueNode overload, which every literal kind shares.
			return visitor.Visit((ValueNode)this);
		}
	}
}
