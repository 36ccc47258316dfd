/*
 * A method group: the candidate methods a name found, with the instance they are called on
 * (Target, also reached as Instance; null for static calls). RewriteNode picks the method the
 * arguments fit through OverloadResolution.CollectionNode and narrows the group to it; EmitCall
 * emits the call of the chosen method on Target. The static factories make a group of one method.
 * It is a member node (Comparer), as a member lookup gives it.
 */
using System.Collections.Generic;
using CallEmission;
using Compilation;
using Context;
using Data.Options;
using ModelTypes;
using ILWriting;
using OverloadResolution;
using ModelMethods;
using ModelMembers;
namespace MethodGroups
{
	public class ExpressionNode : MemberExpressions.Comparer
	{
		protected IList<ArrayNode> candidates;

		// The type the methods were looked up in.
		protected TypeInfo queriedType;

		protected AttributeBuilderSource best;

		public ExpressionModel.Expression2 Target;

		public ExpressionNode(ArrayNode member, TypeInfo queriedType, SourceLocation location) : this(new ArrayNode[] { member }, queriedType, location)
		{
		}

		public ExpressionNode(IList<ArrayNode> candidates, TypeInfo queriedType, SourceLocation location)
		{
			this.candidates = candidates;
			this.queriedType = queriedType;
			this.location = location;
			best = candidates.Count == 1 ? candidates[0] as AttributeBuilderSource : null;
		}

		// The candidates under the name a group filled in late sets them by; the only candidate
		// is the chosen one until overload resolution runs.
		protected IList<ArrayNode> Candidates
		{
			get { return candidates; }
			set
			{
				candidates = value;
				best = candidates.Count == 1 ? candidates[0] as AttributeBuilderSource : null;
			}
		}

		public ExpressionModel.Expression2 Instance
		{
			get { return Target; }
			set { Target = value; }
		}

		// Explicit type arguments written with the name, null when there are none.
		public TypeArgumentLists.TypeGroup Operand;

		// The receiver is reached through a null-conditional access (?.).
		protected bool conditionalReceiver;

		// The receiver is written as base.
		protected bool baseAccess;

		public ExpressionModel.Expression2 CachedValue
		{
			get { return Target; }
			set { Target = value; }
		}

		public TypeInfo DeclaringType
		{
			get { return queriedType; }
		}

		public string GetOperatorName()
		{
			return candidates.Count > 0 ? candidates[0].GetName() : null;
		}

		public string Name()
		{
			return GetOperatorName();
		}

		// The chosen method (the only candidate before a choice is made).
		public AttributeBuilderSource GetSource()
		{
			return best;
		}

		public bool HasConditionalAccess()
		{
			return conditionalReceiver;
		}

		// Calls to a method marked conditional on an undefined symbol are dropped; no symbols are
		// defined here, so none is excluded.
		public bool IsConditionallyExcluded()
		{
			return false;
		}

		// A struct receiver is passed by address.
		public bool NeedsAddress()
		{
			return Target != null && Target.Type != null && Target.Type.IsValueType();
		}

		// A call through base. runs the named method without virtual dispatch.
		public bool IsNonVirtual()
		{
			return baseAccess;
		}

		public bool IsByReference()
		{
			return conditionalReceiver;
		}

		public ExpressionModel.Expression2 VjNfUrHync
		{
			get { return Target; }
			set { Target = value; }
		}

		public static ExpressionNode Create(ArrayNode method, TypeInfo queriedType, SourceLocation location)
		{
			return new ExpressionNode(method, queriedType, location);
		}

		public static ExpressionNode Call(ArrayNode method, TypeInfo queriedType, SourceLocation location)
		{
			return new ExpressionNode(method, queriedType, location);
		}

		public static ExpressionNode CreateCall(ArrayNode method, TypeInfo queriedType, SourceLocation location)
		{
			return new ExpressionNode(method, queriedType, location);
		}

		public static ExpressionNode CreateBuiltin(ArrayNode method, TypeInfo queriedType, SourceLocation location)
		{
			return new ExpressionNode(method, queriedType, location);
		}

		public static ExpressionNode Tng7l9Mw66(ArrayNode method, TypeInfo queriedType, SourceLocation location)
		{
			return new ExpressionNode(method, queriedType, location);
		}

		public AttributeBuilderSource GetBestCandidate()
		{
			return best;
		}

		// The return type of the chosen method, or of the only candidate before a choice is made.
		public TypeInfo GetCandidateReturnType()
		{
			return best == null ? null : best.GetElementType();
		}

		// Extension method groups answer true and supply their candidates through GetMethods.
		public virtual bool CanIntercept()
		{
			return false;
		}

		public virtual IList<ArrayNode> GetMethods(TypeInfo type)
		{
			return candidates;
		}

		// The group to try when this one has no applicable method (further extension scopes).
		public virtual ExpressionNode CreateChild(OptionSet options)
		{
			return null;
		}

		// A method group cannot be traced as a value (nameof and expression trees).
		public virtual void EmitTrace(OptionSet options, LookupModes.AccessSite site)
		{
		}

		public virtual ExpressionNode RewriteNode(OptionSet options, ref NodeList arguments, CollectionNode.IExpressionVisitor visitor, CollectionNode.ResolutionFlags mode)
		{
			CollectionNode resolver = new CollectionNode(WithTypeArguments(options, GetMethods(queriedType) ?? candidates), mode, location);
			resolver.Handler = visitor;
			AttributeBuilderSource chosen = resolver.ResolveOverload<AttributeBuilderSource>(options, ref arguments);
			if (chosen == null)
			{
				ExpressionNode child = CreateChild(options);
				return child == null ? null : child.RewriteNode(options, ref arguments, visitor, mode);
			}
			best = chosen;
			Type = chosen.GetElementType();
			// An instance method needs an object: one named through its type is reported (120);
			// one named alone is called on this.
			if (!chosen.IsStatic() && Target == null)
			{
				if (typeReceiver)
				{
					options.GetSiblingCursor().Error(120, location, "{0}", Name());
					return null;
				}
				Target = new App.Symbols.BoundSymbol(location).Resolve(options);
				if (Target == null)
					return null;
			}
			return this;
		}

		public void EmitCall(ILWriter writer, NodeList arguments, bool discardResult)
		{
			MethodCallEmitter emitter = new MethodCallEmitter();
			emitter.receiver = best.IsStatic() ? null : Target;
			emitter.EmitCore(writer, best, arguments, discardResult, location);
		}

		// ---- the member-node view (Comparer) of a method group ----

		// The group was named through a type name (so it has no instance).
		private bool typeReceiver;

		public override string Caption()
		{
			return candidates.Count > 0 ? candidates[0].Kind.ToString() : GetName();
		}

		/// <summary>
		/// Whether the chosen method is static; false before a choice is made.
		/// </summary>
		public override bool CanRead()
		{
			return best != null && best.IsStatic();
		}

		public override bool CanWrite()
		{
			return best != null && !best.IsStatic();
		}

		protected override TypeInfo GetSourceInfo()
		{
			return queriedType;
		}

		public override ExpressionModel.Expression2 Read(OptionSet a)
		{
			return VisitCallSite(a);
		}

		protected override ExpressionModel.Expression2 Materialize(OptionSet a)
		{
			return Resolve(a);
		}

		public override void Write(ILWriter a)
		{
			Emit(a);
		}

		public override string Identifier()
		{
			return Name();
		}

		public override void SetState(OptionSet a, MemberExpressions.StateValue b)
		{
		}

		// With type arguments written after the name (Operand), the generic methods that take as
		// many, instantiated with them; otherwise the methods as they are.
		private IList<ArrayNode> WithTypeArguments(OptionSet options, IList<ArrayNode> methods)
		{
			if (Operand == null || methods == null)
			{
				return methods;
			}
			if (!Operand.ResolveMembers(options, false) || Operand.Slots == null || System.Array.IndexOf(Operand.Slots, null) >= 0)
			{
				return new List<ArrayNode>();
			}
			List<ArrayNode> instantiated = new List<ArrayNode>();
			foreach (ArrayNode method in methods)
			{
				AttributeBuilderSource generic = method as AttributeBuilderSource;
				if (generic != null && generic.GetTypeArguments() == null && generic.GetParameterTypes().Length == Operand.Slots.Length)
				{
					instantiated.Add(generic.MakeGeneric(options, Operand.Slots));
				}
			}
			return instantiated;
		}

		/// <summary>
		/// Type arguments written after the method's name are the group's explicit type arguments.
		/// </summary>
		public override void Register(OptionSet a, TypeArgumentLists.TypeGroup b)
		{
			Operand = b;
		}

		/// <summary>
		/// The expression written before the methods' name is the instance they are called on; a
		/// type name leaves them static (overload resolution then checks the method chosen).
		/// </summary>
		public override MemberExpressions.Comparer Finish(OptionSet a, ExpressionModel.Expression2 instance, ExpressionModel.Expression2 original)
		{
			Prepare(a, instance);
			if (instance is Typing.TypedNode)
				typeReceiver = true;
			else if (instance != null)
				Target = instance;
			return this;
		}
	}
}
