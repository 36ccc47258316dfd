/*
 * The switch statement: its governing value, the block holding its sections, and the case labels
 * that register with it while the block is checked. The governing value is stored in a local and
 * compared with each case constant; control jumps to the matching label, else to the default
 * label, else past the block. Labels of a nullable switch may be null; a value that is not of a
 * switchable type makes each case a pattern test on the value (ShouldWrapInCall). A break in the
 * block leaves the switch (it is the break target, not the continue target); control may not fall
 * from one section into the next (163).
 */
using System.Collections.Generic;
using System.Reflection.Emit;
using CodeModel;
using Context;
using ILWriting;
using EmitNodes;
using LabelRewriting;
namespace Emitting
{
	public class IEmitState : Emitter
	{
		private ExpressionModel.Expression2 value;

		private EmitNodeType block;

		private List<LabelStatement> labels = new List<LabelStatement>();

		private LabelStatement defaultLabel;

		public ModelTypes.TypeInfo TargetType;

		public IEmitState(ExpressionModel.Expression2 value, EmitNodeType block, SourceLocation location)
		{
			this.value = value;
			this.block = block;
			Target = location;
			SetBody(block);
		}

		public EmitNodeType GetRootNode()
		{
			return block;
		}

		// The governing value, which pattern cases test.
		public ExpressionModel.Expression2 GetCallTarget()
		{
			return value;
		}

		// A nullable switch accepts the null literal as a case.
		public bool AllowsDiagnostics()
		{
			return TargetType != null && TargetType.IsNullable();
		}

		public bool ShouldWrapInCall()
		{
			return TargetType == null || !(TargetType.IsNumeric() || TargetType.IsEnum() || TargetType.IsString());
		}

		// A label whose value (or default) another label of the switch has already is reported
		// at both (152).
		public void RegisterLabel(Visitation.EmitContext context, LabelStatement label)
		{
			if (label.IsTargetNull())
			{
				if (defaultLabel != null)
				{
					label.EmitExpressionTrace(context, defaultLabel);
					return;
				}
				defaultLabel = label;
				return;
			}
			LabelStatement existing = label.GetCachedResult() == null ? null : FindLabel(label.GetCachedResult());
			if (existing != null)
			{
				label.EmitExpressionTrace(context, existing);
				return;
			}
			labels.Add(label);
		}

		public override bool Matches(Visitation.EmitContext context)
		{
			value = value.Resolve(context);
			if (value == null)
			{
				return false;
			}
			TargetType = value.Type;
			sink = context.GetSiblingCursor();
			IEmitState previous = context.SetEmitState(this);
			Emitter breakTarget = context.GetBreakTarget();
			context.SetBreakTarget(this);
			bool result = block == null || block.CanApply(context);
			context.SetBreakTarget(breakTarget);
			context.SetEmitState(previous);
			// The goto case statements find their labels once every label has registered.
			if (jumps != null)
			{
				foreach (UnaryExpressions.UnaryExpression jump in jumps)
				{
					result &= jump.FindLabel(context, this);
				}
			}
			if (defaultJumps != null && defaultLabel == null)
			{
				foreach (NameReferences.NameReference jump in defaultJumps)
				{
					context.GetSiblingCursor().Error(159, jump.Target, "");
				}
				result = false;
			}
			return result;
		}

		protected override void EmitInstructions(ILWriter writer)
		{
			LocalBuilder local = writer.DeclareLocal(TargetType);
			value.Emit(writer);
			writer.EmitLocal(OpCodes.Stloc, local);
			foreach (LabelStatement label in labels)
			{
				if (label.GetCachedResult() == null)
				{
					continue;
				}
				writer.EmitLocal(OpCodes.Ldloc, local);
				label.GetCachedResult().Emit(writer);
				writer.Emit(OpCodes.Beq, label.GetOrDefineLabel(writer));
			}
			Label end = writer.DefineLabel();
			writer.Emit(OpCodes.Br, defaultLabel != null ? defaultLabel.GetOrDefineLabel(writer) : end);
			Label outerBreak = writer.BreakLabel;
			writer.BreakLabel = end;
			if (block != null)
			{
				block.Generate(writer);
			}
			writer.BreakLabel = outerBreak;
			writer.MarkLabel(end);
		}

		// The end after the switch is reachable through the sections or when no label matches.
		protected override bool IsReachable(FlowAnalysis.CanHandleContext context)
		{
			return block != null && block.Match(context) && defaultLabel != null;
		}

		private Sinks.DiagnosticSink sink;

		private bool hasBreak;

		public override void MarkBreak()
		{
			hasBreak = true;
		}

		// Each section is entered through its labels only: a label that the code before it
		// reaches (other than the one right before it) is a fall-through (163), as is the end of
		// the last section. The end after the switch is reached when no label matches (no
		// default) or a break leaves the block.
		public override Reachability.ExpressionNode Rewrite(Reachability.ExpressionNode state)
		{
			if (state.IsUnreachable())
			{
				return state;
			}
			base.Rewrite(state);
			if (block == null)
			{
				return state;
			}
			Reachability.ExpressionNode flow = Reachability.ExpressionNode.CreateUnreachable();
			CodeNode previous = null;
			foreach (CodeNode child in block.GetChildren())
			{
				if (child is LabelStatement)
				{
					if (previous != null && !(previous is LabelStatement) && !flow.IsUnreachable())
					{
						sink.Error(163, child.Target, "");
					}
					flow = state;
				}
				flow = child.Transform(flow);
				previous = child;
			}
			if (previous != null && !flow.IsUnreachable())
			{
				sink.Error(163, previous.Target, "");
			}
			return defaultLabel == null || hasBreak ? state : Reachability.ExpressionNode.CreateUnreachable();
		}

		protected override void CopyTo(TreeCloning.CloneContext cloneContext, CodeNode target)
		{
			IEmitState copy = (IEmitState)target;
			copy.value = value.Clone(cloneContext);
			copy.labels = new List<LabelStatement>();
			copy.defaultLabel = null;
			copy.jumps = null;
			copy.defaultJumps = null;
			if (block != null)
			{
				copy.block = (EmitNodeType)block.Clone(cloneContext);
			}
			copy.SetBody(copy.block);
			copy.hasBreak = false;
		}

		public override object Accept(App.Visitors.NodeVisitor visitor)
		{
			return visitor.Visit(this);
		}

		private List<UnaryExpressions.UnaryExpression> jumps;

		// A goto case statement of the sections, checked once the block is.
		public void AddJump(UnaryExpressions.UnaryExpression jump)
		{
			if (jumps == null)
			{
				jumps = new List<UnaryExpressions.UnaryExpression>();
			}
			jumps.Add(jump);
		}

		// The section label of a case value; null when no section has one.
		public LabelStatement FindLabel(Dynamic.Conversion.ValueNode value)
		{
			foreach (LabelStatement label in labels)
			{
				if (label.GetCachedResult() != null && Equals(label.GetCachedResult().GetValue(), value.GetValue()))
				{
					return label;
				}
			}
			return null;
		}
	
		private List<NameReferences.NameReference> defaultJumps;

		// A goto default statement of the sections, checked once the block is.
		public void AddJump(NameReferences.NameReference jump)
		{
			if (defaultJumps == null)
			{
				defaultJumps = new List<NameReferences.NameReference>();
			}
			defaultJumps.Add(jump);
		}

		public LabelStatement GetDefaultLabel()
		{
			return defaultLabel;
		}
	}
}
