/*
 * Represents an unsigned 64-bit literal in the expression pipeline as a node that always reports
 * itself constant and hands itself to visitors.
 */
using App.Visitors;
using Context;
using Dynamic.Conversion;
using UInt64Literals;
using Pipeline.Stages;
using ModuleStartup;
using VisitableNodes;

namespace Literals.UInt64
{
	internal class ULongLiteral : UInt64Constant, IVisitable
	{
		public ULongLiteral(PipelineStage stage, ulong value, SourceLocation location)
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
