namespace IntLiteralNodes
{
	/// <summary>
	/// Int32 literal node that is always constant and is visited as a ValueNode.
	/// </summary>
	internal class IntLiteralNode : Int32Literals.Int32Constant, VisitableNodes.IVisitable
	{
		public IntLiteralNode(Pipeline.Stages.PipelineStage stage, int value, Context.SourceLocation location)
			: base(stage, value, location)
		{
		}

		public override Dynamic.Conversion.ValueNode FindConversion(ModelTypes.TypeInfo type)
		{
			// Only zero targeting an enum type is special. For example, 5 goes to the base,
			// while 0 against an enum type resolves against its underlying type and is then
			// wrapped in a CompositeNode.
			if (Value != 0 || !type.IsEnum())
			{
				return base.FindConversion(type);
			}

			Dynamic.Conversion.ValueNode inner = FindConversion(Wrappers.TargetHolder.GetTargetOf(type));
			if (inner == null)
			{
				return null;
			}

			return new EnumLiterals.CompositeNode(inner, type);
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
