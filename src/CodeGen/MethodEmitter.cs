/*
 * Binds a call whose owner signature may still lack concrete parameter types. If the owner already
 * has real parameters, the arguments are only validated. Otherwise each parameter type is taken
 * from the callable type's owner, passed through the optional cursor, and stored on the owner.
 * Fallback resolution and the StubEmitter made by CreateResult both build the same invocation: the
 * evaluated target followed by the bound arguments, typed by the result type.
 */
namespace Codegen
{
	public class MethodEmitter : Binding.MemberBinder
	{
		public MethodEmitter(Context.SourceLocation location)
			: base(location)
		{
		}

		protected override ExpressionModel.Expression2 ResolveFallbackWith(Data.Options.OptionSet options, ModelTypes.TypeInfo resultType)
		{
			// Deferred options return this node unchanged, so resolution is put off to a later
			// pass.
			if (options.IsDeferred())
			{
				return this;
			}

			Visitation.EmitContext context = new Visitation.EmitContext(options.Inner, options.GetReferenceInfo(), (ModelTypes.TypeInfo)options.GetSelection().StageNodeU) { Node = options.Node };
			ExpressionModel.Expression2 boundArguments = GetOwnerType().BindArguments(context, Location);
			ExpressionModel.Expression2 target = Host.Evaluate(options);
			// A null target means evaluation failed, so no invocation is built.
			if (target == null)
			{
				return null;
			}

			// The target goes first and the bound arguments second; BuildInvocation receives them
			// in that order.
			Compilation.NodeList items = new Compilation.NodeList(2);
			items.Add(new Ast.ListItem(target));
			items.Add(new Ast.ListItem(boundArguments));
			return BuildInvocation(options, Messages.StringTable.Get(137146), new TypeArgumentLists.TypeGroup(new Syntax.ExpressionNode[] { new Rewriting.PassthroughNode(resultType, Location) }), items);
		}

		public override bool HasResolvedOwner()
		{
			// False when there are no parameters, or when the first one is still a default-value
			// placeholder.
			return GetOwnerType().ParameterCount() > 0
				&& !(GetOwnerType().GetParameters()[0] is DefaultValueEmit.DefaultValueParameter);
		}

		protected override Signatures.MethodSignature CollectParameters(Data.Options.OptionSet options, Cursors.FieldCursor cursor, ModelTypes.TypeInfo type)
		{
			if (!type.IsCallable())
			{
				return null;
			}

			ParameterLists.ContextHandle owner = Generated.Proxies.SecuredProxyType.GetMemberOwner(type);
			// Concrete parameters already exist, so the arguments are only checked and nothing is
			// inferred.
			if (HasResolvedOwner())
			{
				if (!ValidateArguments(options, cursor, type, owner))
				{
					return null;
				}

				return GetOwnerType();
			}

			if (!CheckArgumentTypes(options, cursor, type, owner, options.IsDeferred()))
			{
				return null;
			}

			ModelTypes.TypeInfo[] argumentTypes = new ModelTypes.TypeInfo[GetOwnerType().ParameterCount()];
			for (int index = 0; index < owner.ParameterCount(); index++)
			{
				// Any ref or out parameter stops inference with null, so only by-value parameters
				// are ever inferred.
				if ((owner.GetParameters()[index].GetBindingKind() & ParameterDeclarations.Argument.BindingKind.RefOutMask) != 0)
				{
					return null;
				}

				ModelTypes.TypeInfo argumentType = owner.GetParameterTypes()[index];
				// The cursor is optional; when present, each parameter type is mapped through it
				// before being stored.
				if (cursor != null)
				{
					argumentType = cursor.ResolveType(options, argumentType);
				}

				argumentTypes[index] = argumentType;
				DefaultValueEmit.DefaultValueParameter parameter = (DefaultValueEmit.DefaultValueParameter)GetOwnerType().GetParameters()[index];
				parameter.SetDefaultValue(argumentType);
				parameter.GetDefaultValue(null, index);
			}

			// The inferred types are stored on the owner so later binding sees concrete argument
			// types.
			GetOwnerType().SetArgumentTypes(argumentTypes);
			return GetOwnerType();
		}

		protected override CodeEmit.ExpressionEmitter CreateResult(ModelTypes.TypeInfo sourceType, ModelTypes.TypeInfo resultType, Signatures.MethodSignature signature, Hosting.EmitterHost host)
		{
			return new Delegation.StubEmitter(signature, host, sourceType, resultType, Location);
		}

		protected override bool CanBindTo(Data.Options.OptionSet options)
		{
			// Only an owner with resolved parameters has to pass modifier binding; an unresolved
			// owner can always bind.
			return !HasResolvedOwner() || GetOwnerType().TryBindModifiers(options);
		}

		public override string GetDisplayText()
		{
			return Messages.StringTable.Get(137162);
		}

		public override object AcceptVisitor(App.Visitors.NodeVisitor visitor)
		{
			return visitor.Visit(this);
		}
	}
}
