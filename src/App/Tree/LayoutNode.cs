/*
 * Holds an ordered list of child statements plus an optional, lazily created list of extra nodes,
 * and drives them through the compiler passes. In every pass (Transform, CanApply, TryMatch,
 * Generate) the extras are handled before the children. Node state is kept as bits in flags. Bit
 * 2048 makes CanApply run only once, and bit 8 records that an expression passed through every
 * child without completing. Diagnostics are forwarded to the reporter of the emitter obtained from
 * Context. CopyTo deep-clones the children and remaps references that point back to this node onto
 * the copy.
 */
using System;
using System.Collections.Generic;
using BindingNodes;
using Diagnostics;
using ILWriting;
using TreeCloning;
using EmitNodes;
using Hosting;
using Reachability;
using Scopes;
using UnaryExpressions;

namespace App.Tree
{
	public partial class LayoutNode : CodeModel.CodeNode
	{
		/// <summary>
		/// Starts with every flag bit cleared, so the node is not enabled, expanded or selected.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public LayoutNode(LayoutNode parent, global::Context.SourceLocation key, global::Context.SourceLocation text) : this(parent, (LayoutNode.NodeFlags)0, key, text)
		{
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[global::System.Runtime.CompilerServices.SpecialName]
		public LayoutNode GetOwner()
		{
			return owner;
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[global::System.Runtime.CompilerServices.SpecialName]
		protected void SetOwner(LayoutNode value)
		{
			owner = value;
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[global::System.Runtime.CompilerServices.SpecialName]
		public bool IsExpanded()
		{
			return (flags & (LayoutNode.NodeFlags)512) != (LayoutNode.NodeFlags)0;
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[global::System.Runtime.CompilerServices.SpecialName]
		public void SetExpanded(bool expanded)
		{
			// The value -513 is every bit except 512, so clearing the flag leaves all other state
			// bits untouched; for example, flags 513 becomes 1.
			flags = (LayoutNode.NodeFlags)(expanded ? ((int)flags | 512) : ((int)flags & -513));
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[global::System.Runtime.CompilerServices.SpecialName]
		public bool IsHidden()
		{
			return (flags & (LayoutNode.NodeFlags)32768) != (LayoutNode.NodeFlags)0;
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[global::System.Runtime.CompilerServices.SpecialName]
		public bool IsPinned()
		{
			return (flags & (LayoutNode.NodeFlags)16384) != (LayoutNode.NodeFlags)0;
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[global::System.Runtime.CompilerServices.SpecialName]
		public bool IsEnabled()
		{
			return (flags & (LayoutNode.NodeFlags)1) != (LayoutNode.NodeFlags)0;
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[global::System.Runtime.CompilerServices.SpecialName]
		public void SetEnabled(bool enabled)
		{
			// The value -2 is every bit except 1, so clearing the flag touches bit 1 only.
			flags = (LayoutNode.NodeFlags)(enabled ? ((int)flags | 1) : ((int)flags & -2));
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[global::System.Runtime.CompilerServices.SpecialName]
		public bool IsSelected()
		{
			return (flags & (LayoutNode.NodeFlags)16) != (LayoutNode.NodeFlags)0;
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[global::System.Runtime.CompilerServices.SpecialName]
		public void Select(bool selected)
		{
			flags = (LayoutNode.NodeFlags)(selected ? ((int)flags | 16) : ((int)flags & -17));
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[global::System.Runtime.CompilerServices.SpecialName]
		public List<CodeModel.CodeNode> GetChildren()
		{
			// Returns the live list rather than a copy, so callers that add to it or replace items
			// change this node directly.
			return Children;
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void SetText(global::Context.SourceLocation text)
		{
			Text = text;
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void Enqueue(ScopeEntry entry)
		{
			// Registers the entry with the emitter under the entry's own name.
			Context.GetEmitter().Register(entry.GetName(), entry);
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ReportError(BindingNode error)
		{
			// Takes the text from the binding node itself and always passes false as the flag.
			Emit(error.GetName(), error, false);
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public virtual void Emit(string message, DiagnosticContext diagnostic, bool flag = false)
		{
			Context.GetEmitter().Emit(message, diagnostic, flag);
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public virtual void Write(string message, DiagnosticContext diagnostic, string detail)
		{
			// A non-null detail is reported through ErrorDetail with code 136. A null detail falls
			// back to the two-argument overload, which stays virtual, so subclasses can intercept
			// it.
			if (detail != null)
			{
				Context.GetEmitter().GetReporter().ErrorDetail(136, diagnostic.GetLocation(), Messages.StringTable.Get(190620), message, detail);
				return;
			}
			Write(message, diagnostic);
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public virtual void Write(string message, DiagnosticContext diagnostic)
		{
			// A reporter binding does not produce error 128; its parameter is bound to the
			// reporter instead.
			EmitterHost.ReporterBinding binding = diagnostic as EmitterHost.ReporterBinding;
			if (binding != null)
			{
				binding.Parameter.Bind(Context.GetEmitter().GetReporter());
				return;
			}
			Context.GetEmitter().GetReporter().Error(128, diagnostic.GetLocation(), Messages.StringTable.Get(190978), message);
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public virtual void WriteAt(string message, global::Context.SourceLocation location)
		{
			Context.GetEmitter().GetReporter().Error(412, location, Messages.StringTable.Get(191104), message);
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void AddChild(CodeModel.CodeNode child)
		{
			// A null ExtraChildren means there are no extras, and every other method checks for
			// null before using it.
			if (ExtraChildren == null)
			{
				ExtraChildren = new List<CodeModel.CodeNode>();
			}
			// The index is non-null only while CanApply is walking the extras. Inserting at it
			// places the new node before the extra being visited, and the increment keeps the
			// index on that extra. For example, with extras [A, B] and A being visited, the list
			// becomes [X, A, B] and the index moves to 1, so the loop goes on to B and X is not
			// visited in that pass.
			if (extraInsertIndex != null)
			{
				ExtraChildren.Insert(extraInsertIndex.Value, child);
				extraInsertIndex++;
				return;
			}
			ExtraChildren.Add(child);
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void InsertChild(int index, CodeModel.CodeNode child)
		{
			Children.Insert(index, child);
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void AppendChild(CodeModel.CodeNode child)
		{
			Children.Add(child);
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public ScopeEntry Resolve(string name)
		{
			// Passes this node as the scope in which the name is looked up.
			return Context.Lookup(name, this);
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override ExpressionNode Transform(ExpressionNode expression)
		{
			// An already complete expression is returned unchanged, and neither the extras nor the
			// children see it.
			if (expression.IsComplete())
			{
				return expression;
			}
			// The base node and the extras see the incoming expression first, and their results
			// are discarded.
			TraverseAll(expression);
			foreach (CodeModel.CodeNode child in Children)
			{
				// The expression is threaded through the children in order, each child receiving
				// the previous child's result.
				expression = child.Transform(expression);
				if (expression.IsComplete())
				{
					// If bit 8 is already set from an earlier fall-through, the default value is
					// returned in place of the completed expression.
					if ((flags & (LayoutNode.NodeFlags)8) == (LayoutNode.NodeFlags)0)
					{
						return expression;
					}
					return default(ExpressionNode);
				}
			}
			// Reaching here means no child completed the expression. RemoveChild sets the same bit
			// in the same situation.
			flags |= (LayoutNode.NodeFlags)8;
			return expression;
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void TraverseAll(ExpressionNode expression)
		{
			base.Transform(expression);
			if (ExtraChildren == null)
			{
				return;
			}
			foreach (CodeModel.CodeNode extra in ExtraChildren)
			{
				extra.Transform(expression);
			}
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override bool CanApply(Visitation.EmitContext context)
		{
			// Bit 2048 is set at the end of the first call. Every later call returns true
			// immediately, even if the first call returned false.
			if ((flags & (LayoutNode.NodeFlags)2048) != (LayoutNode.NodeFlags)0)
			{
				return true;
			}
			// CurrentNode points at this node while its extras and children are checked, and is
			// restored to the previous node afterwards.
			LayoutNode previous = context.CurrentNode;
			context.CurrentNode = this;
			if (ExtraChildren != null)
			{
				// The extras' results are ignored, so they never make this node fail. The index
				// field doubles as the insertion point used by AddChild.
				for (extraInsertIndex = 0; extraInsertIndex < ExtraChildren.Count; extraInsertIndex++)
				{
					ExtraChildren[extraInsertIndex.Value].CanApply(context);
				}
				extraInsertIndex = null;
			}
			bool result = true;
			// The count is read once. Children are only replaced in place here, never added or
			// removed, so it stays valid.
			int count = Children.Count;
			for (int i = 0; i < count; i++)
			{
				CodeModel.CodeNode child = Children[i];
				if (!child.CanApply(context))
				{
					result = false;
					// A failing child is replaced by a no-op that keeps its Target. The loop
					// continues, so every child is checked and replaced as needed.
					Children[i] = new NoOpNodes.NoOpCodeNode(child.Target);
				}
			}
			context.CurrentNode = previous;
			flags |= (LayoutNode.NodeFlags)2048;
			return result;
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override void EmitBody(ILWriter writer)
		{
			// Count is read on each iteration, so the emit loop follows any length the list has at
			// that point.
			for (int i = 0; i < Children.Count; i++)
			{
				Children[i].Generate(writer);
			}
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void Generate(ILWriter writer)
		{
			// Extras emit before the children's body.
			if (ExtraChildren != null)
			{
				ApplyToExtras(writer);
			}
			EmitBody(writer);
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected void ApplyToExtras(ILWriter writer)
		{
			foreach (CodeModel.CodeNode extra in ExtraChildren)
			{
				extra.Generate(writer);
			}
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override bool TryMatch(FlowAnalysis.CanHandleContext context)
		{
			// Extras are matched first with their results ignored, then the children are matched
			// from the first one.
			if (ExtraChildren != null)
			{
				foreach (CodeModel.CodeNode extra in ExtraChildren)
				{
					extra.Match(context);
				}
			}
			return MatchFrom(context, 0);
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool MatchFrom(FlowAnalysis.CanHandleContext context, int index)
		{
			// Set when matching resumes part-way, as from ProcessAfter. Only then can a unary
			// expression end the walk.
			bool notFirst = index != 0;
			while (index < Children.Count)
			{
				CodeModel.CodeNode child = Children[index];
				bool matched = child.Match(context);
				// An active child is swapped for its rewritable form whether or not it matched.
				if (child.IsActive())
				{
					Children[index] = ToRewritable(child);
				}
				else if (!matched)
				{
					// An unmatched scope entry that the context resolves ends the walk at once.
					ScopeEntry entry = child as ScopeEntry;
					if (entry != null && context.Resolves(entry))
					{
						return !Root.IsVoid();
					}
				}
				else
				{
					bool unary = notFirst && child is UnaryExpression;
					IlEmit.EmitNode emitNode = child as IlEmit.EmitNode;
					// When the child is not an emit node, or its Inner2 is void, the following
					// children are scanned up to the next label statement. For example, with [M,
					// a1, a2, L, n], if a1 is active it is matched and replaced, a2 is skipped if
					// inactive, L is matched and ends the scan, and the walk then resumes at n.
					if (emitNode == null || emitNode.Inner2().IsVoid())
					{
						for (index++; index < Children.Count; index++)
						{
							child = Children[index];
							if (child is LabelRewriting.LabelStatement)
							{
								if (unary)
								{
									return !Root.IsVoid();
								}
								child.Match(context);
								break;
							}
							if (child.IsActive())
							{
								child.Match(context);
								Children[index] = ToRewritable(child);
							}
						}
					}
					else
					{
						// Otherwise a branch rewriter is placed right after the child. The
						// increment below moves onto it, so it is matched next.
						Children.Insert(index + 1, new Compiler.Rewriting.BranchRewriter());
					}
					if (unary)
					{
						return !Root.IsVoid();
					}
				}
				index++;
			}
			// The result depends only on whether Root is void, not on which children matched.
			return !Root.IsVoid();
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static CodeModel.CodeNode ToRewritable(object node)
		{
			// Nodes that are already a binding group, a no-op or a branch rewriter are kept.
			// Anything else becomes a no-op with the same Target.
			if (node is App.Traversal.BindingGroup || node is NoOpNodes.NoOpCodeNode || node is Compiler.Rewriting.BranchRewriter)
			{
				return (CodeModel.CodeNode)node;
			}
			return new NoOpNodes.NoOpCodeNode(((CodeModel.CodeNode)node).Target);
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void RemoveChild(CodeModel.CodeNode child)
		{
			// Finds the child's position, or Count if it is absent. The child itself is not taken
			// out of the list.
			int index = 0;
			while (index < Children.Count && Children[index] != child)
			{
				index++;
			}
			ExpressionNode expression = default(ExpressionNode);
			// Threads a default expression through the children after the given one. If none of
			// them completes it, bit 8 is set just as in Transform.
			for (index++; index < Children.Count; index++)
			{
				expression = Children[index].Transform(expression);
				if (expression.IsComplete())
				{
					return;
				}
			}
			flags |= (LayoutNode.NodeFlags)8;
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ProcessAfter(CodeModel.CodeNode child, FlowAnalysis.CanHandleContext context)
		{
			int index = 0;
			while (index < Children.Count && Children[index] != child)
			{
				index++;
			}
			// Resumes matching right after the child. If the child is absent, the start index
			// exceeds Count and only the Root check runs.
			MatchFrom(context, index + 1);
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override void CopyTo(CloneContext cloneContext, CodeModel.CodeNode target)
		{
			LayoutNode copy = (LayoutNode)target;
			// Both this node and a distinct owner are associated with the copy, so references to
			// either one resolve to the copy.
			cloneContext.Associate(this, copy);
			if (owner != this)
			{
				cloneContext.Associate(owner, copy);
			}
			// References from a node to itself become references to the copy. All other references
			// are mapped through the clone context.
			copy.Context = (object)Context == this ? (EmitterHost)(object)copy : cloneContext.Map(Context);
			copy.Root = (object)Root == this ? (EmitNodeType)(object)copy : cloneContext.MapRoot(Root);
			if (Parent != null)
			{
				copy.Parent = cloneContext.Map(Parent);
			}
			// Children are cloned deeply through the same context. This method does not copy
			// ExtraChildren, flags or the insertion index.
			copy.Children = new List<CodeModel.CodeNode>(Children.Count);
			foreach (CodeModel.CodeNode child in Children)
			{
				copy.Children.Add(child.Clone(cloneContext));
			}
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override object Accept(App.Visitors.NodeVisitor visitor)
		{
			return visitor.Visit(this);
		}

		public LayoutNode Parent;

		public global::Context.SourceLocation Key;

		public global::Context.SourceLocation Text;

		public EmitNodeType Root;

		public EmitterHost Context;

		/// <summary>
		/// Bit set holding the enabled (1), selected (16), fall-through (8), expanded (512),
		/// checked (2048), pinned (16384) and hidden (32768) states.
		/// </summary>
		protected LayoutNode.NodeFlags flags;

		protected List<CodeModel.CodeNode> Children;

		protected List<CodeModel.CodeNode> ExtraChildren;

		/// <summary>
		/// Null except during CanApply's walk over the extras.
		/// </summary>
		private int? extraInsertIndex;

		/// <summary>
		/// Compared with this node during cloning.
		/// </summary>
		private LayoutNode owner;
	}
}
