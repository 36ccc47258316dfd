/*
 * Represents a double literal node that refuses to generate code for a float or decimal target,
 * reporting a suffix error instead. All other targets fall through to the DoubleConstant base.
 */
using App.Visitors;
using Context;
using Data.Options;
using ModelTypes;
using DoubleLiterals;
using Dynamic.Conversion;
using Messages;
using Pipeline.Stages;
using ModuleStartup;
using VisitableNodes;

namespace Literals.Double
{
	internal class DoubleLiteral : DoubleConstant, IVisitable
	{
		public DoubleLiteral(PipelineStage stage, double value, SourceLocation location)
			: base(stage, value, location)
		{
			Initializer.EnsureInitialized();
		}

		public override void Generate(OptionSet options, TypeInfo target, bool isChecked)
		{
			// For a float target, error 664 is reported with the float type name and suffix, and
			// nothing is generated; the decimal branch below does the same with decimal's pair.
			if (target.TypeCode() == FieldDescriptor.FieldTypeCode.Single)
			{
				ReportError(options, fVQyfuNfgR, StringTable.XXj41KveaYT(41594), StringTable.XXj41KveaYT(6338));
				return;
			}
			if (target.TypeCode() == FieldDescriptor.FieldTypeCode.Decimal)
			{
				ReportError(options, fVQyfuNfgR, StringTable.XXj41KveaYT(41624), StringTable.XXj41KveaYT(6332));
				return;
			}
			// Reached only when the target is neither float nor decimal.
			base.Generate(options, target, isChecked);
		}

		/// <summary>
		/// Reports message 664 through the options' sibling cursor, passing the type name and
		/// suffix as format arguments.
		/// </summary>
		private static void ReportError(OptionSet options, SourceLocation location, string typeName, string suffix)
		{
			options.GetSiblingCursor().h494BMUOpMm(664, location, StringTable.XXj41KveaYT(137900), typeName, suffix);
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
