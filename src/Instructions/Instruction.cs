/*
 * A catch clause of a try statement: the exception type it catches (none means every exception),
 * the variable the exception is stored in (optional) and the handler block. Filters written after
 * the clause are kept as entries.
 */
using System.Collections.Generic;
using System.Reflection.Emit;
using CodeModel;
using Context;
using ILWriting;
using EmitNodes;
namespace Instructions
{
	public class Instruction : CodeNode
	{
		private EmitNodeType block;

		private Syntax.ExpressionNode typeExpression;

		private ModelTypes.TypeInfo caughtType;

		private BindingNodes.BindingNode binding;

		private List<object> entries;

		public Instruction(EmitNodeType block, SourceLocation location)
		{
			this.block = block;
			Target = location;
		}

		public void SetExpression(Syntax.ExpressionNode type)
		{
			typeExpression = type;
		}

		public void AddBinding(BindingNodes.BindingNode variable)
		{
			binding = variable;
		}

		public BindingNodes.BindingNode GetBinding()
		{
			return binding;
		}

		public void AddEntry(object entry)
		{
			if (entries == null)
			{
				entries = new List<object>();
			}
			entries.Add(entry);
		}

		// The filters, resolved to bool in CanApply.
		private List<ExpressionModel.Expression2> filters;

		public override bool CanApply(Visitation.EmitContext context)
		{
			if (typeExpression != null)
			{
				caughtType = typeExpression.Resolve(context, false);
				if (caughtType == null)
				{
					return false;
				}
				if (binding != null)
				{
					binding.Type = caughtType;
				}
			}
			if (entries != null)
			{
				filters = new List<ExpressionModel.Expression2>();
				foreach (object entry in entries)
				{
					ExpressionModel.Expression2 filter = ((ArgumentLexing.KeyedEntry)entry).GetExpression().Resolve(context);
					if (filter != null && !ReferenceEquals(filter.Type, context.GetSelection().Boolean))
					{
						filter = BindingSupport.ExpressionBuilder.Convert(context, filter, context.GetSelection().Boolean, ((ArgumentLexing.KeyedEntry)entry).GetLocation());
					}
					if (filter == null)
					{
						return false;
					}
					filters.Add(filter);
				}
			}
			return block == null || block.CanApply(context);
		}

		// A filtered clause tests the thrown object: not of the caught type, or a filter false,
		// and the clause does not handle it. The variable is set before the filters read it.
		private void EmitFilter(ILWriter writer)
		{
			writer.BeginExceptFilterBlock();
			Label reject = writer.DefineLabel();
			Label end = writer.DefineLabel();
			writer.Emit(OpCodes.Isinst, caughtType != null ? caughtType.GetRuntimeType() : typeof(object));
			writer.Emit(OpCodes.Dup);
			Label accepted = writer.DefineLabel();
			writer.Emit(OpCodes.Brtrue, accepted);
			writer.Emit(OpCodes.Pop);
			writer.Emit(OpCodes.Br, reject);
			writer.MarkLabel(accepted);
			if (binding != null)
			{
				binding.Emit(writer);
				binding.EmitStore(writer);
			}
			else
			{
				writer.Emit(OpCodes.Pop);
			}
			foreach (ExpressionModel.Expression2 filter in filters)
			{
				filter.Emit(writer);
				writer.Emit(OpCodes.Brfalse, reject);
			}
			writer.Emit(OpCodes.Ldc_I4_1);
			writer.Emit(OpCodes.Br, end);
			writer.MarkLabel(reject);
			writer.Emit(OpCodes.Ldc_I4_0);
			writer.MarkLabel(end);
			writer.BeginCatchBlock((System.Type)null);
			writer.Emit(OpCodes.Pop);
			if (block != null)
			{
				block.Generate(writer);
			}
		}

		// The caught exception is on the stack when the handler starts: it goes into the
		// variable, or is dropped.
		protected override void EmitBody(ILWriter writer)
		{
			if (filters != null && filters.Count > 0)
			{
				EmitFilter(writer);
				return;
			}
			if (caughtType != null)
			{
				writer.BeginCatchBlock(caughtType);
			}
			else
			{
				writer.BeginCatchBlock(typeof(object));
			}
			if (binding != null)
			{
				binding.Emit(writer);
				binding.EmitStore(writer);
			}
			else
			{
				writer.Emit(OpCodes.Pop);
			}
			if (block != null)
			{
				block.Generate(writer);
			}
		}

		protected override bool TryMatch(FlowAnalysis.CanHandleContext context)
		{
			return block != null && block.Match(context);
		}

		// The end of the clause is the end of its handler block.
		public override Reachability.ExpressionNode Transform(Reachability.ExpressionNode state)
		{
			base.Transform(state);
			return block == null ? state : block.Transform(state);
		}

		protected override void CopyTo(TreeCloning.CloneContext cloneContext, CodeNode target)
		{
			Instruction copy = (Instruction)target;
			if (block != null)
			{
				copy.block = cloneContext.MapRoot(block);
			}
		}

		public override object Accept(App.Visitors.NodeVisitor visitor)
		{
			return visitor.Visit(this);
		}

		/// <summary>
		/// A general catch clause: one written without a type.
		/// </summary>
		public bool IsTerminal()
		{
			return typeExpression == null;
		}

		/// <summary>
		/// The clause's filter (what AddEntry took), null when it has none.
		/// </summary>
		public object GetNext()
		{
			return entries == null ? null : entries[0];
		}
	}
}
