/*
 * Holds an ordered list of child expressions and runs each phase over them in list order. Cloning
 * copies every child, and resolving collects the children that resolve to something non-null into
 * a block. Rewriting checks the items and replaces them in place, then emitting and traversal
 * visit them. Rewrite decides from the first item whether the list is positional or made of named
 * assignments, and records the result in matched, which IsMatched exposes.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using App.InitializedCreations;
using Completion;
using Configuration;
using Data.Options;
using Emit.Operands.Nulls;
using Rewriting;
using TypeAnalysis;

namespace QueryExpressions {
	public class ExpressionList : StatementExpressions.BaseHandler {
		/// <summary>
		/// The list is stored as given, not copied, so removals and replacements made in Rewrite
		/// also change the caller's list.
		/// </summary>
		private IList<ExpressionModel.Expression2> expressions;

		/// <summary>
		/// Set only in Rewrite, and only when the first item is not a field assignment and passes
		/// the type check; it stays false for named lists.
		/// </summary>
		private bool matched;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ExpressionList(IList<ExpressionModel.Expression2> conditions, Context.SourceLocation location) {
			expressions = conditions;
			fVQyfuNfgR = location;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		public IList<ExpressionModel.Expression2> Children() {
			return expressions;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		public bool IsEmpty() {
			return expressions.Count == 0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		public bool IsMatched() {
			return matched;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void CloneInto(TreeCloning.CloneContext context, ExpressionModel.Expression2 parent) {
			ExpressionList target = (ExpressionList)parent;
			// A fresh list, filled with a per-item copy made through the same context, keeps the
			// clone's later in-place rewrites from changing this node's items.
			target.expressions = new List<ExpressionModel.Expression2>(expressions.Count);
			foreach (ExpressionModel.Expression2 item in expressions) {
				target.expressions.Add(item.QYLa6n1wXyt(context));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool HasMatch() {
			foreach (ExpressionModel.Expression2 expression in expressions) {
				if (expression.HasMatch()) {
					return true;
				}
			}
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override ExpressionModel.Expression2 Resolve(OptionSet context) {
			return ResolveChildren(context, expandAlternation: false);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ExpressionModel.Expression2 ResolveChildren(OptionSet context, bool expandAlternation) {
			Blocks.CompiledBlock block = new Blocks.CompiledBlock(expressions.Count, fVQyfuNfgR);
			foreach (ExpressionModel.Expression2 expression in expressions) {
				ExpressionModel.Expression2 resolved = expression.Resolve(context);
				// Children that resolve to null are dropped, so three children with one null
				// result give a block of two.
				if (resolved != null) {
					block.Add(resolved);
				}
			}
			// Resolve always passes false here, so it always takes the call-node path below.
			if (expandAlternation) {
				return new ExpressionRewriter(block, fVQyfuNfgR);
			}
			return new Calls.CallNode(new PassthroughNode(context.GetCursor().LUD45EsaD0V().gxm4MY9AKOV.NI14hqvgvcl(), fVQyfuNfgR), block, fVQyfuNfgR);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override ExpressionModel.Expression2 Rewrite(OptionSet context) {
			// Holds the names seen so far; it is created only when the first item is an
			// assignment, which is the only mode in which later items read it.
			List<string> list = null;
			for (int i = 0; i < expressions.Count; i++) {
				ExpressionModel.Expression2 expression = expressions[i];
				MemberInitializers.FieldAssignment assignment = expression as MemberInitializers.FieldAssignment;
				// The first item fixes the mode for the whole list.
				if (i == 0) {
					if (assignment == null) {
						if (expression is StringCompletionSource) {
							expression.TSpy9abYHL(context);
							throw new ConfigurationException(Messages.StringTable.XXj41KveaYT(122562));
						}
						ModelTypes.TypeInfo type = context.Sink.Type;
						// A positional list needs the sink type to accept the selection's type
						// unless its type code is Any; otherwise a diagnostic is reported and the
						// rewrite returns null.
						if (!type.AL04aWh2qhP(context.GetSelection().IEnumerableType, throwOnError: false) && type.TypeCode() != FieldDescriptor.FieldTypeCode.Any) {
							context.GetSiblingCursor().V744BhMujCt(1922, fVQyfuNfgR, Messages.StringTable.XXj41KveaYT(122632), new string[] { context.Sink.MapName(), context.Sink.Type.MapName(), context.GetSelection().IEnumerableType.MapName() });
							return null;
						}
						matched = true;
					} else {
						list = new List<string>(expressions.Count);
						if (!assignment.IsIndexerElement()) {
							list.Add(assignment.MemberName);
						}
					}
				} else if (matched == (assignment == null)) {
					if (!matched && !assignment.IsIndexerElement()) {
						if (list.Contains(assignment.MemberName)) {
							context.GetSiblingCursor().QtI4BKvky1N(1912, assignment.m7vyGV3LWM(), Messages.StringTable.XXj41KveaYT(123078), assignment.MemberName);
						} else {
							list.Add(assignment.MemberName);
						}
					}
				} else {
					// An item of the other kind, such as a=1 after a positional first item, is
					// reported and left unrewritten.
					context.GetSiblingCursor().QtI4BKvky1N(747, expression.m7vyGV3LWM(), Messages.StringTable.XXj41KveaYT(122912), matched ? Messages.StringTable.XXj41KveaYT(123030) : Messages.StringTable.XXj41KveaYT(122990));
					continue;
				}
				ExpressionModel.Expression2 rewritten = expression.TSpy9abYHL(context);
				if (object.ReferenceEquals(rewritten, NullOperand.Shared)) {
					// Removing at i and then stepping i back makes the next loop pass read the
					// item that moved into index i.
					expressions.RemoveAt(i--);
				} else {
					expressions[i] = rewritten;
				}
			}
			gQSyyqMeb0 = context.Sink.Type;
			if (matched && TypeHelpers.IsResolvableType(gQSyyqMeb0)) {
				context.GetSiblingCursor().QtI4BKvky1N(1925, fVQyfuNfgR, Messages.StringTable.XXj41KveaYT(123226), gQSyyqMeb0.MapName());
			}
			NODyITWjuS = ExpressionModel.EmitState.Rewritten;
			return this;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Accept(ILWriting.ILWriter segments) {
			EmitStatement(segments);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void EmitStatement(ILWriting.ILWriter segments) {
			// Each item is cast to BaseHandler, so a child of any other type throws
			// InvalidCastException.
			foreach (StatementExpressions.BaseHandler item in expressions) {
				segments.KgMWXJiaHy(item.m7vyGV3LWM());
				item.EmitStatement(segments);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Traverse(FlowAnalysis.CanHandleContext collector) {
			foreach (ExpressionModel.Expression2 expression in expressions) {
				// Null entries are skipped rather than traversed.
				if (expression != null) {
					expression.Traverse(collector);
				}
			}
		}

		/// <summary>
		/// An empty list (an initializer written with no items) at location.
		/// </summary>
		public ExpressionList(Context.SourceLocation location) : this(new List<ExpressionModel.Expression2>(), location) {
		}
	}
}
