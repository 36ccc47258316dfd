/*
 * Base of the operations bound at run time (dynamic calls, member and index accesses,
 * conversions): the child items are the operation's arguments. Resolving gives the node the
 * dynamic type (unless a subclass set another) and builds, through the subclass, the expression
 * that creates the run-time binder (a call of a binder factory method with the lookup flags, the
 * names and argument descriptions); it is kept in binderExpression. Render (value) and ApplyFlags (for
 * effect) emit the call: a call site is created over the binder, and its target delegate is
 * invoked with the site and the arguments. BinderFlags holds the lookup flags passed to the binder
 * factory as its first argument.
 */
using System.Reflection.Emit;
using Context;
using Data.Options;
using ILWriting;
using OperationBindingFlags;
using ExpressionModel;

namespace Compilation
{
	public abstract class Annotation : Expression2
	{
		private NodeList arguments;
		public LookupFlags BinderFlags;
		protected Expression2 binderExpression;

		protected Annotation()
		{
		}

		protected Annotation(NodeList arguments, SourceLocation location) : base(location)
		{
			this.arguments = arguments;
		}

		// The child items.
		public NodeList GetArguments()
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
		protected static Expression2 CreateHelperReference(string name, SourceLocation loc)
		{
			return new Resolvers.ScopedResolver(name, loc);
		}

		// The expression that creates the run-time binder of the operation over its arguments.
		protected abstract Expression2 CreateCallSiteBinder(OptionSet options, NodeList arguments);

		protected override Expression2 ResolveNode(OptionSet options)
		{
			// The run-time binder and its flags enum must be found among the references.
			ModuleCompilation.EmitContext module = options.GetCursor().GetModule();
			if (module.HelperType == null || module.HelperType.GetOrResolveTarget() == null || module.OperatorType == null || module.OperatorType.GetOrResolveTarget() == null)
			{
				options.GetSiblingCursor().Error(1969, location, "");
				return null;
			}
			if (type == null)
			{
				type = options.GetCursor().CoreTypes.DynamicType;
			}
			state = EmitState.Value;
			Expression2 binder = CreateCallSiteBinder(options, arguments);
			binderExpression = binder == null ? null : binder.Resolve(options);
			return binderExpression == null ? null : this;
		}

		// Emits the call of the operation over the binder that built creates: for its value, or
		// for effect only (the site's delegate then returns nothing). The site is a
		// System.Runtime.CompilerServices.CallSite<D>, D taking the site, then each argument
		// (dynamic ones as object, ref and out ones by reference), and returning the node's type.
		protected void EmitDynamicCall(ILWriter writer, Expression2 built, NodeList items, bool discard)
		{
			if (built == null)
			{
				return;
			}
			int count = items == null ? 0 : items.Count;
			System.Type[] signature = new System.Type[count + 2];
			signature[0] = typeof(System.Runtime.CompilerServices.CallSite);
			for (int i = 0; i < count; i++)
			{
				System.Type argumentType = items[i].Type.GetSystemType();
				bool byReference = items[i].Kind == Ast.ListItem.ArgumentKind.Ref || items[i].Kind == Ast.ListItem.ArgumentKind.Out;
				signature[i + 1] = byReference ? argumentType.MakeByRefType() : argumentType;
			}
			signature[count + 1] = discard ? typeof(void) : type.GetSystemType();
			System.Type delegateType = System.Linq.Expressions.Expression.GetDelegateType(signature);
			System.Type siteType = typeof(System.Runtime.CompilerServices.CallSite<>).MakeGenericType(delegateType);
			LocalBuilder site = writer.DeclareLocal(siteType);
			built.Emit(writer);
			writer.Emit(OpCodes.Call, siteType.GetMethod("Create", new System.Type[] { typeof(System.Runtime.CompilerServices.CallSiteBinder) }));
			writer.EmitLocal(OpCodes.Stloc, site);
			writer.EmitLocal(OpCodes.Ldloc, site);
			writer.Emit(OpCodes.Ldfld, siteType.GetField("Target"));
			writer.EmitLocal(OpCodes.Ldloc, site);
			if (items != null)
			{
				items.Emit(writer);
			}
			writer.Emit(OpCodes.Callvirt, delegateType.GetMethod("Invoke"));
		}

		public virtual void Render(ILWriter writer)
		{
			EmitDynamicCall(writer, binderExpression, arguments, false);
		}

		public virtual void ApplyFlags(ILWriter writer)
		{
			EmitDynamicCall(writer, binderExpression, arguments, true);
		}

		public override void Emit(ILWriter writer)
		{
			Render(writer);
		}

		public override void EmitDiscard(ILWriter writer)
		{
			ApplyFlags(writer);
		}

		// The lookup flags of an annotation as the binder factory's flags argument.
		public sealed class BinderFlagsArgument : Expression2
		{
			private readonly LookupFlags flags;
			private readonly Annotation owner;

			public BinderFlagsArgument(LookupFlags flags, Annotation owner) : base(owner.GetLocation())
			{
				this.flags = flags;
				this.owner = owner;
			}

			public override bool IsConstant() { return true; }

			// A value of the binder's flags enum.
			protected override Expression2 ResolveNode(OptionSet options)
			{
				type = options.GetCursor().GetModule().OperatorType.GetOrResolveTarget();
				state = EmitState.Constant;
				return this;
			}

			// The flags given, with those the annotation has taken since (a result discarded).
			public override void Emit(ILWriter writer)
			{
				writer.EmitInt((int)(flags | owner.BinderFlags));
			}
		}
	}
}
