/*
 * Compiles a protected-region node whose body is emitted as cleanup code after the region's inner
 * code. When the body requires dispatch, EmitBody keeps the node on the writer's open-scope list
 * while the inner code is generated. During that time FindOrCreateLabel and GetLabel route any
 * branch or return that leaves the region through each crossed scope, and every scope records its
 * exits in exitLabels. EmitEntry then emits the body, throws a held value if one is set, and
 * EmitDispatch switches on the stored exit index to reach the recorded target. TryRelease merges
 * flow flags from the protected code, the body and any flags queued by AddItem.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;
using BepInEx.Configuration;
using UnityEngine;

namespace IlEmit
{
	public class EmitNode : ScopeEmission.ScopeEmitter
	{
		/// <summary>
		/// Cleanup code emitted by EmitEntry; its RequiresDispatch result chooses between the plain
		/// and the dispatching paths throughout.
		/// </summary>
		private EmitNodes.EmitNodeType body;

		/// <summary>
		/// Flags queued by AddItem; TryRelease merges them once and then clears the list.
		/// </summary>
		private List<BitSets.BitVector> pendingFlags;

		/// <summary>
		/// Exit targets of this scope, where a target's position is its switch index; slot 0 is
		/// always the fall-through label, and the bool asks for a Leave stub.
		/// </summary>
		private List<Tuples.Pair<Label, bool>> exitLabels;

		/// <summary>
		/// Created lazily by FindOrCreateLabel and marked by EmitBody after the inner code, so
		/// inner scopes can branch here as their outward exit.
		/// </summary>
		private Label? entryLabel;

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public EmitNode(CodeModel.CodeNode inner, EmitNodes.EmitNodeType body, Context.SourceLocation location)
		{
			Inner = inner;
			this.body = body;
			Target = location;
		}

		public EmitNodes.EmitNodeType Inner2()
		{
			return body;
		}

		/// <summary>
		/// Creates the list on first use, so a null list means nothing is queued.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void AddItem(BitSets.BitVector item)
		{
			if (pendingFlags != null)
			{
				pendingFlags.Add(item);
				return;
			}
			pendingFlags = new List<BitSets.BitVector>();
			pendingFlags.Add(item);
		}

		/// <summary>
		/// The ProtectedRegion flag is set only while the body is checked and is undone in the
		/// finally even if CanApply throws; both results must succeed.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override bool EmitScope(Visitation.EmitContext context)
		{
			bool flag2 = default(bool);
			Data.Options.OptionSet.FlagScope temp = default(Data.Options.OptionSet.FlagScope);
			flag2 = base.EmitScope(context);
			body.Prepare();
			temp = context.Set(Data.Options.OptionSet.OptionFlags.ProtectedRegion);
			try
			{
				flag2 &= body.CanApply(context);
			}
			finally
			{
				temp.Dispose();
			}
			return flag2;
		}

		/// <summary>
		/// The node is on the open-scope list only while Inner is generated, so exits are
		/// registered only for branches emitted inside that window.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override void EmitBody(ILWriting.ILWriter writer)
		{
			if (!body.RequiresDispatch())
			{
				Inner.Generate(writer);
				return;
			}
			if (writer.GetOpenScopes() == null)
			{
				writer.SetOpenScopes(new List<EmitNode>());
			}
			writer.GetOpenScopes().Add(this);
			Inner.Generate(writer);
			if (ScopeIndex < 0 && Inner is CodeRewriting.MethodRewriter)
			{
				writer.EndExceptionBlock();
			}
			writer.GetOpenScopes().Remove(this);
			if (entryLabel.HasValue)
			{
				writer.MarkLabel(entryLabel.Value);
			}
		}

		/// <summary>
		/// Dispatching regions return false here rather than use the base completion.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override bool CompleteEmit(ILWriting.ILWriter writer)
		{
			if (body.RequiresDispatch())
			{
				return false;
			}
			return base.CompleteEmit(writer);
		}

		/// <summary>
		/// The temporary is initialised to the return type's default inside its own exception
		/// block. After the body runs, a nonzero or non-null value is loaded again and thrown;
		/// otherwise control reaches the label and the exit switch.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void EmitEntry(ILWriting.ILWriter writer)
		{
			if (!body.RequiresDispatch())
			{
				body.Generate(writer);
				return;
			}
			ModelTypes.TypeInfo temp = writer.GetMethod().ReturnType;
			writer.EmitDefault(temp);
			LocalBuilder locObj = writer.DeclareLocal(temp);
			writer.EmitLocal(OpCodes.Stloc, locObj);
			App.Nodes.TraversalNode end = writer.CreateTemporary(temp, false);
			end.SetEnabled(false);
			writer.BeginExceptionBlock();
			writer.EmitLocal(OpCodes.Ldloc, locObj);
			end.EmitStore(writer);
			writer.EndExceptionBlock();
			writer.ReleaseLocal(locObj, temp);
			body.Generate(writer);
			end.Traverse(writer);
			Label label = writer.DefineLabel();
			writer.EmitBranch(OpCodes.Brfalse_S, label);
			end.Traverse(writer);
			writer.Emit(OpCodes.Throw);
			writer.MarkLabel(label);
			end.AcceptVisitor(writer);
			EmitDispatch(writer);
		}

		/// <summary>
		/// True when node is the body itself or one of the body's ancestors along the Parent chain.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool ContainsNode(App.Tree.LayoutNode node)
		{
			App.Tree.LayoutNode current = body;
			while (current != null)
			{
				if (current == node)
				{
					return true;
				}
				current = current.Parent;
			}
			return false;
		}

		/// <summary>
		/// A null target means all open scopes are crossed; otherwise index first steps outward
		/// past scopes that do not need an exit. Walking inward, each scope gets the previous label
		/// as its exit and yields its own entry label. Example: scopes [A, B] with a null target: A
		/// registers the return label and yields LA, B registers LA and yields LB, and LB is
		/// returned.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static Label FindOrCreateLabel(object writer, object emitter, Label label, object target, bool flag)
		{
			ILWriting.ILWriter ilWriter = (ILWriting.ILWriter)writer;
			int index;
			if (target == null)
			{
				index = 0;
			}
			else
			{
				index = ilWriter.GetOpenScopes().Count;
				while (index != 0 && ilWriter.GetOpenScopes()[index - 1].ContainsNode((App.Tree.LayoutNode)target))
				{
					index--;
				}
			}
			bool first = true;
			while (index < ilWriter.GetOpenScopes().Count)
			{
				EmitNode scope = ilWriter.GetOpenScopes()[index];
				if (target != null && !scope.ContainsNode((App.Tree.LayoutNode)target))
				{
					break;
				}
				scope.RegisterExit(ilWriter, label, (MethodBodyRewriting.MethodBodyEmitter)emitter, first, flag);
				first = false;
				if (!scope.entryLabel.HasValue)
				{
					scope.entryLabel = ilWriter.DefineLabel();
				}
				label = scope.entryLabel.Value;
				index++;
			}
			return label;
		}

		/// <summary>
		/// Routes a return through every open scope, starting from the emitter's return label.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static Label GetLabel(object writer, object emitter, bool flag)
		{
			return FindOrCreateLabel(writer, emitter, ((Emitters.EmitterBase)emitter).GetReturnLabel(), null, flag);
		}

		/// <summary>
		/// The first registration defines the slot-0 fall-through label and, for the first scope in
		/// the chain, creates the Int32 handler table. Repeated targets reuse their index. Only
		/// that first scope emits the store of the index.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void RegisterExit(ILWriting.ILWriter writer, Label label, MethodBodyRewriting.MethodBodyEmitter emitter, bool isFirst, bool flag)
		{
			LabelMatcher matcher = new LabelMatcher();
			matcher.Target = label;
			if (exitLabels == null)
			{
				exitLabels = new List<Tuples.Pair<Label, bool>>();
				exitLabels.Add(TupleFactories.TupleFactory.Create(writer.DefineLabel(), false));
				if (isFirst)
				{
					emitter.SetHandlerTable(writer.CreateTemporary(writer.GetCompilation().GetTypeSystem().GetBuiltins().Int32, true));
				}
			}
			// Example: with entries [L0, R], registering R gives 1; a new label X is appended and
			// gives 2.
			int num = exitLabels.FindIndex(matcher.MatchesTarget);
			if (num < 0)
			{
				exitLabels.Add(TupleFactories.TupleFactory.Create(matcher.Target, flag));
				num = exitLabels.Count - 1;
			}
			if (isFirst)
			{
				Int32Literals.Int32Constant constant = new Int32Literals.Int32Constant(emitter.GetHandlerTable().Type, num, Context.SourceLocation.None);
				emitter.GetHandlerTable().EmitAssign(writer, constant, false, false);
			}
		}

		/// <summary>
		/// Exits flagged true go through an intermediate label that emits Leave to the real target;
		/// the others are used as switch targets directly. Example: [L0/false, R/false, X/true]
		/// gives the table [L0, R, S], where S leaves to X.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void EmitDispatch(ILWriting.ILWriter writer)
		{
			if (exitLabels == null)
			{
				return;
			}
			((MethodBodyRewriting.MethodBodyEmitter)writer.Owner).GetHandlerTable().TraverseBase(writer);
			Label[] defaultLabels = new Label[exitLabels.Count];
			List<Tuples.Pair<Label, Label>> list = null;
			for (int num = 0; num < defaultLabels.Length; num++)
			{
				Tuples.Pair<Label, bool> exit = exitLabels[num];
				if (!exit.get_Second())
				{
					defaultLabels[num] = exit.get_First();
					continue;
				}
				if (list == null)
				{
					list = new List<Tuples.Pair<Label, Label>>();
				}
				Label value = writer.DefineLabel();
				list.Add(TupleFactories.TupleFactory.Create(value, exit.get_First()));
				defaultLabels[num] = value;
			}
			writer.EmitSwitch(OpCodes.Switch, defaultLabels);
			if (list != null)
			{
				foreach (Tuples.Pair<Label, Label> leave in list)
				{
					writer.MarkLabel(leave.get_First());
					writer.EmitBranch(OpCodes.Leave, leave.get_Second());
				}
			}
			// Index 0 lands after the Leave stubs and continues past the region.
			writer.MarkLabel(defaultLabels[0]);
		}

		/// <summary>
		/// Inner and body are both matched from the same saved flags, and the non-short-circuit |
		/// makes sure both always run. The flags left after the target are ORed back in at the end.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override bool TryRelease(FlowAnalysis.CanHandleContext context)
		{
			BitSets.BitVector saved = context.GetSavedFlags();
			EmitNode previous = context.GetCurrentScope();
			context.SetCurrentScope(this);
			bool targetChanged = Inner.Match(context);
			context.SetCurrentScope(previous);
			BitSets.BitVector afterTarget = context.GetFlags();
			context.SetFlags(saved);
			bool bodyChanged = body.Match(context);
			if (pendingFlags != null)
			{
				foreach (BitSets.BitVector item in pendingFlags)
				{
					context.GetOwner().MergeFlags(context, context.GetFlags() | item);
				}
				pendingFlags = null;
			}
			context.SetFlags(context.GetFlags() | afterTarget);
			return targetChanged | bodyChanged;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override Reachability.ExpressionNode VisitNode(Reachability.ExpressionNode node)
		{
			// Both calls always run; their results are combined with the node type's | operator.
			return body.Transform(node) | base.VisitNode(node);
		}

		/// <summary>
		/// Only Inner and the body are cloned; queued flags, exit labels and the entry label are
		/// not copied here.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override void CopyTo(TreeCloning.CloneContext cloneContext, CodeModel.CodeNode target)
		{
			EmitNode copy = (EmitNode)target;
			copy.Inner = Inner.Clone(cloneContext);
			if (body != null)
			{
				copy.body = (EmitNodes.EmitNodeType)cloneContext.Clone(body);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override object Accept(App.Visitors.NodeVisitor visitor)
		{
			return visitor.Visit(this);
		}

		/// <summary>
		/// Predicate for List.FindIndex that matches an exit entry by its label.
		/// </summary>
		private sealed class LabelMatcher
		{
			public Label Target;

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal bool MatchesTarget(Tuples.Pair<Label, bool> pair)
			{
				return pair.get_First() == Target;
			}
		}
	}
}
