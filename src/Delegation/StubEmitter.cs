/*
 * Invocation emitter that MethodEmitter.CreateResult returns for a bound call. EnterScope builds a
 * context from the emitter's own context and target type, binds the owner scope's arguments, and
 * invokes with the evaluated target first and the arguments second, typed by ResultType.
 * ApplyArguments is empty, so cloning adds nothing beyond what the base copies.
 */
namespace Delegation
{
	internal class StubEmitter : CodeEmit.ExpressionEmitter
	{
		public StubEmitter(Signatures.MethodSignature signature, Hosting.EmitterHost host, ModelTypes.TypeInfo sourceType, ModelTypes.TypeInfo resultType, Context.SourceLocation location)
			: base(signature, host, sourceType, resultType, location)
		{
		}

		public override string ReadLabel()
		{
			return Messages.StringTable.Get(137162);
		}

		protected override void ApplyArguments(TreeCloning.CloneContext context, ExpressionModel.Expression2 expression)
		{
		}

		public override ExpressionModel.Expression2 VisitCallSite(Data.Options.OptionSet options)
		{
			Visitation.EmitContext context = new Visitation.EmitContext(options.Inner, (EmitNodes.EmitNodeType)GetContext(), TargetType);
			ExpressionModel.Expression2 boundArguments = OwnerScope.BindArguments(context, Location);
			ExpressionModel.Expression2 target = GetContext().Evaluate(options);
			// A null target aborts the whole invocation rather than building it with a missing
			// item.
			if (target == null)
			{
				return null;
			}

			Compilation.NodeList items = new Compilation.NodeList(2);
			items.Add(new Ast.ListItem(target));
			items.Add(new Ast.ListItem(boundArguments));
			return BuildInvocation(options, Messages.StringTable.Get(137146), new TypeArgumentLists.TypeGroup(new Syntax.ExpressionNode[] { new Rewriting.PassthroughNode(ResultType, Location) }), items);
		}
	}
}
