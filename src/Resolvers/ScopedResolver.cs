/*
 * Resolves a simple name from the console's script language into an expression by trying scopes in
 * a fixed order. Resolve first checks a captured-variable context, then members of each enclosing
 * type from the innermost outward, then local and type bindings through Simplify, the binding
 * scope, a few reserved names and the globals. If nothing matches, the lookup loop runs once more
 * with widened access and zero arity, and only then falls back to type-parameter checks and type
 * lookup. ResolveValue and ResolveAgainst both go through ResolveCore, which sets the flags and
 * binds or evaluates the result. Simplify and ProcessPending handle the binding-query path and
 * pick the most specific diagnostic when it fails.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Diagnostics;
using Lookup;
using MemberExpressions;
using Components;
using Identifiers;
using App.Lookup;
using Checksums;
using Tuples;
using ModelFields;

namespace Resolvers
{
	/// <summary>
	/// A named reference whose constructors only forward to the base, which holds the name, scope,
	/// count and location used by every lookup below.
	/// </summary>
	public class ScopedResolver : NameExpressions.NamedReference
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ScopedResolver(string name, Context.SourceLocation location)
			: base(name, location)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ScopedResolver(string name, TypeArgumentLists.TypeGroup scope, Context.SourceLocation location)
			: base(name, scope, location)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ScopedResolver(string name, int count, Context.SourceLocation location)
			: base(name, count, location)
		{
		}

		/// <summary>
		/// Builds the copy through the scope-taking constructor, passing the current name, scope
		/// and location.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ScopedResolver CreateCopy()
		{
			return new ScopedResolver(Name(), scope, location);
		}

		/// <summary>
		/// With no target, Resolve runs with the Standalone flag and the result is evaluated rather
		/// than bound.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override ExpressionModel.Expression2 ResolveValue(Data.Options.OptionSet options)
		{
			return ResolveCore(options, null);
		}

		/// <summary>
		/// With a target, Resolve runs with no flags and the result is bound to that target.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override ExpressionModel.Expression2 ResolveAgainst(Data.Options.OptionSet options, ExpressionModel.Expression2 target)
		{
			return ResolveCore(options, target);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ReportFailure(Data.Options.OptionSet options)
		{
			options.GetSiblingCursor().Report(103, location, Messages.StringTable.Get(86594), Name());
		}

		/// <summary>
		/// Runs only after Simplify finds nothing usable, and reports the most specific diagnostic
		/// it can. In order: a warning for a member found silently on the enclosing type, a
		/// not-invocable error for a member binding, type validation for a type, and finally error
		/// 246 built from spelling suggestions.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void ProcessPending(MemberContexts.VisitContext context)
		{
			if (context.GetDocumentRange() != null)
			{
				Comparer member = ExpressionModel.Expression2.LookupMember(context, false, context.GetDocumentRange(), Name(), 0, ExpressionModel.Expression2.ExpressionFlags.Silent, location) as Comparer;
				if (member != null)
				{
					ExpressionModel.Expression2.ReportWarning(context, member, Messages.StringTable.Get(30920), member.GetLookupKey(), location);
					return;
				}
			}
			Sinks.DiagnosticSink sink = context.GetCursor().GetCompilation().GetDiagnostics();
			Syntax.ExpressionNode found = context.EvaluateQuery(Name(), Count(), BindingKind.Member, location);
			if (found != null)
			{
				sink.NoteType(found.Type);
				ExpressionModel.Expression2.ReportNotInvocable(context, found.GetName(), location);
				return;
			}
			// The count is negated and at least one in size: Count 0 gives -1, and Count 2 gives
			// -2.
			found = context.EvaluateQuery(Name(), -Math.Max(1, Count()), BindingKind.Type, location);
			if (found != null)
			{
				ValidateType(context, found.Type, location);
				return;
			}
			// With no suggestions, the plain message is used. A ScopeWrapper context shows only
			// the first suggestion, and other contexts show all of them joined.
			List<string> suggestions = context.GetCursor().GetSuggester().FindMatchingKeys(context, Name(), Count());
			if (suggestions == null)
			{
				sink.Report(246, location, Messages.StringTable.Get(87088), Name());
				return;
			}
			if (context is FallbackEmit.FallbackEmitter.ScopeWrapper)
			{
				sink.ReportDetailed(246, location, Messages.StringTable.Get(86702), suggestions[0], Name());
				return;
			}
			string joined = string.Join(Messages.StringTable.Get(85124), suggestions.ToArray());
			sink.ReportDetailed(246, location, Messages.StringTable.Get(86902), Name(), joined);
		}

		/// <summary>
		/// Looks up any binding kind for the name. A type found with Count above zero becomes a
		/// type reference when there are no items, or a NodeMatcher when there are (null if
		/// matching fails). Any other non-binding node is returned as is.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override Syntax.ExpressionNode Simplify(MemberContexts.VisitContext context, bool strict)
		{
			Syntax.ExpressionNode node = context.EvaluateQuery(Name(), Count(), BindingKind.Any, location);
			if (node != null)
			{
				if (node.Type != null && Count() > 0)
				{
					if (!HasItems)
					{
						scope.ResolveMembers(context, strict);
						return new Rewriting.PassthroughNode(node.Type, location);
					}
					GenericTypeExpressions.NodeMatcher matcher = new GenericTypeExpressions.NodeMatcher(node.Type, scope, location);
					if (matcher.Resolve(context, false) != null)
					{
						return matcher;
					}
					return null;
				}
				// A BindingNode is not returned here so that the reserved-name branch below can
				// replace it. If that branch does not apply, the check after it still returns the
				// binding node.
				if (!(node is NamespaceExpressions.BindingNode))
				{
					return node;
				}
			}
			// The reserved name with no type arguments, outside a BindingScope and with language
			// version above 3, becomes a StateBinder. Error 1980 is added when the host is not
			// interactive, but the binder is still used.
			if (Count() == 0 && Name() == Messages.StringTable.Get(87274) && !(context is Hosting.BindingScope)
				&& (int)context.GetCursor().GetCompilation().GetSettings().LanguageVersion > 3)
			{
				if (!context.GetCursor().GetRuntime().Host.IsInteractive())
				{
					context.GetCursor().GetCompilation().GetDiagnostics().Report(1980, GetLocation(), Messages.StringTable.Get(87292), context.GetCursor().GetRuntime().Host.GetDescription());
				}
				node = new StateTransitions.StateBinder(location);
				node.Resolve(context, false);
			}
			if (node != null)
			{
				return node;
			}
			ProcessPending(context);
			return null;
		}

		/// <summary>
		/// True when the name binds to a type or a local, which sends Resolve down the Simplify
		/// path.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool HasLocalBinding(MemberContexts.VisitContext context)
		{
			return context.EvaluateQuery(Name(), Count(), BindingKind.Type | BindingKind.Local, location) != null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsTypeMatch(MemberContexts.VisitContext context)
		{
			return context.EvaluateQuery(Name(), Count(), BindingKind.Type, location) is Typing.TypedNode;
		}

		/// <summary>
		/// Returns an expression or null. Failures that were already reported usually return the
		/// shared IdentityOperand instance, so callers get a non-null value.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override ExpressionModel.Expression2 Resolve(Data.Options.OptionSet options, ExpressionModel.Expression2.ExpressionFlags flags)
		{
			// Arity starts at the reference's own count and is reset to 0 for the widened second
			// pass.
			int arity = Count();
			bool widened = false;
			App.Tree.LayoutNode reference = options.Reference;
			DiagnosticContext diagnosticContext = null;
			bool restricted = false;
			ExpressionModel.Expression2 result;
			// Runs at most twice: a normal pass, then, if nothing was found and no global matched,
			// one widened pass with arity 0.
			while (true)
			{
				// A captured-variable context is consulted only for arity 0. An unavailable
				// context sets both widened and restricted, so no second pass follows.
				if (reference != null && arity == 0 && reference.Context.GetDiagnostics().TryGetContext(Name(), reference.GetOwner(), ref diagnosticContext))
				{
					if (diagnosticContext.IsAvailable())
					{
						result = diagnosticContext.CreateReference(options, location);
						if (result != null)
						{
							// Count above zero with arity 0 means type arguments were given to a
							// variable: the error is reported but the reference is still returned.
							if (Count() > 0)
							{
								ExpressionModel.Expression2.ReportError(options, Messages.StringTable.Get(84796), Name(), location);
							}
							return result;
						}
					}
					else
					{
						widened = true;
						restricted = true;
					}
				}

				Comparer member = null;
				bool completeMember = false;
				ModelTypes.TypeInfo owner = options.GetDocumentRange();
				// Walks outward through declaring types. The first Comparer or TypedNode result
				// stops the walk, and any other non-null result lets it continue.
				while (owner != null)
				{
					result = ExpressionModel.Expression2.LookupMember(options, widened, owner, Name(), arity, flags, location);
					if (result != null)
					{
						member = result as Comparer;
						if (member != null)
						{
							// On the widened pass, members are accepted even when they get an 844
							// or not-invocable diagnostic. This lets resolution continue with a
							// usable node.
							if (widened)
							{
								if (diagnosticContext != null)
								{
									if (member is ComponentBase || member is ConstantMemberExpressions.WrappedReader || member is MethodGroups.ExpressionNode || member is PropertyBinding.PropertyAccessor)
									{
										options.GetSiblingCursor().ReportDetailed(844, location, Messages.StringTable.Get(87490), Name(), member.GetName());
										completeMember = true;
									}
								}
								else
								{
									if (!(member is MethodGroups.ExpressionNode) && !(member is PropertyBinding.PropertyAccessor) && !(member is Enumerator2))
									{
										ExpressionModel.Expression2.ReportNotInvocable(options, member.GetName(), location);
									}
									completeMember = true;
								}
								break;
							}
							// Property accessors pick a getter when Standalone and a setter
							// otherwise. An inaccessible setter or a read-only property marks the
							// access restricted.
							PropertyBinding.PropertyAccessor accessor = member as PropertyBinding.PropertyAccessor;
							if (accessor == null)
							{
								completeMember = true;
							}
							else if ((flags & ExpressionModel.Expression2.ExpressionFlags.Standalone) != 0)
							{
								if (accessor.GetMemberInfo().CanRead() && accessor.GetMemberInfo().Get.IsAccessibleFrom(options))
								{
									accessor.SelectGetter(accessor.GetMemberInfo().Get);
									completeMember = true;
								}
							}
							else if (accessor.GetMemberInfo().CanWrite())
							{
								if (accessor.GetMemberInfo().Set.IsAccessibleFrom(options))
								{
									accessor.SelectSetter(accessor.GetMemberInfo().Set);
									completeMember = true;
								}
								else
								{
									restricted = true;
								}
							}
							else
							{
								// Inside an initializer, a read-only property declared on the
								// current type whose writability matches IsClosed resolves
								// straight to the stored value of its definition.
								if (options.HasAll(Data.Options.OptionSet.OptionFlags.InitializerContext) && accessor.HasTargetMember()
									&& accessor.GetMemberInfo().GetDeclaringType() == options.GetDocumentRange()
									&& accessor.IsWritable() == options.IsClosed())
								{
									return new ComponentBase((ChecksumCalculator)((IdentifierNode)accessor.GetMemberInfo().GetDefinition()).GetValue(), location);
								}
								restricted = true;
							}
							break;
						}
						if (result is Typing.TypedNode)
						{
							break;
						}
					}
					owner = owner.GetDeclaringType();
				}

				// Finishes the member and, for a generic reference, resolves the scope's members
				// before registering the member against them.
				if (completeMember)
				{
					member = member.Finish(options, null, null);
					if (Count() > 0)
					{
						scope.ResolveMembers(options, false);
						member.Register(options, scope);
					}
					return member;
				}

				// Local and type bindings go through Simplify unless only types are wanted or
				// access was already restricted.
				if ((flags & ExpressionModel.Expression2.ExpressionFlags.TypesOnly) == 0 && !restricted && HasLocalBinding(options))
				{
					return Simplify(options, false);
				}

				ExpressionModel.Expression2 scoped = Hosting.BindingScope.Lookup(options, Name(), Count(), location);
				if (scoped != null)
				{
					if (Count() > 0)
					{
						scope.ResolveMembers(options, false);
						Comparer scopedMember = scoped as Comparer;
						if (scopedMember != null)
						{
							scopedMember.Register(options, scope);
						}
					}
					return scoped;
				}

				if ((flags & ExpressionModel.Expression2.ExpressionFlags.NoFallback) == 0 && Name() == Messages.StringTable.Get(87750))
				{
					return new IL.Resolution.ConstantResolver(this);
				}

				// Outside Standalone this reserved name yields a discard. Language versions below
				// 7 get a diagnostic, but the discard is still returned.
				if ((flags & ExpressionModel.Expression2.ExpressionFlags.Standalone) == 0 && Name() == Messages.StringTable.Get(56448))
				{
					if ((int)options.GetCursor().GetCompilation().GetSettings().LanguageVersion < 7)
					{
						options.GetSiblingCursor().ReportAt(options.GetCursor().GetCompilation(), location, Messages.StringTable.Get(87766));
					}
					return new DiscardNode(location).Evaluate(options);
				}

				// Globals are searched only on the first pass, and a matching global field is
				// wrapped in a ComponentBase.
				if (!widened)
				{
					if (options.GetCursor().GetGlobals() != null)
					{
						Pair<CallbackHandle, System.Reflection.FieldInfo> global = options.GetCursor().GetGlobals().Find(Name());
						if (global != null)
						{
							return new ComponentBase(global.get_First(), location);
						}
					}
					arity = 0;
					widened = true;
					continue;
				}
				break;
			}

			if (restricted)
			{
				options.GetSiblingCursor().Report(841, location, Messages.StringTable.Get(87786), Name());
				return global::Emit.Operands.Identity.IdentityOperand.Instance;
			}

			// Type arguments on a name that matches a type parameter of the current span or of any
			// enclosing type are an error, and null is returned.
			if (Count() > 0)
			{
				TypeEmit.TypeParameterSet parameters = options.GetSourceSpan();
				if (parameters != null && parameters.FindByName(Name()) != null)
				{
					ExpressionModel.Expression2.ReportError(options, Messages.StringTable.Get(84938), Name(), location);
					return null;
				}
				ModelTypes.TypeInfo declaring = options.GetDocumentRange();
				while (declaring != null)
				{
					if (declaring.GetGenericInfo().GetParameterCount() > 0)
					{
						TreeModel.TreeNode[] typeParameters = declaring.GetGenericInfo().GetParameters();
						for (int index = 0; index < typeParameters.Length; index++)
						{
							if (typeParameters[index].ToString() == Name())
							{
								ExpressionModel.Expression2.ReportError(options, Messages.StringTable.Get(84938), Name(), location);
								return null;
							}
						}
					}
					declaring = declaring.GetDeclaringType();
				}
			}

			// When only types are wanted, a member with this name that is found anyway produces a
			// warning instead of a binding.
			if ((flags & ExpressionModel.Expression2.ExpressionFlags.TypesOnly) != 0)
			{
				Comparer member = ExpressionModel.Expression2.LookupMember(options, false, options.GetDocumentRange(), Name(), Count(), flags & ~ExpressionModel.Expression2.ExpressionFlags.TypesOnly, location) as Comparer;
				if (member != null)
				{
					ExpressionModel.Expression2.ReportWarning(options, member, Messages.StringTable.Get(84816), member.GetLookupKey(), location);
					return global::Emit.Operands.Identity.IdentityOperand.Instance;
				}
			}
			else
			{
				result = options.EvaluateQuery(Name(), Count(), BindingKind.Member, location);
				if (result != null)
				{
					options.GetSiblingCursor().NoteType(result.Type);
					ExpressionModel.Expression2.ReportNotInvocable(options, result.GetName(), location);
					return result;
				}
			}

			result = options.EvaluateQuery(Name(), -Math.Max(1, Count()), BindingKind.Type, location);
			if (result == null)
			{
				ReportFailure(options);
				return global::Emit.Operands.Identity.IdentityOperand.Instance;
			}
			// An arity mismatch is validated and reported, yet the found type is still returned.
			if (result.Type.GetArity() != Count() && (flags & ExpressionModel.Expression2.ExpressionFlags.AllowArityMismatch) == 0)
			{
				ValidateType(options, result.Type, location);
				return result;
			}
			if (!(result is Typing.TypedNode))
			{
				ReportFailure(options);
				return global::Emit.Operands.Identity.IdentityOperand.Instance;
			}
			// A PassthroughNode is rebuilt so that it carries this reference's location.
			if (result is Rewriting.PassthroughNode)
			{
				result = new Rewriting.PassthroughNode(result.Type, location);
			}
			return result;
		}

		/// <summary>
		/// A null result is passed through. An ExpressionNode with a nonzero Status is warned about
		/// and returned without binding or evaluation.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private ExpressionModel.Expression2 ResolveCore(Data.Options.OptionSet options, ExpressionModel.Expression2 target)
		{
			ExpressionModel.Expression2 result = Resolve(options, target == null ? ExpressionModel.Expression2.ExpressionFlags.Standalone : ExpressionModel.Expression2.ExpressionFlags.None);
			if (result == null)
			{
				return null;
			}
			if (result is Syntax.ExpressionNode && result.Status != 0)
			{
				ExpressionModel.Expression2.ReportWarning(options, result, Messages.StringTable.Get(84796), result.GetDisplayName(), location);
				return result;
			}
			if (target != null)
			{
				return result.Bind(options, target);
			}
			return result.Evaluate(options);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override object Accept(App.Visitors.NodeVisitor visitor)
		{
			return visitor.Visit(this);
		}
	}
}
