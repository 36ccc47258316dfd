/*
 * A block with parameters (a method or lambda body): it hosts the blocks nested in it, which name
 * it as their Context. Each parameter has a ReporterBinding, the entry that stands for it among
 * the block's names. The outermost host (a Targets.AttributeTarget, reached by GetEmitter)
 * keeps the names and labels of the whole body and the sink that diagnostics go to.
 */
using System.Collections.Generic;
using App.Tree;
using Context;
using Diagnostics;
using Scopes;
using Signatures;
namespace Hosting
{
	public class EmitterHost : EmitNodes.EmitNodeType
	{
		/// <summary>
		/// The entry a parameter has among the names of its block: slot Index of the host's
		/// signature.
		/// </summary>
		public class ReporterBinding : DiagnosticContext
		{
			public readonly EmitterHost Host;

			public readonly int Index;

			public ReporterBinding(EmitterHost host, int index)
			{
				Host = host;
				Index = index;
			}

			public ParameterDeclarations.Argument Parameter
			{
				get { return Host.Signature[Index]; }
			}

			public override SourceLocation GetLocation()
			{
				return Host.Key;
			}

			public override LayoutNode GetNode()
			{
				return Host;
			}

			// A name in the body that finds the parameter reads its slot.
			public override bool IsAvailable()
			{
				return true;
			}

			public override ExpressionModel.Expression2 CreateReference(Data.Options.OptionSet options, SourceLocation location)
			{
				return Host.GetParameter(Index, location).Resolve(options);
			}
		}

		public MethodSignature Signature;

		public ReporterBinding[] Bindings;

		protected Sinks.DiagnosticSink reporter;

		protected Targets.EmitTarget target;

		private Dictionary<string, List<DiagnosticContext>> names;

		private Dictionary<string, ScopeEntry> labels;

		private bool capturesThis;

		private bool isAsync;

		private Targets.AttributeTarget includedFrom;

		// The generated type that holds this body's captured variables, null until one is made.
		protected Scopes.EmitScope scope;

		public EmitterHost() : this(null, SourceLocation.None, SourceLocation.None)
		{
		}

		public EmitterHost(LayoutNode parent, SourceLocation start, SourceLocation end) : base(parent, start, end)
		{
			Context = this;
		}

		public EmitterHost(LayoutNode parent, MethodSignature signature, SourceLocation start, LayoutNode.NodeFlags flags) : base(parent, start, SourceLocation.None)
		{
			Context = this;
			this.flags |= flags;
			Signature = signature;
			if (signature != null)
			{
				Bindings = new ReporterBinding[signature.GetCount()];
				for (int i = 0; i < Bindings.Length; i++)
				{
					Bindings[i] = new ReporterBinding(this, i);
					// Each parameter is a name of the body, which its code finds by that name.
					if (signature[i] != null && signature[i].GetName() != null)
					{
						(GetEmitter() ?? this).Emit(signature[i].GetName(), Bindings[i], false);
					}
				}
			}
		}

		// The outermost host of the body, which holds its names, labels and diagnostics.
		public Targets.AttributeTarget GetEmitter()
		{
			EmitterHost host = this;
			while (host.Parent != null && host.Parent.Context != null)
			{
				host = host.Parent.Context;
			}
			return host as Targets.AttributeTarget;
		}

		public Targets.AttributeTarget GetContext()
		{
			return GetEmitter();
		}

		public Targets.AttributeTarget GetDeclaringTarget()
		{
			return GetEmitter();
		}

		public MethodSignature GetSignature()
		{
			return Signature;
		}

		public MethodSignature GetItems()
		{
			return Signature;
		}

		public Sinks.DiagnosticSink GetReporter()
		{
			EmitterHost top = GetEmitter();
			return top != null ? top.reporter : reporter;
		}

		public Sinks.DiagnosticSink GetDiagnostics()
		{
			return GetReporter();
		}

		// Declares a local name of the body; a second declaration of the same name in the same
		// block or in a block that encloses or is enclosed by the first one's is reported through
		// the declaring block's Write (blocks side by side may each declare the name).
		public void Emit(string name, DiagnosticContext variable, bool flag)
		{
			if (names == null)
			{
				names = new Dictionary<string, List<DiagnosticContext>>();
			}
			List<DiagnosticContext> declared;
			if (!names.TryGetValue(name, out declared))
			{
				declared = new List<DiagnosticContext>();
				names.Add(name, declared);
			}
			foreach (DiagnosticContext other in declared)
			{
				if (Encloses(other.GetNode(), variable.GetNode()) || Encloses(variable.GetNode(), other.GetNode()))
				{
					Write(name, variable);
					return;
				}
			}
			declared.Add(variable);
		}

		// True when block is outer or lies inside it; a name with no block belongs to the whole body.
		private static bool Encloses(LayoutNode outer, LayoutNode block)
		{
			if (outer == null || block == null)
			{
				return true;
			}
			for (LayoutNode node = block; node != null; node = node.Parent)
			{
				if (node == outer)
				{
					return true;
				}
			}
			return false;
		}

		// Appends a statement to the body (a lambda's single return, a query clause's result).
		public void Emit(CodeModel.CodeNode statement)
		{
			AppendChild(statement);
		}

		public void Register(string name, DiagnosticContext variable, bool flag)
		{
			Emit(name, variable, flag);
		}

		// Declares a label of the body; a second label of the same name is reported.
		public void Register(string name, ScopeEntry entry)
		{
			if (labels == null)
			{
				labels = new Dictionary<string, ScopeEntry>();
			}
			if (labels.ContainsKey(name))
			{
				GetReporter().Error(140, entry.Target, "{0}", name);
				return;
			}
			labels.Add(name, entry);
		}

		// Finds a local or parameter the body declares under name; false when there is none.
		public bool TryFindName(string name, out DiagnosticContext variable)
		{
			return TryFindName(name, null, out variable);
		}

		// Finds the local or parameter called name that code in block sees: the one declared in
		// block or in the nearest block around it (with no block, the first one declared).
		public bool TryFindName(string name, LayoutNode block, out DiagnosticContext variable)
		{
			EmitterHost top = GetEmitter() ?? this;
			variable = null;
			List<DiagnosticContext> declared;
			if (top.names == null || !top.names.TryGetValue(name, out declared))
			{
				return false;
			}
			int nearest = int.MaxValue;
			foreach (DiagnosticContext candidate in declared)
			{
				LayoutNode scope = candidate.GetNode();
				int depth = 0;
				LayoutNode node = block;
				while (node != null && scope != null && node != scope)
				{
					node = node.Parent;
					depth++;
				}
				if (scope == null || block == null)
				{
					depth = int.MaxValue - 1;
				}
				else if (node == null)
				{
					continue;
				}
				if (depth < nearest)
				{
					nearest = depth;
					variable = candidate;
				}
			}
			return variable != null;
		}

		// Finds the label a goto in block names; null when neither block nor a block around it
		// declares one of that name.
		public ScopeEntry Lookup(string name, LayoutNode block)
		{
			EmitterHost top = GetEmitter() ?? this;
			ScopeEntry entry;
			if (top.labels != null && top.labels.TryGetValue(name, out entry) && (block == null || Encloses(entry.GetScope(), block)))
			{
				return entry;
			}
			return null;
		}

		// Set once the body has been checked (CanApply ran).
		public bool IsResolved()
		{
			return (flags & LayoutNode.NodeFlags.Checked) != 0;
		}

		// Appends a statement to the body.
		public void Ex24CbfL2SR(CodeModel.CodeNode statement)
		{
			AppendChild(statement);
		}

		// The outermost block, where `this` of the member lives.
		public Targets.AttributeTarget CreateTarget()
		{
			return GetEmitter();
		}

		// A body already checked is not checked again.
		public bool IsTerminal()
		{
			return IsResolved();
		}

		public bool EmitScope(Visitation.EmitContext context)
		{
			return CanApply(context);
		}

		public Reachability.ExpressionNode VisitNode(Reachability.ExpressionNode state)
		{
			return Transform(state);
		}

		// True when control can reach the closing brace, so a body with a result type lacks a
		// return there.
		public bool RequiresValue()
		{
			return (flags & LayoutNode.NodeFlags.FallsThrough) != 0;
		}

		// A reference to parameter index of this body.
		public ParameterNode GetParameter(int index, SourceLocation location)
		{
			return new ParameterNode(this, index, location);
		}

		public ExpressionModel.Expression2 CreateReference(int index, SourceLocation location)
		{
			return GetParameter(index, location);
		}

		// The parameter slot of the given parameter of this body, null when it is not one of them.
		public ParameterNode ForArgument(ParameterDeclarations.Argument parameter)
		{
			for (int i = 0; Signature != null && i < Signature.GetCount(); i++)
			{
				if (Signature[i] == parameter)
				{
					return GetParameter(i, Key);
				}
			}
			return null;
		}

		// The reference to the given parameter of this body, null when it is not one of them.
		public ExpressionModel.Expression2 Lookup(ParameterDeclarations.Argument parameter)
		{
			for (int i = 0; Signature != null && i < Signature.GetCount(); i++)
			{
				if (Signature[i] == parameter)
				{
					return GetParameter(i, Key);
				}
			}
			return null;
		}

		// The member body this host captures from (a lambda inside that member).
		public void Include(Targets.AttributeTarget member)
		{
			includedFrom = member;
		}

		// A copy of the body for one trial bind of a lambda, so the original stays unbound; the
		// enclosing blocks are not copied (the copy's parent is the original's parent).
		public EmitNodes.EmitNodeType Specialize(ref HashSet<BindingNodes.BindingNode> bindings)
		{
			TreeCloning.CloneContext cloneContext = new TreeCloning.CloneContext();
			if (Parent != null)
			{
				cloneContext.Associate(Parent, Parent);
			}
			return (EmitNodes.EmitNodeType)Clone(cloneContext);
		}

		// The body as an expression tree (a lambda converted to an expression type): a body of one
		// statement gives that statement's tree; any other body cannot be one (834, through
		// ReportError).
		public ExpressionModel.Expression2 Evaluate(Data.Options.OptionSet options)
		{
			List<CodeModel.CodeNode> statements = GetChildren();
			if (statements.Count == 1)
			{
				return statements[0].ReportError(options);
			}
			return ReportError(options);
		}

		// The async lambda body moved into a state machine: the parameters may be neither ref/out
		// (1988) nor pointers (4005); the state machine (nested in the type of the member being
		// compiled) returns the delegate's return type, and the new body holds only the statement
		// that starts it. Null when a parameter is refused.
		public EmitterHost Rebind(Data.Options.OptionSet options, ModuleCompilation.EmitContext module, MethodSignature signature, ModelTypes.TypeInfo targetType, ModelTypes.TypeInfo type, SourceLocation location)
		{
			for (int i = 0; i < signature.GetCount(); i++)
			{
				SignatureParameters.TypeReference parameter = signature.GetParameters()[i];
				ParameterDeclarations.Argument argument = parameter as ParameterDeclarations.Argument;
				SourceLocation parameterLocation = argument != null ? argument.GetLocation() : location;
				if ((parameter.GetModifiers() & ParameterDeclarations.Argument.BindingKind.RefOutMask) != 0)
				{
					options.GetSiblingCursor().Error(1988, parameterLocation, "{0}", parameter.GetName());
					return null;
				}
				if (signature.Types != null && signature.Types[i] != null && signature.Types[i].IsPointer())
				{
					options.GetSiblingCursor().Error(4005, parameterLocation, "{0}", parameter.GetName());
					return null;
				}
			}
			Emit.Generated.ProxyTypeBase host = options.GetStringTable().ContainingType;
			ModelTypes.TypeInfo voidType = module.G7lnXCPPq9().Void;
			ILWeaving.TypeEmitter stateMachine = new ILWeaving.TypeEmitter(this, host, targetType);
			host.YcEePfJ7lW().Add(stateMachine);
			scope = stateMachine;
			MethodBodyRewriting.MethodBodyEmitter initializer = new MethodBodyRewriting.MethodBodyEmitter(this, stateMachine, voidType);
			EmitterHost body = new EmitterHost(Parent, Signature, location, LayoutNode.NodeFlags.Expanded);
			body.SetAsync(true);
			body.AppendChild(new Wrappers.ValueWrapper(initializer, location));
			return body;
		}

		public Targets.EmitTarget GetTarget()
		{
			return target;
		}

		public Scopes.EmitScope GetScope()
		{
			return scope;
		}

		// An async body needs a state machine target built around it.
		public bool RequiresTarget()
		{
			return isAsync;
		}

		public bool IsCapturingThis()
		{
			return capturesThis;
		}

		private bool modified;

		/// <summary>
		/// Marks the body as an async one (an async anonymous method or lambda).
		/// </summary>
		public void SetAsync(bool value)
		{
			isAsync = value;
		}

		/// <summary>
		/// The state of the body this host holds: its outermost body, which the yield statements
		/// mark modified (the body is an iterator).
		/// </summary>
		public EmitterHost GetState()
		{
			return (EmitterHost)GetEmitter() ?? this;
		}

		public void SetModified(bool value)
		{
			modified = value;
		}

		public bool IsModified()
		{
			return modified;
		}
	}
}
