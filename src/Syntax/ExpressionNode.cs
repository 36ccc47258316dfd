/*
 * Base for name expressions that must become a type. Resolve asks the subclass to Simplify the
 * node, and only a TypedNode result yields a TypeInfo, after missing dependencies, void and
 * obsolete use are reported. Any other result is reported as the wrong kind of expression and
 * gives null. Evaluate and Assign always throw, so these nodes serve only for type lookup.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Bindings;
using Configuration;
using Data.Options;
using ModelTypes;
using ObsoleteReporting;
using ILWriting;
using TreeCloning;
using Messages;
using MemberContexts;
using ExpressionModel;
using Typing;
using TypeMapping;
using MemberKinds;

namespace Syntax
{
	public abstract class ExpressionNode : Expression2
	{
		public abstract ExpressionNode Simplify(VisitContext context, bool allowUnbound);

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void Accept(CloneContext cloneContext, Expression2 target)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool IsConstant()
		{
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override Expression2 VisitCallSite(OptionSet options)
		{
			throw new NotSupportedException(StringTable.Get(14504));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override TypeInfo Resolve(VisitContext context, bool allowUnbound = false)
		{
			ExpressionNode returnedLookup = Simplify(context, allowUnbound);
			// A null from Simplify is passed on with no error added here.
			if (returnedLookup == null)
			{
				return null;
			}
			if (returnedLookup is TypedNode allAssemblyLookup)
			{
				// The simplified node takes this node's location so its diagnostics point at the
				// written name.
				allAssemblyLookup.location = location;
				type = allAssemblyLookup.Type;
				List<TypeBinding> missingTypes = type.GetMissingDependencies();
				if (missingTypes != null)
				{
					ReflectedType.ReportUnresolvedTypes(context, missingTypes, location);
				}
				if (type.Kind == TypeKind.Void)
				{
					// Void is reported as an error, but the type is still returned.
					context.GetCursor().GetModule().GetReport().Error(673, location, StringTable.Get(87908));
				}
				// Obsolete use is checked only when the context is an OptionSet that is not empty.
				if (context is OptionSet)
				{
					ObsoleteAttribute obsolete = type.ObsoleteInfo();
					if (obsolete != null && !context.IsEmpty())
					{
						ObsoleteReporter.ReportObsolete(obsolete, type.GetName(), returnedLookup.GetLocation(), context.GetCursor().GetModule().GetReport());
					}
				}
				return type;
			}
			Expression2.ReportUnexpectedKind(context, returnedLookup, StringTable.Get(30920), returnedLookup.KindDescription(), location);
			return null;
		}

		// Runs the checks of the type this node resolved to, where context uses it.
		public void Execute(VisitContext context, Context.SourceLocation location)
		{
			if (type != null)
			{
				type.Execute(context, location);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Assign(ILWriter writer)
		{
			throw new ConfigurationException(StringTable.Get(88026), new object[] { Describe() });
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected ExpressionNode()
		{
		}

		/// <summary>
		/// The expression as written, the key a member registers itself under on the type it names.
		/// </summary>
		public string GetKey()
		{
			return GetName();
		}
	}
}
