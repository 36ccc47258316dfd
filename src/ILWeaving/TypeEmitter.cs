/*
 * Generates the hidden state-machine type for an asynchronous method and the IL that drives it.
 * CanEmitMembers picks a method builder from the method's return type, binds that builder's
 * create, start, set-result, set-exception, set-state-machine and task members, and adds the
 * builder field, an optional result field and a public set-state-machine method. The Emit methods
 * read those bound members and _builderField, so CanEmitMembers must run first; EmitStart does
 * nothing when no builder field was made. Awaiter and hoisted fields are pooled per type and
 * handed out again only while IsAvailable reports true. Every builder call targets the builder
 * field of the current instance and is emitted with debug info suppressed.
 */
using System;
using System.Collections.Generic;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using App.Tree;
using App.Visiting;
using Compilation;
using Constants;
using Emit.Generated;
using Flags;
using ModelProperties;
using ItemRegistry;
using LazyBindings;
using Pipeline.Stages;
using PropertyBinding;
using WellKnownTypeLookups;
using Rewriting;
using Signatures;
using TreeModel;
using TypeResolution;
using MemberKinds;
using ExpressionModel;
using Arguments;
using MemberNames;
using Bindings;
using Checksums;
using Components;
using ILWriting;
using TypeDefinitions;
using GeneratedMethods;
using MemberFilters;
using MemberTables;
using ModelFields;
using Scopes;
using Targets;
using Wrappers;
using Hosting;
using ParameterDeclarations;
using VarianceAndAddressFlags;
using SignatureParameters;
using GeneratedParameters;

namespace ILWeaving
{
	/// <summary>
	/// Emitter for the state-machine type; it owns the builder binding state that the start, await,
	/// result and exception emitters share.
	/// </summary>
	internal class TypeEmitter : EmitScope
	{
		/// <summary>
		/// One counter for all awaiter types, so generated awaiter field names stay unique even
		/// across different types.
		/// </summary>
		private int _awaiterFieldCount;
		/// <summary>
		/// Set by CanEmitMembers; it stays null when the builder cannot be resolved, and EmitStart
		/// then returns at once.
		/// </summary>
		private AttributeRecords.AccessorMethod _builderField;
		private readonly ModelTypes.TypeInfo _returnType;
		private ModelMethods.AttributeBuilderSource _setResultMethod;
		private ModelMethods.AttributeBuilderSource _setExceptionMethod;
		private ModelMethods.AttributeBuilderSource _createMethod;
		private ModelMethods.AttributeBuilderSource _startMethod;
		private PropertyDefinition _taskProperty;
		private int _hoistedFieldCount;
		/// <summary>
		/// Pools of hoisted fields keyed by the TypeMap-mapped type; created on the first
		/// GetHoistedField call.
		/// </summary>
		private Dictionary<ModelTypes.TypeInfo, List<AttributeRecords.AccessorMethod>> _hoistedFields;
		/// <summary>
		/// Pools of awaiter fields keyed by the mapped type; each list holds every field made for
		/// that type, whether in use or not.
		/// </summary>
		private Dictionary<ModelTypes.TypeInfo, List<AttributeRecords.AccessorMethod>> _awaiterFields;
		/// <summary>
		/// When true and the return type is generic, CanEmitMembers stores the result in a field
		/// rather than a local of the owner method.
		/// </summary>
		private bool _usesResultField;
		/// <summary>
		/// The value passed to set-result; it is null for void and non-generic task builders, so
		/// set-result is then called with no argument.
		/// </summary>
		private ExpressionModel.Expression2 _resultExpression;

		[ThreadStatic]
		private static int count;

		/// <summary>
		/// The state machine of the async body block, nested in host, for a body that returns
		/// returnType (void, a task, or a task-like type with its own builder).
		/// </summary>
		public TypeEmitter(EmitterHost block, ProxyTypeBase host, ModelTypes.TypeInfo returnType)
		{
			_returnType = returnType;
			_awaiterFields = new Dictionary<ModelTypes.TypeInfo, List<AttributeRecords.AccessorMethod>>();
			((MemberModel.CacheBackend)this).Parent = host;
			ContainingType = host;
			module = host.FindModule();
			diagnostics = host.FindDiagnosticSink();
			location = block.Target;
			name = "<" + host.GetName() + ">" + (count++).ToString(System.Globalization.CultureInfo.InvariantCulture);
			modifiers = ModifierFlags.ModifierFlags.PRIVATE | ModifierFlags.ModifierFlags.COMPILER_GENERATED;
		}

		public bool UsesResultField
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _usesResultField;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_usesResultField = value;
			}
		}

		public ExpressionModel.Expression2 ResultExpression
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _resultExpression;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_resultExpression = value;
			}
		}

		public ModelTypes.TypeInfo ReturnType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _returnType;
			}
		}

		public PropertyDefinition Task
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _taskProperty;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override System.Reflection.TypeAttributes GetTypeAttributes()
		{
			// Clearing the SequentialLayout bit leaves the layout bits at auto layout (zero),
			// unless the base attributes set explicit layout.
			return base.GetTypeAttributes() & ~System.Reflection.TypeAttributes.SequentialLayout;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public AttributeRecords.AccessorMethod GetAwaiterField(ModelTypes.TypeInfo type)
		{
			// Mapping first makes the pool key the substituted type, so two requests that map to
			// the same type share one pool.
			if (TypeMap != null)
			{
				type = TypeMap.Map(type);
			}
			List<AttributeRecords.AccessorMethod> fields;
			if (_awaiterFields.TryGetValue(type, out fields))
			{
				foreach (AttributeRecords.AccessorMethod field in fields)
				{
					// Reuse the first free field and mark it taken; the caller must mark it
					// available again before another await can get it.
					if (field.IsAvailable())
					{
						field.SetAvailable(false);
						return field;
					}
				}
			}
			// Example: an awaiter of type A gets index 0, one of type B gets 1, and a second A
			// requested while the first is still taken gets 2.
			int index = _awaiterFieldCount++;
			AttributeRecords.AccessorMethod created = DefineField(Messages.StringTable.Get(15898) + index.ToString(Messages.StringTable.Get(4042)), new PassthroughNode(type, GetLocation()), true);
			// Fields are defined as used at once, so a pooled field is never dropped as unused
			// even when it is reused later.
			created.MarkUsed();
			if (fields == null)
			{
				fields = new List<AttributeRecords.AccessorMethod>();
				_awaiterFields.Add(type, fields);
			}
			fields.Add(created);
			return created;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public AttributeRecords.AccessorMethod GetHoistedField(ModelTypes.TypeInfo type, bool forceNew = false)
		{
			if (TypeMap != null)
			{
				type = TypeMap.Map(type);
			}
			List<AttributeRecords.AccessorMethod> fields = null;
			// On the first call the pool is created empty, so that call always defines a new
			// field.
			if (_hoistedFields == null)
			{
				_hoistedFields = new Dictionary<ModelTypes.TypeInfo, List<AttributeRecords.AccessorMethod>>();
			}
			else if (_hoistedFields.TryGetValue(type, out fields) && !forceNew)
			{
				foreach (AttributeRecords.AccessorMethod field in fields)
				{
					if (field.IsAvailable())
					{
						field.SetAvailable(false);
						return field;
					}
				}
			}
			int index = _hoistedFieldCount++;
			AttributeRecords.AccessorMethod created = DefineField(Messages.StringTable.Get(15918) + index.ToString(Messages.StringTable.Get(4042)), new PassthroughNode(type, GetLocation()), true);
			created.MarkUsed();
			if (fields == null)
			{
				fields = new List<AttributeRecords.AccessorMethod>();
				_hoistedFields.Add(type, fields);
			}
			fields.Add(created);
			return created;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override bool CanEmitMembers()
		{
			bool isGeneric = false;
			LazySymbol stateMachineInterface = GetEmitContext().GetWellKnownTypes().AsyncStateMachine;
			ModelTypes.TypeInfo builderType;
			ModelMethods.AttributeBuilderSource setStateMachine;
			// Custom-builder path: the return type's definition names its own builder type, and
			// every member is looked up on it by name and signature.
			if (ObjectExtensions.HasCustomBuilder(_returnType))
			{
				PipelineStage stage = GetCompilation().GetStage();
				builderType = _returnType.GetDefinition().GetBuilderType();
				ModelTypes.TypeInfo builtType;
				if (_returnType.IsGeneric())
				{
					// For a generic return type the builder is constructed over its own type
					// parameters, which is the type the create method must return.
					builtType = builderType.Construct(GetEmitContext(), builderType.GetDefinition().GetTypeParameters());
				}
				else
				{
					builtType = builderType;
				}
				// Set-result takes the builder's type parameters as its parameter list, so a
				// non-generic builder gets a parameterless set-result.
				FieldAccess setResultAccess = FieldAccess.Method(Messages.StringTable.Get(15934), 0, MethodSignature.CreateFromTypes(builderType.GetDefinition().GetTypeParameters()), stage.StageNodeU);
				_setResultMethod = new LazyBinding<ModelMethods.AttributeBuilderSource>(GetEmitContext(), builderType, setResultAccess).ReportFailure(GetLocation());
				FieldAccess setExceptionAccess = FieldAccess.Method(Messages.StringTable.Get(15956), 0, MethodSignature.CreateFromTypes(new ModelTypes.TypeInfo[] { stage.StageNodeAe }), stage.StageNodeU);
				_setExceptionMethod = new LazyBinding<ModelMethods.AttributeBuilderSource>(GetEmitContext(), builderType, setExceptionAccess).ReportFailure(GetLocation());
				FieldAccess createAccess = FieldAccess.Method(Messages.StringTable.Get(7920), 0, MethodSignature.Empty, builtType);
				_createMethod = new LazyBinding<ModelMethods.AttributeBuilderSource>(GetEmitContext(), builderType, createAccess).ReportFailure(GetLocation());
				ModelMembers.ArrayNode createNode = (ModelMembers.ArrayNode)_createMethod;
				// Create is called in EmitStart with no instance on the stack, so an instance
				// create method is rejected here.
				if (createNode != null && !createNode.IsStatic())
				{
					throw new NotImplementedException(Messages.StringTable.Get(15984));
				}
				// Start is a generic method with one type parameter and one by-ref argument of
				// that type parameter, the state machine.
				TypeReference[] startArguments = new ArgumentInfo[]
				{
					new ArgumentInfo((string)null, Argument.BindingKind.REF)
				};
				ModelTypes.TypeInfo[] startParameters = new TreeNode[]
				{
					new TreeNode(0, (FieldSource)null, MemberFlags.None, EmitFlags.None, (Type)null)
				};
				FieldAccess startAccess = FieldAccess.Method(Messages.StringTable.Get(16042), 1, new ParameterList(startArguments, startParameters, false), stage.StageNodeU);
				_startMethod = new LazyBinding<ModelMethods.AttributeBuilderSource>(GetEmitContext(), builderType, startAccess).ReportFailure(GetLocation());
				// Without the async state machine interface neither set-state-machine nor the
				// hookup method can be typed, so emission stops here.
				if (!stateMachineInterface.TryResolve())
				{
					return false;
				}
				FieldAccess setStateMachineAccess = FieldAccess.Method(Messages.StringTable.Get(16056), 0, MethodSignature.CreateFromTypes(new ModelTypes.TypeInfo[] { stateMachineInterface.GetTarget() }), stage.StageNodeU);
				setStateMachine = new LazyBinding<ModelMethods.AttributeBuilderSource>(GetEmitContext(), builderType, setStateMachineAccess).ReportFailure(GetLocation());
				FieldAccess taskAccess = FieldAccess.Property(Messages.StringTable.Get(16090), (object)_returnType.GetDefinition() as ModelTypes.TypeInfo);
				_taskProperty = new LazyBinding<PropertyDefinition>(GetEmitContext(), builderType, taskAccess).ReportFailure(GetLocation());
				// Any member that failed to bind (ReportFailure gave null) makes the type
				// unemittable.
				if (_setResultMethod == null || _setExceptionMethod == null || _createMethod == null || _startMethod == null || setStateMachine == null || _taskProperty == null)
				{
					return false;
				}
				if (!GetEmitContext().GetWellKnownTypes().NotifyCompletion.TryResolve())
				{
					return false;
				}
				isGeneric = _returnType.IsGeneric();
			}
			else
			{
				ServiceHost services = GetEmitContext().GetServices();
				LazySymbol builderSymbol;
				LazyBinding<ModelMethods.AttributeBuilderSource> createBinding;
				LazyBinding<ModelMethods.AttributeBuilderSource> startBinding;
				LazyBinding<ModelMethods.AttributeBuilderSource> setResultBinding;
				LazyBinding<ModelMethods.AttributeBuilderSource> setExceptionBinding;
				LazyBinding<ModelMethods.AttributeBuilderSource> setStateMachineBinding;
				// Void methods use the void builder and have no task property, so EmitStart leaves
				// nothing on the stack after Start.
				if (_returnType.Kind == TypeKind.Void)
				{
					builderSymbol = GetEmitContext().GetWellKnownTypes().VoidMethodBuilder;
					createBinding = services.VoidBuilderCreate;
					startBinding = services.VoidBuilderStart;
					setResultBinding = services.VoidBuilderSetResult;
					setExceptionBinding = services.VoidBuilderSetException;
					setStateMachineBinding = services.VoidBuilderSetStateMachine;
				}
				else if ((object)_returnType == (object)GetEmitContext().GetWellKnownTypes().Task.GetTarget())
				{
					builderSymbol = GetEmitContext().GetWellKnownTypes().TaskMethodBuilder;
					createBinding = services.TaskBuilderCreate;
					startBinding = services.TaskBuilderStart;
					setResultBinding = services.TaskBuilderSetResult;
					setExceptionBinding = services.TaskBuilderSetException;
					setStateMachineBinding = services.TaskBuilderSetStateMachine;
					_taskProperty = services.TaskBuilderTaskProperty.Get();
				}
				else
				{
					builderSymbol = GetEmitContext().GetWellKnownTypes().GenericTaskMethodBuilder;
					createBinding = services.GenericTaskBuilderCreate;
					startBinding = services.GenericTaskBuilderStart;
					setResultBinding = services.GenericTaskBuilderSetResult;
					setExceptionBinding = services.GenericTaskBuilderSetException;
					setStateMachineBinding = services.GenericTaskBuilderSetStateMachine;
					_taskProperty = services.GenericTaskBuilderTaskProperty.Get();
					isGeneric = true;
				}
				_setResultMethod = setResultBinding.Get();
				_setExceptionMethod = setExceptionBinding.Get();
				_createMethod = createBinding.Get();
				_startMethod = startBinding.Get();
				setStateMachine = setStateMachineBinding.Get();
				// If any well-known piece is missing, a diagnostic is reported and only the base
				// members are emitted; _builderField stays null.
				if (!builderSymbol.TryResolve() || !stateMachineInterface.TryResolve() || _setResultMethod == null || _createMethod == null || _setExceptionMethod == null || setStateMachine == null || _startMethod == null || !GetEmitContext().GetWellKnownTypes().NotifyCompletion.TryResolve())
				{
					GetDiagnostics().Report(1993, GetLocation(), Messages.StringTable.Get(16102));
					return base.CanEmitMembers();
				}
				builderType = builderSymbol.GetTarget();
			}
			// Example: a return type of Task<int> constructs the builder over int, and set-result,
			// set-exception, set-state-machine and the task property are rebound to that
			// constructed builder; create and start are rebound later, in EmitStart.
			if (isGeneric)
			{
				ModelTypes.TypeInfo[] typeArguments = _returnType.GetTypeArguments();
				if (TypeMap != null)
				{
					typeArguments = TypeMap.MapAll(typeArguments);
				}
				builderType = builderType.Construct(GetEmitContext(), typeArguments);
				_setResultMethod = BindingContext.GetMember<ModelMethods.AttributeBuilderSource>(builderType, _setResultMethod);
				_setExceptionMethod = BindingContext.GetMember<ModelMethods.AttributeBuilderSource>(builderType, _setExceptionMethod);
				setStateMachine = BindingContext.GetMember<ModelMethods.AttributeBuilderSource>(builderType, setStateMachine);
				if (_taskProperty != null)
				{
					_taskProperty = BindingContext.GetMember<PropertyDefinition>(builderType, _taskProperty);
				}
			}
			_builderField = AddField(Messages.StringTable.Get(16342), new PassthroughNode(builderType, GetLocation()));
			AttributeRecords.AccessorMethod resultField;
			// The result field's type is the builder's first type argument, the T of the returned
			// generic type.
			if (isGeneric && UsesResultField)
			{
				resultField = AddField(Messages.StringTable.Get(16362), new PassthroughNode(builderType.GetTypeArguments()[0], GetLocation()));
			}
			else
			{
				resultField = null;
			}
			// Adds a public, compiler-generated, debugger-hidden method with the set-state-machine
			// name, taking one parameter of the state machine interface type.
			MethodBody method = new MethodBody((ProxyTypeBase)this, (Syntax.ExpressionNode)new PassthroughNode(GetCompilation().GetStage().StageNodeU, GetLocation()), ModifierFlags.ModifierFlags.PUBLIC | ModifierFlags.ModifierFlags.COMPILER_GENERATED | ModifierFlags.ModifierFlags.DEBUGGER_HIDDEN, new CacheOptions(Messages.StringTable.Get(16056)), MethodSignature.CreateSingle(new Argument(new PassthroughNode(stateMachineInterface.GetTarget(), GetLocation()), Messages.StringTable.Get(16380), Argument.BindingKind.NONE, null, GetLocation()), stateMachineInterface.GetTarget()), (ItemCollection)null);
			AttributeTarget parameters = new AttributeTarget(GetCompilation(), method.GetParameters(), GetLocation(), LayoutNode.NodeFlags.None);
			parameters.SetExpanded(true);
			method.SetParameters(parameters);
			// The method is added before base.CanEmitMembers so the base emits it with the other
			// members.
			GetMembers().Add((MemberModel.CacheBackend)method);
			if (!base.CanEmitMembers())
			{
				return false;
			}
			// The body forwards its parameter to the builder's set-state-machine, called on the
			// builder field.
			MethodGroups.ExpressionNode call = MethodGroups.ExpressionNode.Call(setStateMachine, builderType, GetLocation());
			call.Target = new ComponentBase((ChecksumCalculator)_builderField, GetLocation());
			ParameterNode parameter = parameters.GetParameter(0, GetLocation());
			parameter.Type = stateMachineInterface.GetTarget();
			// The parameter is typed and marked bound by hand because the body is built directly,
			// not from parsed source.
			parameter.State = EmitState.Bound;
			NodeList arguments = new NodeList(1);
			arguments.Add(new Ast.ListItem((ExpressionModel.Expression2)parameter));
			method.GetBody().AppendChild(new ValueWrapper((StatementExpressions.BaseHandler)new BindingNode(call, arguments)));
			if (isGeneric)
			{
				if (resultField != null)
				{
					// The result is read from the result field of the current instance, so it
					// lives across suspensions.
					ResultExpression = new ComponentBase((ChecksumCalculator)resultField, GetLocation())
					{
						Target = new PassThroughVisitor(GetSelfType(), Context.SourceLocation.None)
					};
				}
				else
				{
					// Without a result field the result goes into a local slot of the owner
					// method's body.
					ResultExpression = LocalSlot.Create(builderType.GetTypeArguments()[0], GetOwnerMethod().GetBody(), GetLocation(), false);
				}
			}
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void EmitAwaitOnCompleted(ILWriter writer, ComponentBase awaiter)
		{
			// Emits a runtime choice between the critical and plain await-on-completed builder
			// calls for an awaiter whose static type does not decide it.
			LazySymbol criticalSymbol = GetEmitContext().GetWellKnownTypes().CriticalNotifyCompletion;
			if (!criticalSymbol.TryResolve())
			{
				// The runtime test needs the critical interface, so there is no fallback when it
				// cannot be resolved.
				throw new NotImplementedException();
			}
			Binding.Binder criticalAwaiter = new Binding.Binder(criticalSymbol.GetTarget());
			Label criticalLabel = writer.DefineLabel();
			Label endLabel = writer.DefineLabel();
			awaiter.Generate(writer);
			// Isinst leaves null when the awaiter does not implement the critical interface; the
			// stored value then drives the branch.
			writer.EmitType(OpCodes.Isinst, criticalSymbol.GetTarget());
			criticalAwaiter.EmitStore(writer);
			criticalAwaiter.Generate(writer);
			writer.EmitBranch(OpCodes.Brtrue_S, criticalLabel);
			Binding.Binder notifyAwaiter = new Binding.Binder(GetEmitContext().GetWellKnownTypes().NotifyCompletion.GetTarget());
			awaiter.Generate(writer);
			// On the plain path the awaiter must implement the notify-completion interface;
			// castclass throws at run time otherwise.
			writer.EmitType(OpCodes.Castclass, notifyAwaiter.Type);
			notifyAwaiter.EmitStore(writer);
			EmitBuilderAwait(writer, notifyAwaiter, false);
			// The plain-path temporary is released inside its branch; the critical temporary is
			// released after the join label, which both paths reach.
			notifyAwaiter.Release(writer);
			writer.EmitBranch(OpCodes.Br_S, endLabel);
			writer.MarkLabel(criticalLabel);
			EmitBuilderAwait(writer, criticalAwaiter, true);
			writer.MarkLabel(endLabel);
			criticalAwaiter.Release(writer);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void EmitAwait(ILWriter writer, ComponentBase awaiter)
		{
			// Compile-time choice: the unsafe variant is used only if the critical interface
			// resolves and the awaiter's static type implements it.
			bool isCritical = false;
			if (GetEmitContext().GetWellKnownTypes().CriticalNotifyCompletion.TryResolve())
			{
				isCritical = awaiter.Type.Implements(GetEmitContext().GetWellKnownTypes().CriticalNotifyCompletion.GetTarget(), false);
			}
			EmitBuilderAwait(writer, awaiter, isCritical);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void EmitBuilderAwait(ILWriter writer, ExpressionModel.Expression2 awaiter, bool unsafeOnCompleted)
		{
			ServiceHost services = GetEmitContext().GetServices();
			LazyBinding<ModelMethods.AttributeBuilderSource> binding;
			bool rebind = false;
			if (_returnType.Kind == TypeKind.Void)
			{
				binding = unsafeOnCompleted ? services.VoidBuilderAwaitUnsafeOnCompleted : services.VoidBuilderAwaitOnCompleted;
			}
			else if ((object)_returnType == (object)GetEmitContext().GetWellKnownTypes().Task.GetTarget())
			{
				binding = unsafeOnCompleted ? services.TaskBuilderAwaitUnsafeOnCompleted : services.TaskBuilderAwaitOnCompleted;
			}
			else if (_returnType.IsAbstractFlagged())
			{
				binding = unsafeOnCompleted ? services.GenericTaskBuilderAwaitUnsafeOnCompleted : services.GenericTaskBuilderAwaitOnCompleted;
				rebind = true;
			}
			else
			{
				// Custom builders: the method has two type parameters and takes both arguments by
				// reference, the awaiter and the state machine.
				TypeReference[] signatureArguments = new ArgumentInfo[]
				{
					new ArgumentInfo((string)null, Argument.BindingKind.REF),
					new ArgumentInfo((string)null, Argument.BindingKind.REF)
				};
				ModelTypes.TypeInfo[] signatureParameters = new TreeNode[]
				{
					new TreeNode(0, (FieldSource)null, MemberFlags.None, EmitFlags.None, (Type)null),
					new TreeNode(1, (FieldSource)null, MemberFlags.None, EmitFlags.None, (Type)null)
				};
				ParameterList signature = new ParameterList(signatureArguments, signatureParameters, false);
				FieldAccess access;
				if (unsafeOnCompleted)
				{
					access = FieldAccess.Method(Messages.StringTable.Get(16444), 2, signature, GetCompilation().GetStage().StageNodeU);
				}
				else
				{
					access = FieldAccess.Method(Messages.StringTable.Get(16408), 2, signature, GetCompilation().GetStage().StageNodeU);
				}
				binding = new LazyBinding<ModelMethods.AttributeBuilderSource>(GetEmitContext(), _returnType.GetDefinition().GetBuilderType(), access);
				// A generic custom return type needs the method moved onto the constructed builder
				// that CanEmitMembers built.
				rebind = _returnType.IsGeneric();
			}
			ModelMethods.AttributeBuilderSource method = binding.ReportFailure(GetLocation());
			if (method == null)
			{
				// A failed binding emits nothing; the failure was already passed to ReportFailure.
				return;
			}
			if (rebind)
			{
				// _setResultMethod's declaring type is the constructed builder, so the await
				// method is bound on the same instantiation.
				method = BindingContext.GetMember<ModelMethods.AttributeBuilderSource>(_setResultMethod.GetDeclaringType(), method);
			}
			// Type arguments are the awaiter's type and the type being written, for example an
			// awaiter of type A inside state machine S gives the instantiation with A and S.
			method = method.Instantiate(this, new ModelTypes.TypeInfo[] { awaiter.Type, writer.GetCurrentType() });
			MethodGroups.ExpressionNode call = MethodGroups.ExpressionNode.Call(method, method.GetDeclaringType(), GetLocation());
			call.Target = new ComponentBase((ChecksumCalculator)_builderField, GetLocation())
			{
				Target = new PassThroughVisitor(writer.GetCurrentType(), GetLocation())
			};
			NodeList arguments = new NodeList(2);
			arguments.Add(new Ast.ListItem(awaiter, Ast.ListItem.ArgumentKind.Ref));
			arguments.Add(new Ast.ListItem((ExpressionModel.Expression2)new PassThroughVisitor(GetSelfType(), GetLocation()), Ast.ListItem.ArgumentKind.Ref));
			// Debug info is suppressed for the call, and the finally block restores the writer
			// flag even if emitting throws.
			BitFlags.FlagScope scope = writer.ApplyFlag(BitFlags.EmitFlag.NoDebugInfo, true);
			try
			{
				call.EmitCall(writer, arguments, true);
			}
			finally
			{
				scope.Dispose();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void EmitStart(ILWriter writer)
		{
			if (_builderField == null)
			{
				return;
			}
			// Emits the create-start sequence on the state-machine local: create stored into the
			// builder field, then Start called with the state machine by reference.
			LocalSlot stateMachine = (LocalSlot)(object)ThisSlot;
			CallbackHandle builderField = _builderField.GetFieldHandle();
			if (GetGenericParameters().Count > 0)
			{
				// In a generic state machine the field handle must come from the constructed
				// state-machine type, not the open definition.
				builderField = BindingContext.GetMember<CallbackHandle>(stateMachine.Type, builderField);
			}
			if (_createMethod.GetDeclaringType().IsGeneric())
			{
				// The create method's builder type is constructed with the return type's type
				// arguments, and start is rebound onto the same type.
				ModelTypes.TypeInfo[] typeArguments = _returnType.GetTypeArguments();
				ConstructedType builderType = _createMethod.GetDeclaringType().Construct(GetEmitContext(), typeArguments);
				_createMethod = BindingContext.GetMember<ModelMethods.AttributeBuilderSource>(builderType, _createMethod);
				_startMethod = BindingContext.GetMember<ModelMethods.AttributeBuilderSource>(builderType, _startMethod);
			}
			stateMachine.EmitLoad(writer, EmitFlags.Address);
			writer.EmitMethod(OpCodes.Call, _createMethod);
			// Stack before the store holds the state-machine address and the new builder, which
			// stfld consumes together.
			writer.EmitField(OpCodes.Stfld, builderField);
			stateMachine.EmitLoad(writer, EmitFlags.Address);
			bool isValueType = _builderField.GetOwner().IsValueType();
			// When the type owning the builder field is a value type, Start is called on the
			// builder's address so it changes the stored builder rather than a copy.
			writer.EmitField(isValueType ? OpCodes.Ldflda : OpCodes.Ldfld, builderField);
			if (Task != null)
			{
				// Duplicating the builder leaves one copy for the task getter after Start consumes
				// the other.
				writer.Emit(OpCodes.Dup);
			}
			stateMachine.EmitLoad(writer, EmitFlags.Address);
			writer.EmitMethod(isValueType ? OpCodes.Call : OpCodes.Callvirt, _startMethod.Instantiate(GetEmitContext(), new ModelTypes.TypeInfo[] { stateMachine.Type }));
			// Void builders have no task to return, so the sequence ends after Start.
			if (Task == null)
			{
				return;
			}
			ModelMethods.AttributeBuilderSource taskGetter = Task.Get;
			if (GetGenericParameters().Count > 0)
			{
				// The task getter is rebound onto the builder field's type (GetOwner gives a
				// field's value type), which in the generic case is the constructed builder.
				taskGetter = BindingContext.GetMember<ModelMethods.AttributeBuilderSource>(builderField.GetOwner(), taskGetter);
			}
			PropertyAccessor accessor = new PropertyAccessor(Task, GetLocation())
			{
				Target = OperandBase.Terminal
			};
			accessor.SetGetter(taskGetter);
			accessor.Generate(writer);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void EmitSetException(ILWriter writer, ArgumentBinding exception)
		{
			MethodGroups.ExpressionNode call = MethodGroups.ExpressionNode.Call(_setExceptionMethod, _setExceptionMethod.GetDeclaringType(), GetLocation());
			call.Target = new ComponentBase((ChecksumCalculator)_builderField, GetLocation())
			{
				Target = new PassThroughVisitor(writer.GetCurrentType(), GetLocation())
			};
			NodeList arguments = new NodeList(1);
			arguments.Add(new Ast.ListItem((ExpressionModel.Expression2)exception));
			BitFlags.FlagScope scope = writer.ApplyFlag(BitFlags.EmitFlag.NoDebugInfo, true);
			try
			{
				call.EmitCall(writer, arguments, true);
			}
			finally
			{
				scope.Dispose();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void EmitSetResult(ILWriter writer)
		{
			MethodGroups.ExpressionNode call = MethodGroups.ExpressionNode.Call(_setResultMethod, _setResultMethod.GetDeclaringType(), GetLocation());
			call.Target = new ComponentBase((ChecksumCalculator)_builderField, GetLocation())
			{
				Target = new PassThroughVisitor(writer.GetCurrentType(), GetLocation())
			};
			NodeList arguments;
			if (ResultExpression != null)
			{
				arguments = new NodeList(1);
				arguments.Add(new Ast.ListItem(ResultExpression));
			}
			else
			{
				arguments = new NodeList(0);
			}
			BitFlags.FlagScope scope = writer.ApplyFlag(BitFlags.EmitFlag.NoDebugInfo, true);
			try
			{
				call.EmitCall(writer, arguments, true);
			}
			finally
			{
				scope.Dispose();
			}
		}

		/// <summary>
		/// The async state machine keeps its state in a field (set to -1 when the body ends).
		/// </summary>
		protected override bool KeepsState()
		{
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override ModelTypes.TypeInfo[] GetInterfaces(out Syntax.ExpressionNode baseTypeNode)
		{
			// The owner is set here, before the interface list is read.
			Owner = GetCompilation().GetStage().StageNodeB;
			baseTypeNode = null;
			LazySymbol stateMachineInterface = GetEmitContext().GetWellKnownTypes().AsyncStateMachine;
			// The only interface is the async state machine; null is returned when it cannot be
			// resolved, and no base type is given.
			if (!stateMachineInterface.TryResolve())
			{
				return null;
			}
			return new ModelTypes.TypeInfo[] { stateMachineInterface.GetTarget() };
		}
	}
}
