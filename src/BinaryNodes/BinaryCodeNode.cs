/*
 * A conditional statement made of a condition, a Primary branch and an optional Secondary branch.
 * Transform records in primaryStops and secondaryStops whether each branch's end state has
 * PNpSX6xx0Y() set. TryMatch and EmitBody depend on those flags, so Transform must run before
 * them. A ValueNode condition picks one branch at compile time in every pass: when IsExactType()
 * is true only Secondary is used, otherwise only Primary.
 */
using System.Collections.Generic;
using BitSets;
using CodeModel;
using Dynamic.Conversion;
namespace BinaryNodes
{
	public partial class BinaryCodeNode : CodeNode
	{
		/// <summary>
		/// CanApply replaces this with the result of TSpy9abYHL, so later passes see that result
		/// rather than the parsed expression.
		/// </summary>
		private ExpressionModel.Expression2 condition;
		public CodeNode Primary;
		public CodeNode Secondary;
		private bool primaryStops;
		private bool secondaryStops;
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public BinaryCodeNode(ExpressionModel.Expression2 condition, CodeNode primary, Context.SourceLocation location)
			: this(condition, primary, null, location)
		{
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		public ExpressionModel.Expression2 ValueChild()
		{
			return condition;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override bool CanApply(Visitation.EmitContext emitContext)
		{
			// The &= operator still evaluates Secondary.CanApply when Primary fails, so both
			// branches are always processed.
			condition = condition.TSpy9abYHL(emitContext);
			bool flag = Primary.CanApply(emitContext);
			if (Secondary != null)
			{
				flag &= Secondary.CanApply(emitContext);
			}
			return flag;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override void EmitBody(ILWriting.ILWriter writer)
		{
			System.Reflection.Emit.Label falseLabel = writer.uDvWhPOw7a();
			ValueNode constant = condition as ValueNode;
			if (constant != null)
			{
				// MarkSequencePoint is still called on the writer before the chosen branch, and no label
				// is marked on this path.
				constant.MarkSequencePoint(writer);
				if (constant.IsExactType())
				{
					if (Secondary != null)
					{
						Secondary.Generate(writer);
					}
				}
				else
				{
					Primary.Generate(writer);
				}
				return;
			}
			condition.Po0a6cHg1KP(writer, falseLabel, false);
			Primary.Generate(writer);
			if (Secondary == null)
			{
				writer.oS7WuI0jvh(falseLabel);
				return;
			}
			bool branchEmitted = false;
			System.Reflection.Emit.Label endLabel = writer.uDvWhPOw7a();
			// Primary is followed by a jump over Secondary only when it can fall through. When
			// primaryStops is true, no Br is written and endLabel is never marked, which gives the
			// layout condition, Primary, falseLabel, Secondary.
			if (!primaryStops)
			{
				writer.u2OWRnvA47(System.Reflection.Emit.OpCodes.Br, endLabel);
				branchEmitted = true;
			}
			writer.oS7WuI0jvh(falseLabel);
			Secondary.Generate(writer);
			if (branchEmitted)
			{
				writer.oS7WuI0jvh(endLabel);
			}
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override bool TryMatch(FlowAnalysis.CanHandleContext matchContext)
		{
			condition.TTwa6bPAIEM(matchContext);
			// This is a copy, so later changes to the context's vector leave the pre-branch
			// snapshot intact.
			BitVector saved = new BitVector(matchContext.XfGx0tocVM());
			matchContext.RaqxKuqFAg(matchContext.rZdxTKFttQ());
			Dictionary<CodeNode, List<BitVector>> branches = matchContext.GetBranches();
			bool result = Primary.Match(matchContext);
			matchContext.StoreBranches(branches);
			if (Secondary == null)
			{
				ValueNode constant = condition as ValueNode;
				if (constant != null && !constant.IsExactType())
				{
					return primaryStops;
				}
				if (primaryStops)
				{
					matchContext.XYlxcEBB2V(saved);
				}
				else
				{
					// Keeps only the bits set both before and after Primary: saved {x} with {x,y}
					// after Primary gives {x}.
					matchContext.XYlxcEBB2V(BitVector.op_BitwiseAnd(matchContext.zAjxsieKkt(), saved));
				}
				return false;
			}
			// When Primary stops, only Secondary's flow continues, so its result and the vector it
			// leaves are kept.
			if (primaryStops)
			{
				matchContext.XYlxcEBB2V(saved);
				result = Secondary.Match(matchContext);
				matchContext.StoreBranches(branches);
				return result;
			}
			BitVector afterPrimary = matchContext.zAjxsieKkt();
			matchContext.XYlxcEBB2V(saved);
			result &= Secondary.Match(matchContext);
			matchContext.StoreBranches(branches);
			// When Primary is active, the vector stays as Secondary left it. Otherwise it becomes
			// afterPrimary if Secondary stops or is active, and the intersection of both branches
			// if not.
			if (Primary.IsActive())
			{
				return result;
			}
			if (secondaryStops || Secondary.IsActive())
			{
				matchContext.XYlxcEBB2V(afterPrimary);
			}
			else
			{
				matchContext.XYlxcEBB2V(BitVector.op_BitwiseAnd(matchContext.zAjxsieKkt(), afterPrimary));
			}
			return result;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override Reachability.ExpressionNode Transform(Reachability.ExpressionNode state)
		{
			// A state with PNpSX6xx0Y() set is returned before base.Transform runs, so isStopped
			// and both branch flags keep their earlier values.
			if (state.PNpSX6xx0Y())
			{
				return state;
			}
			base.Transform(state);
			ValueNode constant = condition as ValueNode;
			if (constant != null)
			{
				if (constant.IsExactType())
				{
					if (Secondary != null)
					{
						state = Secondary.Transform(state);
					}
					return state;
				}
				state = Primary.Transform(state);
				return state;
			}
			Reachability.ExpressionNode primaryEnd = Primary.Transform(state);
			primaryStops = primaryEnd.PNpSX6xx0Y();
			// Without Secondary, the false path bypasses Primary, so the incoming state is
			// returned rather than Primary's end state.
			if (Secondary == null)
			{
				return state;
			}
			Reachability.ExpressionNode secondaryEnd = Secondary.Transform(state);
			secondaryStops = secondaryEnd.PNpSX6xx0Y();
			return primaryEnd & secondaryEnd;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override void CopyTo(TreeCloning.CloneContext cloneContext, CodeNode target)
		{
			BinaryCodeNode binaryCodeNode = (BinaryCodeNode)target;
			// The memberwise copy already carries the stop flags and a null Secondary, so only the
			// condition and the branch nodes need fresh clones.
			binaryCodeNode.condition = condition.QYLa6n1wXyt(cloneContext);
			binaryCodeNode.Primary = Primary.Clone(cloneContext);
			if (Secondary != null)
			{
				binaryCodeNode.Secondary = Secondary.Clone(cloneContext);
			}
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override object Accept(App.Visitors.NodeVisitor visitor)
		{
			return visitor.Visit(this);
		}
	}
}
