/*
 * Base of every expression node. A node keeps its source location, its type once known and its
 * state (ExpressionModel.EmitState). Resolve turns a parsed node into a resolved one, Analyze runs the flow
 * pass, Emit writes its IL and Clone copies it for a second use (lambdas, iterators).
 * Subclasses override these steps under several names; each name is a virtual here whose default
 * passes on to the next name of the same step (Analyze and Clone run every name of their step), so
 * whichever name a subclass overrides is reached. The first-commit field names (gQSyyqMeb0,
 * fVQyfuNfgR, resultType, state, loc...) are properties over the same three fields.
 */
using System;
using System.Reflection.Emit;
using Context;
using Data.Options;
using ModelTypes;
using ILWriting;
using TreeCloning;
using MemberContexts;
using FlowAnalysis;

namespace ExpressionModel
{
	public abstract class Expression2
	{
		protected internal SourceLocation location;
		protected internal TypeInfo type;
		public EmitState NODyITWjuS;

		public TypeInfo Type { get { return type; } set { type = value; } }
		public TypeInfo gQSyyqMeb0 { get { return type; } set { type = value; } }
		public SourceLocation fVQyfuNfgR { get { return location; } set { location = value; } }
		public SourceLocation Location { get { return location; } set { location = value; } }
		public TypeInfo NodeType { get { return type; } }
		public TypeInfo ResultType { get { return type; } set { type = value; } }
		protected TypeInfo resultType { get { return type; } set { type = value; } }
		protected EmitState emitState { get { return NODyITWjuS; } set { NODyITWjuS = value; } }
		protected EmitState state { get { return NODyITWjuS; } set { NODyITWjuS = value; } }
		protected TypeInfo resolvedType { get { return type; } set { type = value; } }
		protected TypeInfo ResolvedType { get { return type; } set { type = value; } }
		protected SourceLocation loc { get { return location; } set { location = value; } }
		// Any object a pass attaches to the node (rewriters copy it to the node that replaces this one).
		public object Tag;
		public EmitState State { get { return NODyITWjuS; } set { NODyITWjuS = value; } }

		public virtual SourceLocation GetLocation() { return location; }
		public SourceLocation m7vyGV3LWM() { return GetLocation(); }
		public SourceLocation GetExpressionLocation() { return GetLocation(); }
		public virtual SourceLocation GetCurrentRoot() { return GetLocation(); }
		public virtual SourceLocation GetPendingResult() { return GetLocation(); }
		public virtual SourceLocation GetResultType() { return GetLocation(); }

		// ---- names and descriptions used in diagnostics
		public virtual string GetName() { return GetType().Name; }
		public virtual string Describe() { return GetName(); }
		public virtual string KindDescription() { return Describe(); }
		public virtual string DisplayName() { return Describe(); }
		public virtual string GetDisplayText() { return Describe(); }
		public virtual string GetKindName() { return KindDescription(); }
		public virtual string GetTypeName() { return type == null ? Describe() : type.GetName(); }
		protected virtual string NodeName() { return GetName(); }
		public virtual string ToString3() { return Describe(); }
		public string GetDiagnosticText() { return Describe(); }
		public string GetDisplayName() { return Describe(); }
		public string MapName() { return Describe(); }
		public SourceLocation GetSpan() { return GetLocation(); }
		public SourceLocation GetConversionOptions() { return GetLocation(); }
		public EmitState Status { get { return NODyITWjuS; } }

		// ---- predicates
		public virtual bool IsConstant() { return false; }
		public virtual bool IsSideEffectFree() { return IsConstant(); }
		public virtual bool HasSideEffects() { return !IsSideEffectFree(); }
		public virtual bool CanEvaluate() { return IsConstant(); }
		public virtual bool CanReduce() { return false; }
		public virtual bool IsReducible() { return CanReduce(); }
		public virtual bool HasChainedNode() { return false; }
		public virtual bool HasChildren() { return false; }
		public virtual bool HasMatch() { return false; }
		protected virtual bool HasMoreItems() { return false; }
		public virtual bool HasNext() { return false; }
		public virtual bool HasPendingWork() { return false; }
		public virtual bool HasPlaceholders() { return false; }
		public virtual bool HasResolvedInner() { return false; }
		public virtual bool HasValue() { return false; }
		public virtual bool IsAvailable() { return false; }
		public virtual bool IsBindable() { return false; }
		public virtual bool IsDirty() { return false; }
		public virtual bool IsEmpty() { return false; }
		public virtual bool IsNullOrUnset() { return false; }
		public virtual bool IsOpenGeneric() { return false; }
		public virtual bool IsReadable() { return true; }
		public virtual bool ShouldSkip() { return false; }
		public virtual bool SupportsPrefixOnly() { return false; }
		public virtual bool ValidateState() { return true; }
		public virtual bool IsLeaf() { return false; }
		public virtual bool IsNullLiteral() { return this is Diagnostics.DiagnosticWriter; }
		public bool IsTyped() { return type != null; }
		public virtual void Reset() { }

		// ---- resolve: Resolve(OptionSet) runs the first of these steps; each default runs the next one.
		// The steps callers also call directly on other nodes (Bind, Reduce, Rewrite, Visit...) come first.
		public virtual Expression2 Resolve(OptionSet options)
		{
			// A node that already has a state (resolved, or made resolved) is returned as it is.
			if (NODyITWjuS != EmitState.Unresolved)
			{
				return this;
			}
			// Resolving marks the node while its steps run, so a step that resolves the node again gets it back as it is.
			NODyITWjuS = EmitState.Resolving;
			Expression2 resolved = Evaluate(options);
			if (NODyITWjuS == EmitState.Resolving)
			{
				NODyITWjuS = resolved == this ? EmitState.Resolved : EmitState.Unresolved;
			}
			if (resolved != null && resolved.NODyITWjuS == EmitState.Unresolved)
			{
				resolved.NODyITWjuS = EmitState.Resolved;
			}
			return resolved;
		}
		public virtual Expression2 Evaluate(OptionSet options) { return Bind(options); }
		public virtual Expression2 Bind(OptionSet options) { return Reduce(options); }
		public virtual Expression2 Reduce(OptionSet options) { return Rewrite(options); }
		public virtual Expression2 Rewrite(OptionSet options) { return Visit(options); }
		public virtual Expression2 Visit(OptionSet options) { return VisitExpression(options); }
		protected virtual Expression2 VisitExpression(OptionSet options) { return ResolveTarget(options); }
		public virtual Expression2 ResolveTarget(OptionSet options) { return Prepare(options); }
		public virtual Expression2 Prepare(OptionSet options) { return ResolveNode(options); }
		protected virtual Expression2 ResolveNode(OptionSet options) { return CreateResult(options); }
		public virtual Expression2 CreateResult(OptionSet options) { return Accept(options); }
		public virtual Expression2 Accept(OptionSet options) { return RewriteWith(options); }
		public virtual Expression2 RewriteWith(OptionSet options) { return NextItem(options); }
		public virtual Expression2 NextItem(OptionSet options) { return ResolveValue(options); }
		protected virtual Expression2 ResolveValue(OptionSet options) { return Transform(options); }
		public virtual Expression2 Transform(OptionSet options) { return Expand(options); }
		public virtual Expression2 Expand(OptionSet options) { return EnterScope(options); }
		public virtual Expression2 EnterScope(OptionSet options) { return BindScope(options); }
		protected virtual Expression2 BindScope(OptionSet options) { return BuildInstructions(options); }
		protected virtual Expression2 BuildInstructions(OptionSet options) { return ComputeNext(options); }
		protected virtual Expression2 ComputeNext(OptionSet options) { return EvaluateNext(options); }
		protected virtual Expression2 EvaluateNext(OptionSet options) { return GetCompletions(options); }
		protected virtual Expression2 GetCompletions(OptionSet options) { return Match(options); }
		protected virtual Expression2 Match(OptionSet options) { return ParseTemplate(options); }
		protected virtual Expression2 ParseTemplate(OptionSet options) { return PrepareCall(options); }
		protected virtual Expression2 PrepareCall(OptionSet options) { return ReduceWith(options); }
		protected virtual Expression2 ReduceWith(OptionSet options) { return ResolveParameters(options); }
		protected virtual Expression2 ResolveParameters(OptionSet options) { return ResolveSelf(options); }
		protected virtual Expression2 ResolveSelf(OptionSet options) { return ResolveType(options); }
		protected virtual Expression2 ResolveType(OptionSet options) { return ResolveWithHandler(options); }
		protected virtual Expression2 ResolveWithHandler(OptionSet options) { return RewriteNode(options); }
		protected virtual Expression2 RewriteNode(OptionSet options) { return VisitChildren(options); }
		protected virtual Expression2 VisitChildren(OptionSet options) { return VisitNode(options); }
		protected virtual Expression2 VisitNode(OptionSet options) { return VisitUnsupported(options); }
		protected virtual Expression2 VisitUnsupported(OptionSet options) { return VisitWrapped(options); }
		protected virtual Expression2 VisitWrapped(OptionSet options) { return ReplaceSymbol(options); }
		// The last step: a node that overrides none of the steps is already what it resolves to.
		protected virtual Expression2 ReplaceSymbol(OptionSet options) { return this; }

		public Expression2 TSpy9abYHL(OptionSet options) { return Resolve(options); }
		public Expression2 ResolveExpression(OptionSet options) { return Resolve(options); }
		public Expression2 Build(OptionSet options) { return Resolve(options); }
		public Expression2 Process(OptionSet options) { return Resolve(options); }
		public virtual Expression2 Resolve(OptionSet options, ExpressionFlags flags) { return Resolve(options); }

		// The node as an expression-tree factory call; nodes without one throw. A node's
		// expression-tree form overrides VisitCallSite (or a name of this chain), never a name of
		// the resolve chain above, so that Resolve does not reach it.
		public virtual Expression2 VisitCallSite(OptionSet options) { return ResolveFallback(options); }
		public virtual Expression2 ResolveFallback(OptionSet options) { return ResolveCall(options); }
		public virtual Expression2 ResolveCall(OptionSet options) { return BuildArguments(options); }
		public virtual Expression2 BuildArguments(OptionSet options) { return CreateBinding(options); }
		public virtual Expression2 CreateBinding(OptionSet options) { return RewriteChildren(options); }
		public virtual Expression2 RewriteChildren(OptionSet options) { throw new NotSupportedException(Messages.StringTable.Get(14504)); }

		// A constant's value when the node folds to one, else null.
		public virtual Dynamic.Conversion.ValueNode ResolveToConstant(OptionSet options) { return Resolve(options) as Dynamic.Conversion.ValueNode; }

		// A call of the expression-tree factory method name with args (the VisitCallSite form of a node), resolved.
		protected Expression2 CreateCall(OptionSet options, string name, Compilation.NodeList args)
		{
			return new Bindings.BindingNode(new Resolvers.ScopedResolver(name, location), args).Resolve(options);
		}

		protected Expression2 BuildCall(OptionSet options, string name, Compilation.NodeList args)
		{
			return CreateCall(options, name, args);
		}

		protected Expression2 BuildInvocation(OptionSet options, string name, Compilation.NodeList args)
		{
			return CreateCall(options, name, args);
		}

		// The same call of a generic factory method with explicit type arguments.
		protected Expression2 BuildInvocation(OptionSet options, string name, TypeArgumentLists.TypeGroup typeArguments, Compilation.NodeList args)
		{
			return new Bindings.BindingNode(new Resolvers.ScopedResolver(name, typeArguments, location), args).Resolve(options);
		}

		protected Expression2 CreateMemberCall(OptionSet options, string name, Compilation.NodeList args)
		{
			return CreateCall(options, name, args);
		}

		// The node called with arguments (a value of delegate or dynamic type); nodes that cannot be called report it.
		public virtual Expression2 Bind(OptionSet options, TypeInfo type, Compilation.NodeList arguments)
		{
			ReportNotInvocable(options, Describe(), location);
			return null;
		}

		// A lambda body that reduces to a method group gives it here; other nodes give null.
		public virtual MethodGroups.ExpressionNode BuildBinding(CodeEmit.ExpressionEmitter emitter)
		{
			return null;
		}

		// A name expression used where a type is wanted: only type expressions (Syntax.ExpressionNode) give one.
		public virtual TypeInfo Resolve(VisitContext context, bool allowUnbound = false)
		{
			ReportUnexpectedKind(context, this, Messages.StringTable.Get(30920), KindDescription(), location);
			return null;
		}

		public TypeInfo ResolveAsType(VisitContext context, bool allowUnbound) { return Resolve(context, allowUnbound); }
		public TypeInfo Hj4a66XJ3g6(VisitContext context, bool allowUnbound) { return Resolve(context, allowUnbound); }

		// ---- resolve as the target of an assignment (value is the assigned expression); null when the node cannot be assigned
		public virtual Expression2 Assign(OptionSet options, Expression2 value) { return Bind(options, value); }
		public virtual Expression2 Bind(OptionSet options, Expression2 value) { return ResolveAssignment(options, value); }
		public virtual Expression2 ResolveAssignment(OptionSet options, Expression2 value) { return EvaluateAssign(options, value); }
		public virtual Expression2 EvaluateAssign(OptionSet options, Expression2 value) { return Rebind(options, value); }
		public virtual Expression2 Rebind(OptionSet options, Expression2 value) { return Resolve(options, value); }
		public virtual Expression2 Resolve(OptionSet options, Expression2 value) { return Substitute(options, value); }
		public virtual Expression2 Substitute(OptionSet options, Expression2 value) { return BindAssignmentTarget(options, value); }
		public virtual Expression2 BindAssignmentTarget(OptionSet options, Expression2 value) { return NhRaqjhvliq(options, value); }
		protected virtual Expression2 NhRaqjhvliq(OptionSet options, Expression2 value) { return RewriteNode(options, value); }
		protected virtual Expression2 RewriteNode(OptionSet options, Expression2 value) { return Rewrite(options, value); }
		public virtual Expression2 Rewrite(OptionSet options, Expression2 value) { return null; }

		// ---- flow analysis: Analyze runs every step; a node overrides the one it needs
		public virtual void Analyze(CanHandleContext context)
		{
			Accept(context); Apply(context); Bind(context); Dispatch(context); EmitInner(context); EmitOpcode(context);
			EmitPrefix(context); EmitSequence(context); Interpret(context); PrepareEmit(context); Propagate(context);
			RewriteBinary(context); Traverse(context); VisitCondition(context); VisitNode(context); Visit(context); Write(context);
		}
		public virtual void Accept(CanHandleContext context) { }
		public virtual void Apply(CanHandleContext context) { }
		public virtual void Bind(CanHandleContext context) { }
		public virtual void Dispatch(CanHandleContext context) { }
		public virtual void EmitInner(CanHandleContext context) { }
		public virtual void EmitOpcode(CanHandleContext context) { }
		public virtual void EmitPrefix(CanHandleContext context) { }
		public virtual void EmitSequence(CanHandleContext context) { }
		public virtual void Interpret(CanHandleContext context) { }
		public virtual void PrepareEmit(CanHandleContext context) { }
		public virtual void Propagate(CanHandleContext context) { }
		public virtual void RewriteBinary(CanHandleContext context) { }
		public virtual void Traverse(CanHandleContext context) { }
		public virtual void VisitCondition(CanHandleContext context) { }
		public virtual void VisitNode(CanHandleContext context) { }
		public virtual void Visit(CanHandleContext context) { }
		public virtual void Write(CanHandleContext context) { }
		public void TTwa6bPAIEM(CanHandleContext context) { Analyze(context); }
		protected virtual bool TryMatch(CanHandleContext context) { return false; }
		// The flow pass of nodes that hold statements (lambda bodies, initializers): the state after the node.
		public virtual Reachability.ExpressionNode Transform(Reachability.ExpressionNode state) { return ConvertValue(state); }
		public virtual Reachability.ExpressionNode ConvertValue(Reachability.ExpressionNode state) { return state; }
		protected virtual bool TryRelease(CanHandleContext context) { return false; }

		// ---- emit: Emit runs the first of these steps; each default runs the next one (the steps
		// callers also call on other nodes come first)
		public virtual void Emit(ILWriter writer) { EmitTo(writer); }
		public void l9saMX5GiAR(ILWriter writer) { Emit(writer); }
		public void Generate(ILWriter writer) { Emit(writer); }
		public virtual void EmitTo(ILWriter writer) { EmitIl(writer); }
		public virtual void EmitIl(ILWriter writer) { EmitBody(writer); }
		public virtual void EmitBody(ILWriter writer) { ApplyBlocks(writer); }
		public virtual void ApplyBlocks(ILWriter writer) { Accept(writer); }
		public virtual void Accept(ILWriter writer) { Dispatch(writer); }
		public virtual void Dispatch(ILWriter writer) { ExecuteScoped(writer); }
		public virtual void ExecuteScoped(ILWriter writer) { Visit(writer); }
		public virtual void Visit(ILWriter writer) { VisitOperands(writer); }
		public virtual void VisitOperands(ILWriter writer) { Walk(writer); }
		public virtual void Walk(ILWriter writer) { Compile(writer); }
		public virtual void Compile(ILWriter writer) { EmitEntry(writer); }
		public virtual void EmitEntry(ILWriter writer) { EmitLoadConstant(writer); }
		public virtual void EmitLoadConstant(ILWriter writer) { WriteTo(writer); }
		public virtual void WriteTo(ILWriter writer) { WriteIL(writer); }
		public virtual void WriteIL(ILWriter writer) { ThrowUnsupported(writer); }
		public virtual void ThrowUnsupported(ILWriter writer) { throw new NotSupportedException(GetType().FullName); }
		// emit steps around the value: before, after, and in place of an assignment
		public virtual void Initialize(ILWriter writer) { }
		public virtual void Prepare(ILWriter writer) { }
		public virtual void SetCurrent(ILWriter writer) { }
		public virtual void EmitSuffix(ILWriter writer) { }
		public virtual void EmitEnd(ILWriter writer) { }
		public virtual void Finish(ILWriter writer) { }
		public virtual void VisitLabel(ILWriter writer) { }
		public virtual void Assign(ILWriter writer) { throw new NotSupportedException(GetType().FullName); }
		// emit for effect: the value is left on the stack by Emit and popped
		public virtual void EmitDiscard(ILWriter writer) { Emit(writer); writer.Emit(OpCodes.Pop); }
		public virtual void VisitVoid(ILWriter writer) { EmitDiscard(writer); }
		// emit as a condition: jump to label when the value equals onTrue
		public virtual void EmitBranch(ILWriter writer, Label label, bool onTrue) { EmitChildren(writer, label, onTrue); }
		public virtual void EmitChildren(ILWriter writer, Label label, bool onTrue)
		{
			Emit(writer);
			writer.Emit(onTrue ? OpCodes.Brtrue : OpCodes.Brfalse, label);
		}
		public void Po0a6cHg1KP(ILWriter writer, Label label, bool onTrue) { EmitBranch(writer, label, onTrue); }
		// Records the node's location as a sequence point (a constant condition emits nothing else).
		public void MarkSequencePoint(ILWriter writer) { writer.MarkSequencePoint(location); }
		public virtual Expression2 Analyze(ILWriter writer) { return Simplify(writer); }
		public virtual Expression2 Simplify(ILWriter writer) { return Unwrap(writer); }
		public virtual Expression2 Unwrap(ILWriter writer) { return Reduce(writer); }
		public virtual Expression2 Reduce(ILWriter writer) { return this; }

		// ---- cloning: a shallow copy, then every copy step fixes the copy's children
		public virtual Expression2 Clone(CloneContext context)
		{
			Expression2 copy = (Expression2)MemberwiseClone();
			Accept(context, copy); Apply(context, copy); ApplyArguments(context, copy); Bind(context, copy); CloneInto(context, copy);
			CopyNode(context, copy); CopyStateTo(context, copy); CopyTo(context, copy); OnChanged(context, copy);
			RemapHost(context, copy); TransformChildren(context, copy); Validate(context, copy); VisitNode(context, copy);
			return copy;
		}
		public Expression2 QYLa6n1wXyt(CloneContext context) { return Clone(context); }
		public Expression2 CloneExpression(CloneContext context) { return Clone(context); }
		public Expression2 DeepClone(CloneContext context) { return Clone(context); }
		protected virtual void Accept(CloneContext context, Expression2 target) { }
		protected virtual void Apply(CloneContext context, Expression2 target) { }
		protected virtual void ApplyArguments(CloneContext context, Expression2 target) { }
		protected virtual void Bind(CloneContext context, Expression2 target) { }
		protected virtual void CloneInto(CloneContext context, Expression2 target) { }
		protected virtual void CopyNode(CloneContext context, Expression2 target) { }
		protected virtual void CopyStateTo(CloneContext context, Expression2 target) { }
		protected virtual void CopyTo(CloneContext context, Expression2 target) { }
		protected virtual void OnChanged(CloneContext context, Expression2 target) { }
		protected virtual void RemapHost(CloneContext context, Expression2 target) { }
		protected virtual void TransformChildren(CloneContext context, Expression2 target) { }
		protected virtual void Validate(CloneContext context, Expression2 target) { }
		protected virtual void VisitNode(CloneContext context, Expression2 target) { }

		// ---- expression trees (System.Linq.Expressions) built from the node
		public System.Linq.Expressions.Expression MakeExpression(Flags.BitFlags flags) { return ToExpression(flags); }
		public virtual System.Linq.Expressions.Expression ToExpression(Flags.BitFlags flags) { return ToLinqExpression(flags); }
		public virtual System.Linq.Expressions.Expression ToLinqExpression(Flags.BitFlags flags) { return ToNewExpression(flags); }
		public virtual System.Linq.Expressions.Expression ToNewExpression(Flags.BitFlags flags) { return BuildExpression(flags); }
		public virtual System.Linq.Expressions.Expression BuildExpression(Flags.BitFlags flags) { return BuildCall(flags); }
		public virtual System.Linq.Expressions.Expression BuildCall(Flags.BitFlags flags) { return BuildMemberAccess(flags); }
		public virtual System.Linq.Expressions.Expression BuildMemberAccess(Flags.BitFlags flags) { return Rebuild(flags); }
		public virtual System.Linq.Expressions.Expression Rebuild(Flags.BitFlags flags) { throw new NotSupportedException(GetType().FullName); }

		// ---- visitors
		public virtual object Accept(App.Visitors.NodeVisitor visitor) { return AcceptVisitor(visitor); }
		public virtual object AcceptVisitor(App.Visitors.NodeVisitor visitor) { return null; }

		// ---- operand steps (Constants.OperandBase and its kind): store, load, conversion error, missing member
		public virtual void EmitStore(OptionSet options, Expression2 value) { }
		public virtual void EmitLoad(OptionSet options, Modes.EmitMode mode, SourceLocation loc) { }
		// The node cannot be converted to target: the steps are one member under several names; the last reports it.
		public virtual void Generate(OptionSet options, TypeInfo target, bool isExplicit) { EmitTypeCheck(options, target, isExplicit); }
		public void ReportConversionError(OptionSet options, TypeInfo target, bool isExplicit) { Generate(options, target, isExplicit); }
		public void Q8ta6Xd7LU6(OptionSet options, TypeInfo target, bool isExplicit) { Generate(options, target, isExplicit); }
		public virtual void EmitTypeCheck(OptionSet options, TypeInfo target, bool isExplicit) { WriteTrace(options, target, isExplicit); }
		public virtual void WriteTrace(OptionSet options, TypeInfo target, bool isExplicit) { EmitJump(options, target, isExplicit); }
		public virtual void EmitJump(OptionSet options, TypeInfo target, bool isExplicit)
		{
			options.GetSiblingCursor().Error(isExplicit ? 30 : 29, location, "{0} {1}", type == null ? Describe() : type.GetName(), target.GetName());
		}
		// The node's type has no member of that name.
		public virtual void EmitField(OptionSet options, SourceLocation loc, string name, TypeInfo container)
		{
			options.GetSiblingCursor().Error(1061, loc, "{0} {1}", container.GetName(), name);
		}

		// ---- member lookup flags and lookups shared by the nodes
		[Flags]
		public enum ExpressionFlags
		{
			None = 0,
			Silent = 1,
			Instance = 2,
			AllowGroup = 4,
			AllowType = 8,
			Standalone = 16,
			TypesOnly = 32,
			NoFallback = 64,
			AllowArityMismatch = 128
		}

		// The members of owner and its bases called name, as the node of their kind: the methods
		// give one group node, a property its access (PropertyBinding.PropertyAccessor), a field
		// its access (Components.ComponentBase), a nested type of the arity its type node; the
		// member declared nearest to owner is taken. Null when there are none.
		public static Expression2 LookupMember(VisitContext context, bool widened, TypeInfo owner, string name, int arity, ExpressionFlags flags, SourceLocation loc)
		{
			if (owner == null)
			{
				return null;
			}
			System.Collections.Generic.IList<ModelMembers.ArrayNode> members = MemberTables.BindingContext.rhx4luc0fgd(owner, name, false);
			if (members == null || members.Count == 0)
			{
				return null;
			}
			System.Collections.Generic.List<ModelMembers.ArrayNode> methods = new System.Collections.Generic.List<ModelMembers.ArrayNode>();
			foreach (ModelMembers.ArrayNode member in members)
			{
				if (member is ModelMethods.AttributeBuilderSource)
				{
					methods.Add(member);
					continue;
				}
				if (methods.Count > 0)
				{
					continue;
				}
				ModelProperties.PropertyDefinition property = member as ModelProperties.PropertyDefinition;
				if (property != null)
				{
					return PropertyBinding.PropertyAccessor.Create(property, loc);
				}
				ModelFields.CallbackHandle field = member as ModelFields.CallbackHandle;
				if (field != null)
				{
					return new Components.ComponentBase(field, loc);
				}
				TypeInfo nested = member as TypeInfo;
				if (nested != null && nested.Flags() == arity)
				{
					return new Rewriting.PassthroughNode(nested, loc);
				}
			}
			return methods.Count == 0 ? null : new MethodGroups.ExpressionNode(methods, owner, loc);
		}

		public static Expression2 FindMember(OptionSet options, bool widened, TypeInfo owner, string name, int arity, ExpressionFlags flags, SourceLocation loc)
		{
			return LookupMember(options, widened, owner, name, arity, flags, loc);
		}

		// The constructor of type that takes arguments (overload resolution may rewrite the list); null after an
		// error, and for a struct created without arguments.
		public static ModelMethods.AttributeBuilderSource FindConstructor(OptionSet options, TypeInfo type, ref Compilation.NodeList arguments, SourceLocation loc)
		{
			// A struct created without arguments takes no constructor: its value is zeroed (initobj).
			if (type.IsValueType() && (arguments == null || arguments.Count == 0))
			{
				return null;
			}
			// The constructors are the type's own members under the constructor name.
			System.Collections.Generic.IList<ModelMembers.ArrayNode> constructors = MemberTables.BindingContext.rhx4luc0fgd(type, AttributeModel.BindingOptions.bBN4VDSnwgN, true);
			if (constructors == null || constructors.Count == 0)
			{
				options.GetSiblingCursor().Error(1729, loc, "{0}", type.GetName());
				return null;
			}
			return new OverloadResolution.CollectionNode(constructors, OverloadResolution.CollectionNode.ResolutionFlags.None, loc).Resolve(options, ref arguments) as ModelMethods.AttributeBuilderSource;
		}

		public static ModelMethods.AttributeBuilderSource CreateSource(OptionSet options, TypeInfo type, ref Compilation.NodeList arguments, SourceLocation loc)
		{
			return FindConstructor(options, type, ref arguments, loc);
		}

		// A constant other than null, or a value of a non-nullable value type, needs no null check.
		public static bool IsNeverNull(Expression2 node)
		{
			if (node is Dynamic.Conversion.ValueNode)
			{
				return !node.IsNullLiteral();
			}
			return node.type != null && node.type.IsValueType() && !node.type.IsNullable();
		}

		public static bool IsResolvable(TypeInfo type)
		{
			return !TypeInfo.IsUnresolved(type);
		}

		// ---- diagnostics shared by the nodes
		private static Sinks.DiagnosticSink Sink(VisitContext context)
		{
			OptionSet options = context as OptionSet;
			return options != null ? options.GetSiblingCursor() : context.GetCursor().GetReport();
		}

		public static void ReportUnexpectedKind(VisitContext context, Expression2 node, string expected, string actual, SourceLocation loc)
		{
			Sink(context).Error(118, loc, "{0} {1} {2}", node.GetName(), actual, expected);
		}

		public static void ReportWarning(VisitContext context, Expression2 member, string expected, string name, SourceLocation loc)
		{
			Sink(context).Error(118, loc, "{0} {1} {2}", name, member.KindDescription(), expected);
		}

		public static void ReportTypeArgumentsMisused(VisitContext context, string kind, string name, SourceLocation loc)
		{
			Sink(context).Error(307, loc, "{0} {1}", name, kind);
		}

		public static void ReportError(VisitContext context, string kind, string name, SourceLocation loc)
		{
			ReportTypeArgumentsMisused(context, kind, name, loc);
		}

		public static void ReportInaccessible(VisitContext context, string name, SourceLocation loc)
		{
			Sink(context).Error(122, loc, "{0}", name);
		}

		public static void ReportNotInvocable(VisitContext context, string name, SourceLocation loc)
		{
			Sink(context).Error(1955, loc, "{0}", name);
		}

		public static void ReportInvalidName(VisitContext context, string kind, string name, SourceLocation loc)
		{
			Sink(context).Error(118, loc, "{0} {1}", name, kind);
		}

		public static void ReportMemberNotFound(VisitContext context, SourceLocation loc, TypeInfo type, string name)
		{
			Sink(context).Error(117, loc, "{0} {1}", type.GetName(), name);
		}

		// The node cannot be part of an expression tree (a pointer operation).
		protected void ReportError(OptionSet options)
		{
			options.GetSiblingCursor().Error(1944, location, "");
		}

		// The operator oper cannot be applied to an operand of type.
		protected static void ReportOperatorError(OptionSet options, SourceLocation loc, string oper, TypeInfo type)
		{
			options.GetSiblingCursor().Error(23, loc, "{0} {1}", oper, type.GetName());
		}

		public static void ReportUnresolved(OptionSet options, SourceLocation loc, string kind, TypeInfo type)
		{
			options.GetSiblingCursor().Error(246, loc, "{0} {1}", type.GetName(), kind);
		}

		public static void ReportTypeArgumentsNotAllowed(VisitContext context, TypeInfo type, SourceLocation loc)
		{
			Sink(context).Error(308, loc, "{0}", type.GetName());
		}

		// A type was found, but with another number of type parameters.
		protected static void ValidateType(VisitContext context, TypeInfo type, SourceLocation loc)
		{
			Sink(context).Error(305, loc, "{0} {1}", type.GetName(), type.GetArity());
		}

		public static void ReportWrongCase(VisitContext context, string name, SourceLocation loc)
		{
			Sink(context).Error(1961, loc, "{0}", name);
		}

		public static void RegisterNode(VisitContext context, string kind, string name, SourceLocation loc)
		{
			Sink(context).Error(154, loc, "{0} {1}", name, kind);
		}

		// Pointer use where the owner (an iterator or async body) cannot hold it, or outside an unsafe context.
		public static void ReportOwnerError(Sinks.DiagnosticSink sink, SourceLocation loc)
		{
			sink.Error(1629, loc, "");
		}

		// The same owner error reported through the options (a block that needs an unsafe context inside such an owner).
		public static void ReportOwnerError(OptionSet options, SourceLocation loc)
		{
			ReportOwnerError(options.GetSiblingCursor(), loc);
		}

		public static void ReportContextError(Sinks.DiagnosticSink sink, SourceLocation loc)
		{
			sink.Error(214, loc, "");
		}

		// A constant of a value type is given a value that is not a constant of its type.
		protected static void P18ISWOI38(OptionSet options, TypeInfo type, SourceLocation loc, string name)
		{
			options.GetSiblingCursor().Error(133, loc, "{0} {1}", name, type.GetName());
		}

		// A constant of a reference type is given something other than null.
		protected static void OwbIkPFRbv(OptionSet options, SourceLocation loc, string name)
		{
			options.GetSiblingCursor().Error(134, loc, "{0}", name);
		}

		// The type of a member read through a null-conditional receiver: a value type that is not
		// nullable becomes its nullable type, so that a null receiver can give null.
		protected TypeInfo WrapType(OptionSet options, TypeInfo memberType)
		{
			if (!memberType.IsValueType() || memberType.IsNullableType())
			{
				return memberType;
			}
			return options.GetCursor().GetKnownTypes().GetNullableType().MakeGeneric(options.GetCursor(), new TypeInfo[] { memberType });
		}

		protected Expression2()
		{
		}

		protected Expression2(SourceLocation location)
		{
			this.location = location;
		}

		/// <summary>
		/// Reports the void type written where no type may be void (the parser's check of a type it has
		/// just read).
		/// </summary>
		public static void oNEyYgbOwQ(SourceLocation location, Sinks.DiagnosticSink report)
		{
			report.Report(1547, location, string.Empty);
		}
	}
}
