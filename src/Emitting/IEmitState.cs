/*
 * The switch statement: its governing value, the block holding its sections, and the case labels
 * that register with it while the block is checked. The governing value is stored in a local and
 * compared with each case constant; control jumps to the matching label, else to the default
 * label, else past the block. Labels of a nullable switch may be null; a value that is not of a
 * switchable type makes each case a pattern test on the value (ShouldWrapInCall).
 */
using System.Collections.Generic;
using System.Reflection.Emit;
using CodeModel;
using Context;
using DQt3pIdq8jZQtE08W4t;
using EmitNodes;
using LabelRewriting;
namespace Emitting
{
	public class IEmitState : CodeNode
	{
		private Trees2.Expression2 value;

		private EmitNodeType block;

		private List<LabelStatement> labels = new List<LabelStatement>();

		private LabelStatement defaultLabel;

		public Descriptors2.TypeInfo TargetType;

		public IEmitState(Trees2.Expression2 value, EmitNodeType block, SourceLocation location)
		{
			this.value = value;
			this.block = block;
			Target = location;
		}

		public EmitNodeType GetRootNode()
		{
			return block;
		}

		// The governing value, which pattern cases test.
		public Trees2.Expression2 GetCallTarget()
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

		public void RegisterLabel(Visitation.EmitContext context, LabelStatement label)
		{
			if (label.IsTargetNull())
			{
				defaultLabel = label;
				return;
			}
			labels.Add(label);
		}

		public override bool CanApply(Visitation.EmitContext context)
		{
			value = value.Resolve(context);
			if (value == null)
			{
				return false;
			}
			TargetType = value.Type;
			IEmitState previous = context.SetEmitState(this);
			bool result = block == null || block.CanApply(context);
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

		protected override void EmitBody(ILWriter writer)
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
			if (block != null)
			{
				block.Generate(writer);
			}
			writer.MarkLabel(end);
		}

		// The end after the switch is reachable through the sections or when no label matches.
		protected override bool TryMatch(Visitation2.CanHandleContext context)
		{
			return block != null && block.Match(context) && defaultLabel != null;
		}

		protected override void CopyTo(LfCKQxlS38jLdna0WE4.CloneContext cloneContext, CodeNode target)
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
