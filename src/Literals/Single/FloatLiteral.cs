/*
 * Represents a float literal as a FloatConstant node that reports itself as a wrapper and
 * dispatches to visitors through the shared ValueNode overload.
 */
using App.Visitors;
using Context;
using Dynamic.Conversion;
using Pipeline.Stages;
using ModuleStartup;
using SingleLiterals;
using VisitableNodes;

namespace Literals.Single
{
	internal class FloatLiteral : FloatConstant, IVisitable
	{
		/// <summary>
		/// The float is widened to double before it reaches the base, so the base always holds a
		/// double.
		/// </summary>
		public FloatLiteral(PipelineStage stage, float value, SourceLocation location)
			: base(stage, (double)value, location)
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
