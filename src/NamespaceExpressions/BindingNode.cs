/*
 * Wraps a lookup scope so that names can be looked up inside it and failures explained. Wrap
 * passes lookups straight to the scope. Simplify returns the node unchanged, so resolving it as a
 * type takes the wrong-kind path in ExpressionNode.Resolve. BindMember explains why a name was not
 * found: it tries its checks in a fixed order and reports only the first that matches.
 */
using System;
using System.Runtime.CompilerServices;
using App.Trees.Leaves;
using Context;
using ModelTypes;
using Lookup;
using Messages;
using MemberContexts;
using Syntax;
using ExpressionModel;
using NamespaceScopes;

namespace NamespaceExpressions
{
	internal class BindingNode : ExpressionNode
	{
		private readonly LookupScope inner;

		public BindingNode(LookupScope inner, SourceLocation loc)
		{
			this.inner = inner;
			location = loc;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		public LookupScope Inner()
		{
			return inner;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override ExpressionNode Simplify(VisitContext context, bool allowUnbound)
		{
			return this;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void BindMember(VisitContext context, string name, int arity, SourceLocation loc)
		{
			// A hit when accessibility is ignored means the type exists but is not visible here.
			TypeInfo lookup = Inner().LookupType(context, name, arity, BindingKind.IgnoreAccessibility, loc);
			if (lookup != null)
			{
				Expression2.ReportInaccessible(context, lookup.GetName(), loc);
				return;
			}
			// Probes with the arity negated and at least one, so arity 0 gives -1 and arity 2
			// gives -2; a hit is reported as type arguments not allowed.
			lookup = Inner().LookupType(context, name, -Math.Max(1, arity), BindingKind.Probing, loc);
			if (lookup != null)
			{
				ReportTypeArgumentsNotAllowed(context, lookup, loc);
				return;
			}
			LookupScope scope;
			// Covers type arguments written after a namespace name.
			if (arity > 0 && Inner().TryGetNamespace(name, out scope))
			{
				Expression2.ReportTypeArgumentsMisused(context, KindDescription(), scope.GetName(), loc);
				return;
			}
			string assembly = null;
			// Joins the scope's name and the missing name, and the result picks which library hint
			// to give.
			string possibleName = Inner().GetName() + StringTable.Get(25006) + name;
			string[] knownAssemblies =
			{
				StringTable.Get(994),
				StringTable.Get(88126),
				StringTable.Get(88158),
				StringTable.Get(88200),
				StringTable.Get(88224),
				StringTable.Get(88250),
				StringTable.Get(88294),
				StringTable.Get(88338),
				StringTable.Get(88390),
				StringTable.Get(88416),
				StringTable.Get(88450),
				StringTable.Get(88484),
				StringTable.Get(88532),
				StringTable.Get(88574),
				StringTable.Get(88616),
				StringTable.Get(88656)
			};
			if (possibleName == StringTable.Get(88716) || possibleName == StringTable.Get(88690))
			{
				assembly = StringTable.Get(952);
			}
			else if (possibleName == StringTable.Get(88766) || possibleName == StringTable.Get(88810))
			{
				assembly = StringTable.Get(88766);
			}
			else if (Array.IndexOf(knownAssemblies, possibleName) >= 0)
			{
				assembly = possibleName;
			}
			// With no known library a generic hint is used; otherwise the library name is wrapped
			// in the hint text.
			if (assembly == null)
			{
				assembly = StringTable.Get(88868);
			}
			else
			{
				assembly = StringTable.Get(61204) + assembly + StringTable.Get(29008);
			}
			// A LeafNode scope gets a message with only the name and hint; otherwise the scope's
			// description is included.
			if (Inner() is LeafNode)
			{
				context.GetCursor().GetModule().GetReport().ErrorWithArgs(400, loc, StringTable.Get(88876), name, assembly);
			}
			else
			{
				context.GetCursor().GetModule().GetReport().ErrorWithArgArray(234, loc, StringTable.Get(89112), new string[] { name, Describe(), assembly });
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string Describe()
		{
			return inner.GetName();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ExpressionNode Wrap(VisitContext context, string name, int arity, BindingKind kind, SourceLocation loc)
		{
			return inner.LookupTypeOrNamespace(context, name, arity, kind, loc);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string ToString()
		{
			return Inner().GetDisplayName();
		}
	}
}
