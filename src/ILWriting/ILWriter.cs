/*
 * The IL writer every emitter goes through: wraps the ILGenerator of the method body being built,
 * turns the compiler's descriptors (TypeInfo, AttributeBuilderSource, CallbackHandle) into the
 * reflection objects ILGenerator takes, and keeps the per-body emission state: the emit flags
 * (BitFlags), the break/continue labels of the loop being emitted, the stack of null-check
 * branches, the open try scopes, reusable temporaries and the body's return label.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;
using Context;
using ModelTypes;
using Flags;
using ModelMethods;
using TypeInfo = ModelTypes.TypeInfo;

namespace ILWriting
{
    public class ILWriter : BitFlags
    {
        // The method or constructor whose body is written.
        private readonly MethodDeclarations.DescriptorBase method;
        private readonly ILGenerator generator;
        private readonly Signatures.MethodSignature parameters;
        private readonly TreeBuilding.TreeBuilder tree;
        private readonly Stack<CodeGeneration.Emit.BranchState> branches = new Stack<CodeGeneration.Emit.BranchState>();
        private readonly Dictionary<Type, Stack<LocalBuilder>> freeLocals = new Dictionary<Type, Stack<LocalBuilder>>();
        private List<IlEmit.EmitNode> openScopes;
        private Label? returnLabel;
        private object openStatement;
        private SourceLocation currentLocation;

        /// <summary>
        /// Labels a break and a continue of the innermost loop jump to; loops save, set and
        /// restore them around their body.
        /// </summary>
        public Label BreakLabel;
        public Label ContinueLabel;

        /// <summary>
        /// Whoever built this writer (the closure rewriter, a state machine); emitters cast it.
        /// </summary>
        public object Owner;

        /// <summary>
        /// The body emitter of a state machine (MethodBodyEmitter), set by StateMachineEmitter.
        /// </summary>
        public object Emitter;

        /// <summary>
        /// The iterator scope whose body is being emitted, set just before it emits.
        /// </summary>
        public object IteratorScope;

        /// <summary>
        /// The block host being emitted, whose target (the compiler-made class of a lambda or
        /// iterator) closures are put on; null outside such blocks.
        /// </summary>
        public Hosting.EmitterHost Current;

        public ILWriter(MethodDeclarations.DescriptorBase method, ILGenerator generator, Signatures.MethodSignature parameters, TreeBuilding.TreeBuilder tree)
        {
            this.method = method;
            this.generator = generator;
            this.parameters = parameters;
            this.tree = tree;
        }

        public object BodyEmitter
        {
            get { return Emitter; }
        }

        /// <summary>
        /// The body emitter when the UsesBodyEmitter flag is set, else null.
        /// </summary>
        public object GetBodyEmitter()
        {
            return HasFlag(EmitFlag.UsesBodyEmitter) ? Emitter : null;
        }

        /// <summary>
        /// A temporary that lives across suspensions of a state-machine body: a field taken from
        /// the pool of hoisted fields of the state machine type the body emitter builds (a new one
        /// when forceNew is set).
        /// </summary>
        public App.Nodes.TraversalNode CreateTemporary(TypeInfo type, bool forceNew)
        {
            ILWeaving.TypeEmitter storey = (ILWeaving.TypeEmitter)(object)((Expressions.Compilation.ExpressionRewriter)Emitter).GetTarget();
            return new App.Nodes.TraversalNode(storey.GetHoistedField(type, forceNew), type);
        }

        public App.Nodes.TraversalNode DeclareTemp(TypeInfo type, bool forceNew)
        {
            return CreateTemporary(type, forceNew);
        }

        /// <summary>
        /// The well-known types of the compilation as the pipeline stage holds them (the string
        /// type that string constants take, ...).
        /// </summary>
        public Pipeline.Stages.PipelineStage OOvFdisVTf()
        {
            return GetModule().GetStage();
        }

        /// <summary>
        /// The compiler-made type (state machine or closure) whose body is being emitted, where
        /// the hoisted this lives; null outside such a body.
        /// </summary>
        public Scopes.EmitScope GetFrame()
        {
            Expressions.Compilation.ExpressionRewriter body = Emitter as Expressions.Compilation.ExpressionRewriter;
            return body == null ? null : body.GetTarget() as Scopes.EmitScope;
        }

        public ILGenerator GetGenerator()
        {
            return generator;
        }

        public GeneratedMethods.MethodBody GetMethod()
        {
            return method as GeneratedMethods.MethodBody;
        }

        public Signatures.MethodSignature GetParameters()
        {
            return parameters;
        }

        /// <summary>
        /// The module being compiled, which the method's declarations belong to.
        /// </summary>
        public ModuleCompilation.EmitContext GetModule()
        {
            return method.FindModule();
        }

        public ModuleCompilation.EmitContext GetEmitContext()
        {
            return GetModule();
        }

        public ModuleCompilation.EmitContext GetCompilation()
        {
            return GetModule();
        }

        /// <summary>
        /// The module of the method being emitted (its settings, predefined members, resources).
        /// </summary>
        public ModuleCompilation.EmitContext lSmFKBJ91s()
        {
            return GetModule();
        }

        /// <summary>
        /// The context generic methods are instantiated in: the method being emitted.
        /// </summary>
        public object GetTypeContext()
        {
            return method;
        }

        /// <summary>
        /// The lookup context of the method's declaring type, for building option sets.
        /// </summary>
        public MemberContexts.VisitContext GetVisitContext()
        {
            return method.ContainingType;
        }

        public MemberContexts.VisitContext eo1FjKmTtJ()
        {
            return GetVisitContext();
        }

        /// <summary>
        /// The type whose member is being emitted.
        /// </summary>
        public TypeInfo GetCurrentType()
        {
            return method.ContainingType.GetCurrentType();
        }

        /// <summary>
        /// The type declaring the method; its ModuleRegistry leads to the module.
        /// </summary>
        public TypeContainers.ArrayType GetRootScope()
        {
            return method.ContainingType;
        }

        /// <summary>
        /// The type parameters of the method being emitted.
        /// </summary>
        public TypeEmit.TypeParameterSet GetTypeParameters()
        {
            return method.NraaoRYj7Nw();
        }

        public TypeInfo P22F5KW3Rs()
        {
            return GetCurrentType();
        }

        public ModuleCompilation.CoreTypes GetKnownTypes()
        {
            return GetModule().G7lnXCPPq9();
        }

        /// <summary>
        /// Whether the body is emitted inside a generic type or method, where static caches of
        /// delegates cannot be shared.
        /// </summary>
        public bool IsGenericContext()
        {
            TypeInfo current = GetCurrentType();
            return current != null && current.IsGeneric();
        }

        /// <summary>
        /// Lambdas are cached in static fields unless the body forbids caching; no body of this
        /// compiler does.
        /// </summary>
        public bool HasNoCaching()
        {
            return false;
        }

        // ---- labels ----

        public Label DefineLabel()
        {
            return generator.DefineLabel();
        }

        public Label uDvWhPOw7a()
        {
            return DefineLabel();
        }

        public void MarkLabel(Label label)
        {
            generator.MarkLabel(label);
        }

        public void oS7WuI0jvh(Label label)
        {
            MarkLabel(label);
        }

        /// <summary>
        /// The label a return inside a protected block leaves to; defined on first use and
        /// marked by MarkReturnLabel where the body ends.
        /// </summary>
        public Label GetReturnLabel()
        {
            if (!returnLabel.HasValue)
            {
                returnLabel = generator.DefineLabel();
            }
            return returnLabel.Value;
        }

        public void MarkReturnLabel()
        {
            if (returnLabel.HasValue)
            {
                generator.MarkLabel(returnLabel.Value);
                // A value returned from inside a protected block waits in its local.
                if (returnValue != null)
                {
                    generator.Emit(OpCodes.Ldloc, returnValue);
                    generator.Emit(OpCodes.Ret);
                }
            }
        }

        private LocalBuilder returnValue;

        /// <summary>
        /// The local a return inside a protected block stores its value in before it leaves to
        /// the return label (a leave empties the stack); declared on first use.
        /// </summary>
        public LocalBuilder GetReturnValue(TypeInfo type)
        {
            if (returnValue == null)
            {
                returnValue = generator.DeclareLocal(type.GetRuntimeType());
            }
            return returnValue;
        }

        public void EmitBranch(OpCode opcode, Label label)
        {
            generator.Emit(opcode, label);
        }

        public void u2OWRnvA47(OpCode opcode, Label label)
        {
            EmitBranch(opcode, label);
        }

        public void EmitSwitch(OpCode opcode, Label[] labels)
        {
            generator.Emit(opcode, labels);
        }

        public void EmitSwitch(OpCode opcode, IList<Label> labels)
        {
            Label[] array = new Label[labels.Count];
            labels.CopyTo(array, 0);
            generator.Emit(opcode, array);
        }

        // ---- plain opcodes and operands ----

        public void Emit(OpCode opcode)
        {
            generator.Emit(opcode);
        }

        public void EmitOp(OpCode opcode)
        {
            Emit(opcode);
        }

        public void EmitOpCode(OpCode opcode)
        {
            Emit(opcode);
        }

        public void STYW2Gyr81(OpCode opcode)
        {
            Emit(opcode);
        }

        public void Emit(OpCode opcode, Label label)
        {
            generator.Emit(opcode, label);
        }

        public void Emit(OpCode opcode, LocalBuilder local)
        {
            generator.Emit(opcode, local);
        }

        public void EmitLocal(OpCode opcode, LocalBuilder local)
        {
            generator.Emit(opcode, local);
        }

        public void Emit(OpCode opcode, FieldInfo field)
        {
            generator.Emit(opcode, field);
        }

        public void Emit(OpCode opcode, Type type)
        {
            generator.Emit(opcode, type);
        }

        public void Emit(OpCode opcode, string value)
        {
            generator.Emit(opcode, value);
        }

        public void o27W1J3LjQ(OpCode opcode, string value)
        {
            Emit(opcode, value);
        }

        public void Emit(OpCode opcode, MethodInfo method)
        {
            generator.Emit(opcode, method);
        }

        public void Emit(OpCode opcode, ConstructorInfo constructor)
        {
            generator.Emit(opcode, constructor);
        }

        public void Emit(OpCode opcode, MethodBase method)
        {
            ConstructorInfo constructor = method as ConstructorInfo;
            if (constructor != null)
            {
                generator.Emit(opcode, constructor);
            }
            else
            {
                generator.Emit(opcode, (MethodInfo)method);
            }
        }

        public void Emit(OpCode opcode, TypeInfo type)
        {
            generator.Emit(opcode, type.GetRuntimeType());
        }

        public void EmitType(OpCode opcode, TypeInfo type)
        {
            Emit(opcode, type);
        }

        public void EmitTyped(OpCode opcode, TypeInfo type)
        {
            Emit(opcode, type);
        }


        public void Emit(OpCode opcode, AttributeBuilderSource method)
        {
            Emit(opcode, method.GetInfo());
        }

        public void EmitMethod(OpCode opcode, AttributeBuilderSource method)
        {
            Emit(opcode, method.GetInfo());
        }

        public void EmitMethod(OpCode opcode, MethodBase method)
        {
            Emit(opcode, method);
        }

        public void EmitMember(OpCode opcode, AttributeBuilderSource method)
        {
            Emit(opcode, method.GetInfo());
        }

        public void EmitWithMember(OpCode opcode, AttributeBuilderSource method)
        {
            Emit(opcode, method.GetInfo());
        }

        public void RoPW0xsPgn(OpCode opcode, AttributeBuilderSource method)
        {
            Emit(opcode, method.GetInfo());
        }

        public void EmitCall(OpCode opcode, AttributeBuilderSource method)
        {
            Emit(opcode, method.GetInfo());
        }

        /// <summary>
        /// A call to a varargs method: the types of the extra arguments go into the call site.
        /// </summary>
        public void EmitVarargsCall(OpCode opcode, AttributeBuilderSource method, Type[] types)
        {
            MethodInfo info = method.GetInfo() as MethodInfo;
            if (info == null)
            {
                Emit(opcode, method.GetInfo());
                return;
            }
            generator.EmitCall(opcode, info, types);
        }

        public void Emit(OpCode opcode, ModelFields.CallbackHandle field)
        {
            generator.Emit(opcode, field.GetInfo());
        }

        public void EmitField(OpCode opcode, FieldInfo field)
        {
            generator.Emit(opcode, field);
        }

        public void EmitField(OpCode opcode, ModelFields.CallbackHandle field)
        {
            generator.Emit(opcode, field.GetInfo());
        }

        public void NQlW8PKqL2(OpCode opcode, ModelFields.CallbackHandle field)
        {
            EmitField(opcode, field);
        }

        public void NQlW8PKqL2(OpCode opcode, FieldInfo field)
        {
            EmitField(opcode, field);
        }

        // ---- constants ----

        /// <summary>
        /// Loads an int32 constant with the shortest form.
        /// </summary>
        public void EmitInt(int value)
        {
            switch (value)
            {
                case -1: generator.Emit(OpCodes.Ldc_I4_M1); return;
                case 0: generator.Emit(OpCodes.Ldc_I4_0); return;
                case 1: generator.Emit(OpCodes.Ldc_I4_1); return;
                case 2: generator.Emit(OpCodes.Ldc_I4_2); return;
                case 3: generator.Emit(OpCodes.Ldc_I4_3); return;
                case 4: generator.Emit(OpCodes.Ldc_I4_4); return;
                case 5: generator.Emit(OpCodes.Ldc_I4_5); return;
                case 6: generator.Emit(OpCodes.Ldc_I4_6); return;
                case 7: generator.Emit(OpCodes.Ldc_I4_7); return;
                case 8: generator.Emit(OpCodes.Ldc_I4_8); return;
            }
            if (value >= sbyte.MinValue && value <= sbyte.MaxValue)
            {
                generator.Emit(OpCodes.Ldc_I4_S, (sbyte)value);
            }
            else
            {
                generator.Emit(OpCodes.Ldc_I4, value);
            }
        }

        public void EmitLoadInt32(int value)
        {
            EmitInt(value);
        }

        public void lsMWEnLGYY(int value)
        {
            EmitInt(value);
        }

        /// <summary>
        /// Loads an int64 constant: as a widened int32 when it fits, else with ldc.i8.
        /// </summary>
        public void EmitLong(long value)
        {
            if (value >= int.MinValue && value <= int.MaxValue)
            {
                EmitInt((int)value);
                generator.Emit(OpCodes.Conv_I8);
            }
            else
            {
                generator.Emit(OpCodes.Ldc_I8, value);
            }
        }

        public void WLfWtZlsaQ(long value)
        {
            EmitLong(value);
        }

        public void EmitDouble(OpCode opcode, double value)
        {
            generator.Emit(opcode, value);
        }

        public void EmitSingle(OpCode opcode, float value)
        {
            generator.Emit(opcode, value);
        }

        public void EmitNull()
        {
            generator.Emit(OpCodes.Ldnull);
        }

        public void YVUWilSR90()
        {
            EmitNull();
        }

        /// <summary>
        /// Loads the method's own instance (argument 0).
        /// </summary>
        public void EmitThis()
        {
            generator.Emit(OpCodes.Ldarg_0);
        }

        public void EmitSelf()
        {
            EmitThis();
        }

        public void W8fWkdmrPt()
        {
            EmitThis();
        }

        /// <summary>
        /// Loads the default value of type: null for references, else a zeroed temporary.
        /// </summary>
        public void EmitDefault(TypeInfo type)
        {
            Type runtime = type.GetRuntimeType();
            if (runtime == null || !runtime.IsValueType)
            {
                EmitNull();
                return;
            }
            LocalBuilder local = DeclareLocal(type);
            generator.Emit(OpCodes.Ldloca, local);
            generator.Emit(OpCodes.Initobj, runtime);
            generator.Emit(OpCodes.Ldloc, local);
            ReleaseLocal(local, type);
        }

        /// <summary>
        /// Loads a value of type through the address on the stack.
        /// </summary>
        public void EmitLoadIndirect(TypeInfo type)
        {
            Type runtime = type.GetRuntimeType();
            if (runtime == null || !runtime.IsValueType)
            {
                generator.Emit(OpCodes.Ldind_Ref);
            }
            else
            {
                generator.Emit(OpCodes.Ldobj, runtime);
            }
        }

        // ---- locals and temporaries ----

        /// <summary>
        /// A local of type: a released temporary of the same type when there is one, else a new
        /// local.
        /// </summary>
        public LocalBuilder DeclareLocal(TypeInfo type)
        {
            Type runtime = type.GetRuntimeType();
            Stack<LocalBuilder> free;
            if (freeLocals.TryGetValue(runtime, out free) && free.Count > 0)
            {
                return free.Pop();
            }
            return generator.DeclareLocal(runtime);
        }

        public LocalBuilder DeclareLocal(Type type)
        {
            return generator.DeclareLocal(type);
        }

        /// <summary>
        /// Gives a temporary back so that a later DeclareLocal of the same type reuses it.
        /// </summary>
        public void ReleaseLocal(LocalBuilder local, TypeInfo type)
        {
            Type runtime = type.GetRuntimeType();
            Stack<LocalBuilder> free;
            if (!freeLocals.TryGetValue(runtime, out free))
            {
                free = new Stack<LocalBuilder>();
                freeLocals.Add(runtime, free);
            }
            free.Push(local);
        }

        /// <summary>
        /// A temporary whose value is still read later in the current statement (a receiver
        /// spilled for its address): it is given back when the next statement starts.
        /// </summary>
        public void RegisterTemporary(LocalBuilder local, TypeInfo type)
        {
            pendingTemporaries.Add(new KeyValuePair<LocalBuilder, TypeInfo>(local, type));
        }

        private readonly List<KeyValuePair<LocalBuilder, TypeInfo>> pendingTemporaries = new List<KeyValuePair<LocalBuilder, TypeInfo>>();

        // ---- exception blocks ----

        public Label BeginExceptionBlock()
        {
            Label end = generator.BeginExceptionBlock();
            // In an iterator's MoveNext a resume point may lie inside the region.
            Iterator?.BeginRegion(this, end);
            return end;
        }

        public void BeginCatchBlock(Type exceptionType)
        {
            Iterator?.EndRegionCode(this);
            generator.BeginCatchBlock(exceptionType);
        }

        /// <summary>
        /// Starts a catch clause for exceptions of type; the caught exception is on the stack.
        /// </summary>
        public void BeginCatchBlock(TypeInfo type)
        {
            Iterator?.EndRegionCode(this);
            generator.BeginCatchBlock(type.GetRuntimeType());
        }

        public void ba6WeNMeoi(TypeInfo type)
        {
            BeginCatchBlock(type);
        }

        /// <summary>
        /// Starts the filter of a catch clause; the thrown object is on the stack, and the filter
        /// leaves whether the clause handles it (the catch block that follows takes it again).
        /// </summary>
        public void BeginExceptFilterBlock()
        {
            Iterator?.EndRegionCode(this);
            generator.BeginExceptFilterBlock();
        }

        public void BeginFinallyBlock()
        {
            Iterator?.EndRegionCode(this);
            generator.BeginFinallyBlock();
            Iterator?.BeginFinallyPart(this);
        }

        public void EndExceptionBlock()
        {
            Iterator?.EndRegion(this);
            generator.EndExceptionBlock();
        }

        private IteratorMethods.OwnerType Iterator
        {
            get { return IteratorScope as IteratorMethods.OwnerType; }
        }

        public void w2BWxHEPCH()
        {
            EndExceptionBlock();
        }

        /// <summary>
        /// The try scopes (IlEmit.EmitNode) open around the code being emitted, innermost last;
        /// null until the first one opens.
        /// </summary>
        public List<IlEmit.EmitNode> GetOpenScopes()
        {
            return openScopes;
        }

        public void SetOpenScopes(List<IlEmit.EmitNode> value)
        {
            openScopes = value;
        }

        // ---- null-check branches ----

        /// <summary>
        /// The innermost null-check branch, which ArgumentLoader jumps out of when a receiver is
        /// null.
        /// </summary>
        public CodeGeneration.Emit.BranchState CurrentBranch()
        {
            return branches.Peek();
        }

        public void PushBranch(CodeGeneration.Emit.BranchState branch)
        {
            branches.Push(branch);
        }

        /// <summary>
        /// Closes the innermost branch: marks its end label, where the null path and the normal
        /// path meet. With a non-null resultType (the nullable type a value type read through the
        /// branch is lifted to) the normal path first wraps its value in it; the null path has
        /// pushed that type's default already.
        /// </summary>
        public void PopBranch(TypeInfo resultType)
        {
            CodeGeneration.Emit.BranchState branch = branches.Pop();
            if (resultType != null)
            {
                RoPW0xsPgn(OpCodes.Newobj, ReflectionHelpers.BindingHelpers.CastToExpression(resultType));
            }
            generator.MarkLabel(branch.GetEndLabel());
        }

        // ---- debug information ----

        /// <summary>
        /// Whether sequence points are written: not while NoDebugInfo is set.
        /// </summary>
        public bool IsMarkingEnabled()
        {
            return !HasFlag(EmitFlag.NoDebugInfo);
        }

        /// <summary>
        /// Records location as the source position of the code written next, while marking is
        /// on. The generated code has no symbol writer, so nothing else is written for it.
        /// </summary>
        public void MarkLocation(SourceLocation location)
        {
            if (IsMarkingEnabled() && !location.Equals(SourceLocation.None))
            {
                currentLocation = location;
            }
        }

        public void MarkSequencePoint(SourceLocation location)
        {
            MarkLocation(location);
        }

        public void MarkPosition(SourceLocation location)
        {
            MarkLocation(location);
        }

        /// <summary>
        /// Opens the statement at location: marks its sequence point and keeps it open while
        /// the statement's code is written.
        /// </summary>
        public void KgMWXJiaHy(SourceLocation location)
        {
            foreach (KeyValuePair<LocalBuilder, TypeInfo> temporary in pendingTemporaries)
            {
                ReleaseLocal(temporary.Key, temporary.Value);
            }
            pendingTemporaries.Clear();
            MarkLocation(location);
            openStatement = IsMarkingEnabled() ? (object)location : null;
        }

        /// <summary>
        /// The statement opened by KgMWXJiaHy that is still open, or null.
        /// </summary>
        public object GetOpenStatement()
        {
            return openStatement;
        }

        /// <summary>
        /// Closes the open statement.
        /// </summary>
        public void CloseStatement()
        {
            openStatement = null;
        }

        /// <summary>
        /// A nop is needed to hold a sequence point where no other instruction would.
        /// </summary>
        public bool RequiresNop()
        {
            return IsMarkingEnabled();
        }
    }
}
