/*
 * ProxyTypeBase as the parser declares it: the container it is declared in (its module, sink and
 * enclosing container follow from it), its modifiers, name and attributes, and what the later
 * reductions add to it as they are read: the base types written after the name, the parameters of
 * a declaration that takes them, where its body starts, and the nodes listed in its body.
 */
using System.Collections.Generic;
using TypeContainers;
using MemberNames;
using ItemRegistry;

namespace Emit.Generated
{
	public abstract partial class ProxyTypeBase
	{
		private List<Syntax.ExpressionNode> declaredBases;
		private Signatures.MethodSignature signature;
		private Context.SourceLocation bodyStart;
		private Compilation.NodeList bodyNodes;

		protected ProxyTypeBase()
		{
		}

		protected ProxyTypeBase(ArrayType owner, ModifierFlags.ModifierFlags modifiers, CacheOptions name, ItemCollection attributes)
		{
			EnclosingContainer = owner;
			if (owner != null)
			{
				module = owner.GetOwner();
				diagnostics = owner.Report();
			}
			this.modifiers = modifiers;
			this.name = name.GetName();
			location = name.GetLocation();
			typeParameters = name.GetTypeParameters();
			this.attributes = attributes;
			// The declaration's kind and type exist from the start: members declared before the
			// builder (an enum's) take the type as they are made.
			Kind = KindOf(GetAttributeTargets());
			Parent = CreateTypeInfo(null);
			// A type declared in a namespace part is found by its name there.
			Hosting.BindingScope scope = owner as Hosting.BindingScope;
			if (scope != null && scope.GetDeclaredNamespace() != null)
			{
				scope.GetDeclaredNamespace().AddType(Parent);
			}
		}

		/// <summary>
		/// The base types written after the name, as written.
		/// </summary>
		public void ursaoWikHEO(List<Syntax.ExpressionNode> bases)
		{
			declaredBases = bases;
		}

		public void SetArguments(List<Syntax.ExpressionNode> bases)
		{
			ursaoWikHEO(bases);
		}

		public List<Syntax.ExpressionNode> GetDeclaredBases()
		{
			return declaredBases;
		}

		public void SetSignature(Signatures.MethodSignature value)
		{
			signature = value;
		}

		public Signatures.MethodSignature GetSignature()
		{
			return signature;
		}

		public void BeginBlock(Context.SourceLocation location)
		{
			bodyStart = location;
		}

		public Context.SourceLocation GetBodyStart()
		{
			return bodyStart;
		}

		public void AddNodes(Compilation.NodeList nodes)
		{
			bodyNodes = nodes;
		}

		public Compilation.NodeList GetNodes()
		{
			return bodyNodes;
		}
	}
}
