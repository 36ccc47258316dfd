/*
 * Represents an unsigned 32-bit literal in the expression pipeline as a node that always reports
 * itself constant and hands itself to visitors.
 */
using App.Visitors;
using Context;
using Dynamic.Conversion;
using UInt32Literals;
using Pipeline.Stages;
using ModuleStartup;
using VisitableNodes;

namespace Literals.UInt32
{
	internal class UIntLiteral : UInt32Constant, IVisitable
	{
		public UIntLiteral(PipelineStage stage, uint value, SourceLocation location)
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
