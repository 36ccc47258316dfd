/*
 * Builds a binding node for a property accessor: the two factories differ only in the string-table
 * entry passed to the constructor, and both cast their untyped arguments and copy a value from the
 * options' selection. BuildMembers then fills a four-item argument list in a fixed order (lookup
 * flags, a nested name ending in accessorName, the document range, the rewritten members) and
 * binds it to a named target.
 */
using System.Runtime.CompilerServices;

using App.InitializedCreations;
using Compilation;
using Data.Options;
using Ast;
using BinaryNodes;
using Bindings;
using ConditionalNodes;
using Context;
using OperationBindingFlags;
using Messages;
using ExpressionModel;
using ArgumentWrappers; using VisitableNodes;

namespace Emitting
{
	internal partial class ExpressionEmitter : Annotation, IVisitable
	{
		private readonly string accessorName;

		private ExpressionEmitter(string accessorName, NodeList members, SourceLocation location) : base(members, location) { this.accessorName = accessorName; }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static ExpressionEmitter CreateForGetter(object options, object members, SourceLocation location)
		{
			return new ExpressionEmitter(StringTable.XXj41KveaYT(80546), (NodeList)members, location)
			{
				gQSyyqMeb0 = ((OptionSet)options).GetSelection().TkN4K4He9Ca
			};
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static ExpressionEmitter CreateForSetter(object options, object members, SourceLocation location)
		{
			return new ExpressionEmitter(StringTable.XXj41KveaYT(80562), (NodeList)members, location)
			{
				gQSyyqMeb0 = ((OptionSet)options).GetSelection().TkN4K4He9Ca
			};
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Expression2 BuildMembers(OptionSet options, NodeList members)
		{
			NodeList list = new NodeList(4);
			ConditionalNode target = new ConditionalNode(
				new ConditionalNode(
					new BinaryNode(BinaryNode.CCXpEu2T8c, StringTable.XXj41KveaYT(978), fVQyfuNfgR),
					StringTable.XXj41KveaYT(80580),
					fVQyfuNfgR),
				StringTable.XXj41KveaYT(80592),
				fVQyfuNfgR);

			// Flags become 1 only when every bit of option 1 is set, otherwise 0.
			LookupFlags flags = (LookupFlags)(options.HasAll((OptionSet.OptionFlags)1) ? 1 : 0);
			list.Add(new ListItem(new Annotation.BinderFlagsArgument(flags, this)));
			list.Add(new ListItem(new ConditionalNode(new ConditionalNode(target, StringTable.XXj41KveaYT(80618), fVQyfuNfgR), accessorName, fVQyfuNfgR)));
			list.Add(new ListItem(new ArgumentWrapper(options.GetDocumentRange(), fVQyfuNfgR)));
			// Members are converted with the same options before rewriting.
			list.Add(new ListItem(new ExpressionRewriter(members.ToExpression(options), fVQyfuNfgR)));

			return new BindingNode(CreateHelperReference(StringTable.XXj41KveaYT(80650), fVQyfuNfgR), list);
		}
	}
}
