/*
 * One element of an object initializer, Name = value: it assigns the value to the named member of
 * the object being initialized (the option set's Sink).
 */
using Context;
using Data.Options;
using ExpressionModel;
namespace MemberInitializers
{
	public class FieldAssignment : StatementExpressions.BaseHandler
	{
		// The member name.
		public readonly string MemberName;

		private Expression2 value;

		public FieldAssignment(string name, Expression2 value, SourceLocation location)
		{
			MemberName = name;
			this.value = value;
			this.location = location;
		}

		// An indexer element ([key] = value) rather than a named member; named here.
		public bool IsIndexerElement()
		{
			return false;
		}

		public override Expression2 Resolve(OptionSet options)
		{
			Expression2 target = new ConditionalNodes.ConditionalNode(options.Sink, MemberName, location);
			return new Indexing.IndexNode(target, value, location).Resolve(options);
		}
	}
}
