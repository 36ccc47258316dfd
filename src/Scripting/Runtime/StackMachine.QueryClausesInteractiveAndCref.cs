/*
 * Parser reduction actions: each one reads operands at fixed offsets below stackTop in
 * operandStack, builds a node and stores it in result. Scope is the current node. Actions close it
 * by stamping a location with SetText, then replace it. ScopeStack holds scopes pushed by
 * EmitNestedScopes, and EmitBlock2 or CreateMethodDefinition pop them. DefineTypeMembers and
 * CloseScope must run as a pair: the first creates a numbered wrapper type with a public static
 * method and bumps tokenSource.Line, and the second undoes both. The attribute actions feed
 * MetadataBuilder.GetCurrent() and yield null.
 */
using System.Collections.Generic;
using App.Tree;
using Attributes;
using Binding;
using Blocks;
using Collections.Ordered;
using Compiler.Core;
using Context;
using Diagnostics.Reporting;
using Expressions.Defaults;
using Messages;
using Metadata.Descriptors;
using Naming;
using Parameters;
using Resolution;
using Rewriting;
using ExpressionBodyReturns;
using Signatures;
using Syntax;
using Syntax.Identifiers;
using Syntax.Integers;
using Syntax.Nodes;
using Syntax.Qualified;
using Syntax.Values;
using ExpressionModel;
using ParameterDeclarations;
using ArgumentSpec = Hashing.ArgumentSpec;
using Targets;
using MemberNames;
using Reporting;
using CrossReferenceParameters;
using MemberTables;

namespace Scripting.Runtime
{
    internal partial class StackMachine
    {
		/// <summary>
		/// Pops two scopes that EmitNestedScopes pushed; the inner one comes off first because it
		/// went on last. A spec at stackTop yields a ReferenceNode with two resolvers; a null there
		/// yields an OrderedCollectionNode with one.
		/// </summary>
		private void EmitBlock2()
		{
			Scope.AppendChild(new TryBlockEmitter((Expression2)operandStack[stackTop - 1]));
			Scope.SetText(tokenSource.GetLocation());
			ErrorReporter innerScope = ScopeStack.Pop();
			ErrorReporter outerScope = ScopeStack.Pop();
			ArgumentSpec spec = (ArgumentSpec)operandStack[stackTop - 10];
			PathResolver firstResolver = new PathResolver(spec.Value, spec.GetLocation());
			PathResolver secondResolver;
			if (operandStack[stackTop] != null)
			{
				// Walks up past ErrorReporter ancestors, so Scope is reparented to the nearest
				// node above the outer scope that is not one.
				LayoutNode parent = outerScope.Parent;
				while (parent is ErrorReporter)
				{
					parent = parent.Parent;
				}
				Scope.Parent = parent;
				((ErrorReporter)Scope).Attach(firstResolver);
				spec = (ArgumentSpec)operandStack[stackTop];
				secondResolver = new PathResolver(spec.Value, spec.GetLocation());
				ReferenceNode referenceNode = new ReferenceNode(outerScope, firstResolver, (Expression2)operandStack[stackTop - 7], innerScope, (ErrorReporter)Scope, secondResolver, ResolveTarget(operandStack[stackTop - 12]));
				referenceNode.SetExpression((ExpressionNode)operandStack[stackTop - 11]);
				result = referenceNode;
			}
			else
			{
				// With no second spec, the single resolver is also the one attached to the
				// enclosing node at the end.
				secondResolver = firstResolver;
				OrderedCollectionNode collectionNode = new OrderedCollectionNode(outerScope, firstResolver, (Expression2)operandStack[stackTop - 7], innerScope, (ErrorReporter)Scope, ResolveTarget(operandStack[stackTop - 12]));
				collectionNode.SetExpression((ExpressionNode)operandStack[stackTop - 11]);
				result = collectionNode;
			}
			// Returns to the node that holds the outer scope and attaches the resolver there.
			Scope = outerScope.Parent;
			((ErrorReporter)Scope).Attach(secondResolver);
		}

		/// <summary>
		/// Closes the current scope at the current location and passes the top operand through
		/// unchanged.
		/// </summary>
		private void PopScope()
		{
			Scope.SetText(tokenSource.GetLocation());
			Scope = Scope.Parent;
			result = operandStack[stackTop];
		}

		/// <summary>
		/// Closes the current scope and opens a sibling under the same parent.
		/// </summary>
		private void PushScope()
		{
			Scope.SetText(tokenSource.GetLocation());
			Scope = Scope.Parent;
			Scope = new ErrorReporter(Scope, tokenSource.GetLocation());
		}

		/// <summary>
		/// Chains the resolver at stackTop after the one three slots below; the result is the head
		/// of the chain.
		/// </summary>
		private void LinkPair()
		{
			((ResolverBase)operandStack[stackTop - 3]).SetNext((ResolverBase)operandStack[stackTop]);
			result = operandStack[stackTop - 3];
		}

		/// <summary>
		/// Same as PushScope, except that the parent is cast to ErrorReporter, so the cast fails if
		/// the parent is any other node.
		/// </summary>
		private void EnterScope()
		{
			Scope.SetText(tokenSource.GetLocation());
			Scope = Scope.Parent;
			Scope = new ErrorReporter((ErrorReporter)Scope, tokenSource.GetLocation());
		}

		/// <summary>
		/// Appends to whatever GetRoot returns rather than to the head itself.
		/// </summary>
		private void LinkPairDeferred()
		{
			((ResolverBase)operandStack[stackTop - 3]).GetRoot().SetNext((ResolverBase)operandStack[stackTop]);
			result = operandStack[stackTop - 3];
		}

		/// <summary>
		/// Like the three actions below, builds a node in the current scope from the operand one
		/// below the top.
		/// </summary>
		private void CreateBinding()
		{
			result = new LiteralNode((ErrorReporter)Scope, (Expression2)operandStack[stackTop - 1]);
		}

		private void CreateEvent()
		{
			result = new IdentifierNode((ErrorReporter)Scope, (Expression2)operandStack[stackTop - 1]);
		}

		private void CreateProperty()
		{
			result = new IntegerLiteralNode((ErrorReporter)Scope, (Expression2)operandStack[stackTop - 1]);
		}

		private void CreateField()
		{
			result = new QualifiedIdentifierNode((ErrorReporter)Scope, (Expression2)operandStack[stackTop - 1]);
		}

		/// <summary>
		/// Closes the current scope at the location resolved from the operand below the top. It
		/// then opens a sibling and records it on ScopeStack, which is created on first use.
		/// </summary>
		private void EmitNestedScopes()
		{
			Scope.SetText(ResolveTarget(operandStack[stackTop - 1]));
			Scope = Scope.Parent;
			Scope = new ErrorReporter(Scope, tokenSource.GetLocation());
			if (ScopeStack == null)
			{
				ScopeStack = new Stack<ErrorReporter>();
			}
			ScopeStack.Push((ErrorReporter)Scope);
		}

		private void CreateMethodDefinition()
		{
			// Pops the scope from EmitNestedScopes; the resolver at stackTop becomes the Body.
			ErrorReporter scope = ScopeStack.Pop();
			ArgumentSpec spec = (ArgumentSpec)operandStack[stackTop - 2];
			PathResolver resolver = new PathResolver(spec.Value, spec.GetLocation());
			result = new DefaultNodeBuilder(scope, null, resolver, ResolveTarget(operandStack[stackTop - 3]))
			{
				Body = (ResolverBase)operandStack[stackTop]
			};
		}

		private void DefineTypeMembers()
		{
			// NameCounter++ gives each wrapper type a distinct name, e.g. 0 and then 1. Owner and
			// TypeBuilderRef both point to the new type.
			Owner = TypeBuilderRef = new ReportSink(Owner, new CacheOptions(string.Concat(StringTable.Get(59402), NameCounter++, StringTable.Get(534))), ModifierFlags.ModifierFlags.PUBLIC, null);
			MethodSignature signature = new MethodSignature(new Argument[]
			{
				new Argument(new PassthroughNode(Resolver.GetBuiltins().ObjectType, SourceLocation.Empty), StringTable.Get(59462), Argument.BindingKind.REF, null, SourceLocation.Empty)
			});
			ModifierFlags.ModifierFlags modifiers = ModifierFlags.ModifierFlags.PUBLIC | ModifierFlags.ModifierFlags.STATIC;
			// UNSAFE is added only when Options2.AllowUnsafe is set.
			if (Options2.AllowUnsafe)
			{
				modifiers |= ModifierFlags.ModifierFlags.UNSAFE;
			}
			PendingAttributes = signature;
			MemberScope method = new MemberScope(TypeBuilderRef, new PassthroughNode(Resolver.GetBuiltins().VoidType, SourceLocation.Empty), modifiers, signature);
			TypeBuilderRef.AddMember(method);
			stateStack.Push(method);
			pendingFlag = false;
			// CloseScope decrements Line again, so the two actions must run in pairs.
			tokenSource.Line++;
			AttachHandler(tokenSource.GetLocation());
		}

		private void CloseScope()
		{
			// Reverses the Line++ and pops the method pushed by DefineTypeMembers.
			tokenSource.Line--;
			MemberScope method = (MemberScope)stateStack.Pop();
			method.Complete((AttributeTarget)DetachHandler(tokenSource.GetLocation()));
			// DefineTypeMembers clears pendingFlag, so MarkPending runs only if something set the
			// flag in between.
			if (pendingFlag == true)
			{
				method.MarkPending();
			}
			CurrentType = (ReportSink)PopCurrentType();
			PendingAttributes = null;
		}

		private void RegisterAttributes()
		{
			MetadataBuilder.GetCurrent().AddTarget((PassthroughNode)operandStack[stackTop - 1]);
			MetadataBuilder.GetCurrent().AddBindings((List<PageLoaderBinding>)operandStack[stackTop]);
			result = null;
		}

		private void RegisterAttributeValue()
		{
			// Builds a void-typed target at the location resolved from the operand below the top.
			MetadataBuilder.GetCurrent().AddTarget(new PassthroughNode(Resolver.GetBuiltins().VoidType, ResolveTarget(operandStack[stackTop - 1])));
			MetadataBuilder.GetCurrent().AddBindings((List<PageLoaderBinding>)operandStack[stackTop]);
			result = null;
		}

		private void CreateConstant()
		{
			MetadataBuilder.GetCurrent().AddTarget((PassthroughNode)operandStack[stackTop - 3]);
			MetadataBuilder.GetCurrent().AddBindings((List<PageLoaderBinding>)operandStack[stackTop]);
			ArgumentSpec spec = (ArgumentSpec)operandStack[stackTop - 1];
			// Also yields a CacheOptions built from the spec's value.
			result = new CacheOptions(spec.Value);
		}

		private void WrapConstant()
		{
			MetadataBuilder.GetCurrent().AddBindings((List<PageLoaderBinding>)operandStack[stackTop - 1]);
			// Wraps the CacheOptions six slots below the top with the default binding context.
			result = new CacheOptions((CacheOptions)operandStack[stackTop - 6], BindingContext.Default, SourceLocation.Empty);
		}

		private void RegisterAttributeList()
		{
			List<PageLoaderBinding> bindings = (List<PageLoaderBinding>)operandStack[stackTop];
			// A null list is replaced by a new one, so the first binding always has somewhere to
			// go.
			if (bindings == null)
			{
				bindings = new List<PageLoaderBinding>(1);
			}
			bindings.Add(new PageLoaderBinding((ExpressionNode)operandStack[stackTop - 1]));
			MetadataBuilder.GetCurrent().AddBindings(bindings);
			MetadataBuilder.GetCurrent().SetKind(ElementDescriptor.NodeKind.Attribute);
			result = null;
		}
    }
}
