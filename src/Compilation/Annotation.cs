/*
 * Base of expression nodes that become a call to a runtime helper over their child items
 * (templates, sequences, emitted expressions). The children stay in a NodeList; the node that
 * resolution builds for the call is kept in cM4IuD0pC8, and Render (value) and ApplyFlags (for
 * effect) emit it. KOgI2I83dG holds the lookup flags passed to the helper as its first argument.
 */
using System.Reflection.Emit;
using Context;
using Data.Options;
using DQt3pIdq8jZQtE08W4t;
using eXL4UJMq26cbZcgfogk;
using Trees2;

namespace Compilation
{
	public abstract class Annotation : Expression2
	{
		private NodeList arguments;
		public LookupFlags KOgI2I83dG;
		protected Expression2 cM4IuD0pC8;

		protected Annotation()
		{
		}

		protected Annotation(NodeList arguments, SourceLocation location) : base(location)
		{
			this.arguments = arguments;
		}

		// The child items.
		public NodeList TPlIKUj5DC()
		{
			return arguments;
		}

		// The runtime binder's namespace (three names from the string table), the root of the binder flag enum's name.
		public static ConditionalNodes.ConditionalNode CreateRoot(SourceLocation location)
		{
			return new ConditionalNodes.ConditionalNode(new ConditionalNodes.ConditionalNode(new BinaryNodes.BinaryNode(BinaryNodes.BinaryNode.Default, Messages.StringTable.Get(978), location), Messages.StringTable.Get(80580), location), Messages.StringTable.Get(80592), location);
		}

		// The same namespace, under the name the dynamic invocation calls it by.
		public static ConditionalNodes.ConditionalNode lZgIjbs656(SourceLocation location)
		{
			return CreateRoot(location);
		}

		protected void SetArguments(NodeList list)
		{
			arguments = list;
		}

		public virtual bool IsBlock() { return false; }
		protected virtual bool IsNested() { return false; }
		protected virtual bool IsSealed() { return false; }

		// Whether the built call can be cached for these options (not while only probing).
		protected bool mfjI6PIW9c(OptionSet options)
		{
			return !options.IsEmpty();
		}

		// The helper method called name, looked up as a simple name at loc.
		protected static Expression2 Gp7IqZikvg(string name, SourceLocation loc)
		{
			return new Resolvers.ScopedResolver(name, loc);
		}

		// Emits the built call: for its value, or for effect only (its value popped).
		protected static void shPInST9jI(ILWriter writer, Expression2 built, NodeList items, bool discard)
		{
			if (built == null)
			{
				return;
			}
			if (discard)
			{
				built.EmitDiscard(writer);
			}
			else
			{
				built.Emit(writer);
			}
		}

		public virtual void Render(ILWriter writer)
		{
			shPInST9jI(writer, cM4IuD0pC8, arguments, false);
		}

		public virtual void ApplyFlags(ILWriter writer)
		{
			shPInST9jI(writer, cM4IuD0pC8, arguments, true);
		}

		public override void Emit(ILWriter writer)
		{
			Render(writer);
		}

		public override void EmitDiscard(ILWriter writer)
		{
			ApplyFlags(writer);
		}

		// The lookup flags of an annotation as the helper's int argument.
		public sealed class chKBqOMQS9cVtlHCrcY : Expression2
		{
			private readonly LookupFlags flags;
			private readonly Annotation owner;

			public chKBqOMQS9cVtlHCrcY(LookupFlags flags, Annotation owner) : base(owner.GetLocation())
			{
				this.flags = flags;
				this.owner = owner;
			}

			public override bool IsConstant() { return true; }

			public override void Emit(ILWriter writer)
			{
				writer.EmitInt((int)flags);
			}
		}
	}
}
