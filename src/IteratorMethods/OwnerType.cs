/*
 * The iterator that a method body containing yield turns into: the method it was made from, the
 * element type it yields and whether it implements the enumerable interfaces (IsEnumerable) or only
 * the enumerator ones. CreateIterator is where a method declaration hands itself over once its body
 * is known to be an iterator: the return type must be one of the four iterator interfaces, and the
 * parameters may be neither ref/out nor pointers. The iterator class (IteratorEmitScope) is made
 * then, nested in the declaring type. EmitDispose writes the body of the class's Dispose.
 */
using System.Reflection.Emit;

namespace IteratorMethods
{
    public class OwnerType
    {
        public readonly MethodDeclarations.DescriptorBase Method;
        public readonly ModifierFlags.ModifierFlags Modifiers;

        /// <summary>
        /// The element type yielded.
        /// </summary>
        public ModelTypes.TypeInfo ElementType;

        /// <summary>
        /// True when the method returns an enumerable rather than an enumerator.
        /// </summary>
        public bool IsEnumerable;

        /// <summary>
        /// The class the iterator's state and body are moved into.
        /// </summary>
        internal StoreyClasses.IteratorEmitScope Storey;

        public OwnerType(MethodDeclarations.DescriptorBase method, ModifierFlags.ModifierFlags modifiers)
        {
            Method = method;
            Modifiers = modifiers;
        }

        /// <summary>
        /// Makes the iterator of method, declared in container with the given modifiers; null
        /// (with the error reported) when the method cannot be an iterator.
        /// </summary>
        public static OwnerType CreateIterator(MethodDeclarations.DescriptorBase method, object container, ModifierFlags.ModifierFlags modifiers)
        {
            ModelTypes.TypeInfo returnType = method.zceao9qtbu6();
            if (returnType == null)
            {
                return null;
            }
            ModelTypes.TypeInfo elementType;
            bool isEnumerable;
            if (!CheckType(returnType, method.FindModule().G7lnXCPPq9(), out elementType, out isEnumerable))
            {
                method.FindDiagnosticSink().Error(1624, method.irVa6s446EH(), "{0} {1}", method.GetName(), returnType.ToDisplayString());
                return null;
            }
            Signatures.MethodSignature parameters = method.Parameters;
            if (parameters != null)
            {
                for (int i = 0; i < parameters.GetCount(); i++)
                {
                    ParameterDeclarations.Argument parameter = parameters.GetParameters()[i] as ParameterDeclarations.Argument;
                    Context.SourceLocation location = parameter != null ? parameter.GetLocation() : method.irVa6s446EH();
                    if ((parameters.GetParameters()[i].GetModifiers() & ParameterDeclarations.Argument.BindingKind.RefOutMask) != 0)
                    {
                        method.FindDiagnosticSink().Error(1623, location, "{0}", parameters.GetParameters()[i].GetName());
                        return null;
                    }
                    if (parameters.Types != null && parameters.Types[i] != null && parameters.Types[i].IsPointer())
                    {
                        method.FindDiagnosticSink().Error(1637, location, "{0}", parameters.GetParameters()[i].GetName());
                        return null;
                    }
                }
            }
            if ((modifiers & ModifierFlags.ModifierFlags.UNSAFE) != 0)
            {
                method.FindDiagnosticSink().Error(1629, method.irVa6s446EH(), "{0}", method.GetName());
            }
            OwnerType iterator = new OwnerType(method, modifiers);
            iterator.ElementType = elementType;
            iterator.IsEnumerable = isEnumerable;
            Emit.Generated.ProxyTypeBase host = container as Emit.Generated.ProxyTypeBase ?? method.ContainingType;
            // The body moves into the iterator class's MoveNext; the method itself makes the
            // iterator and returns it.
            iterator.Body = method.Body;
            iterator.Storey = new StoreyClasses.IteratorEmitScope(iterator, host);
            host.YcEePfJ7lW().Add(iterator.Storey);
            if (iterator.Body != null)
            {
                method.Body = new Targets.AttributeTarget(method.ContainingType, method.Parameters, method.irVa6s446EH(), App.Tree.LayoutNode.NodeFlags.Generated | App.Tree.LayoutNode.NodeFlags.Implicit);
                method.Body.AppendChild(new StartStatement(iterator, method.irVa6s446EH()));
            }
            return iterator;
        }

        /// <summary>
        /// The non-generic enumerable and enumerator yield object; the generic ones yield their
        /// type argument. Any other type is not an iterator type.
        /// </summary>
        private static bool CheckType(ModelTypes.TypeInfo returnType, ModuleCompilation.CoreTypes types, out ModelTypes.TypeInfo elementType, out bool isEnumerable)
        {
            elementType = null;
            isEnumerable = false;
            if (ReferenceEquals(returnType, types.IEnumerableType) || ReferenceEquals(returnType, types.IEnumeratorType))
            {
                elementType = types.NiO4qtMor7T;
                isEnumerable = ReferenceEquals(returnType, types.IEnumerableType);
                return true;
            }
            ModelTypes.TypeInfo[] arguments = returnType.GetTypeArguments();
            if (arguments == null || arguments.Length != 1)
            {
                return false;
            }
            object definition = returnType.GetDefinition();
            if (types.GenericIEnumerableType != null && types.GenericIEnumerableType.TryResolve() && ReferenceEquals(definition, types.GenericIEnumerableType.GetTarget().GetDefinition()))
            {
                elementType = arguments[0];
                isEnumerable = true;
                return true;
            }
            if (types.GenericIEnumeratorType != null && types.GenericIEnumeratorType.TryResolve() && ReferenceEquals(definition, types.GenericIEnumeratorType.GetTarget().GetDefinition()))
            {
                elementType = arguments[0];
                return true;
            }
            return false;
        }

        /// <summary>
        /// The iterator method's body as written, which MoveNext runs.
        /// </summary>
        public Targets.AttributeTarget Body;

        /// <summary>
        /// The body the iterator method is given instead of its own: a new iterator, returned;
        /// an enumerable's starts in state -2, which its first GetEnumerator takes for itself.
        /// </summary>
        private sealed class StartStatement : CodeModel.CodeNode
        {
            private readonly OwnerType iterator;
            private ExpressionModel.Expression2 creation;

            public StartStatement(OwnerType iterator, Context.SourceLocation location)
            {
                this.iterator = iterator;
                Target = location;
            }

            public override bool CanApply(Visitation.EmitContext context)
            {
                creation = new CodeWrapping.CallEmitter(new Rewriting.PassthroughNode(iterator.Storey.kweelg6FpS(), Target), null, Target).TSpy9abYHL(context);
                return creation != null;
            }

            /// <summary>
            /// The method returns here.
            /// </summary>
            protected override bool TryMatch(FlowAnalysis.CanHandleContext context)
            {
                return true;
            }

            protected override void EmitBody(ILWriting.ILWriter writer)
            {
                creation.Emit(writer);
                if (iterator.IsEnumerable)
                {
                    writer.Emit(OpCodes.Dup);
                    writer.lsMWEnLGYY(-2);
                    writer.NQlW8PKqL2(OpCodes.Stfld, iterator.Storey.GetStateField().LuJkl1YVWf());
                }
                iterator.Storey.StoreParameters(writer);
                writer.Emit(OpCodes.Ret);
            }

            protected override void CopyTo(TreeCloning.CloneContext context, CodeModel.CodeNode node)
            {
                // Cloning is not supported for this generated body.
                throw new System.NotSupportedException();
            }
        }

        /// <summary>
        /// Where MoveNext resumes, by state: 0 at the start of the body, then one place after each
        /// yield return, in the order they are written; filled while MoveNext is written.
        /// </summary>
        public System.Collections.Generic.List<Label> ResumePoints;

        /// <summary>
        /// The place in MoveNext where the state is read and control goes to its resume point.
        /// </summary>
        private Label dispatch;

        /// <summary>
        /// A protected region (try) of MoveNext. A resume point inside one is reached through its
        /// first instruction (Entry), which goes to the region's own dispatch (Dispatch, written
        /// when its guarded code ends) and from there to the resume point or the region's code
        /// (BodyStart). Its finally part is skipped while MoveNext suspends (a yield return).
        /// </summary>
        private sealed class Region
        {
            public Label Entry;
            public Label BodyStart;
            public Label Dispatch;
            public Label End;
            public Label? FinallyEnd;
            public bool Dispatched;
        }

        /// <summary>
        /// The writer of MoveNext, the regions open in it (outermost first) and, by state, the
        /// regions around each resume point.
        /// </summary>
        private ILWriting.ILWriter moveNext;
        private readonly System.Collections.Generic.List<Region> regions = new System.Collections.Generic.List<Region>();
        private System.Collections.Generic.List<Region[]> resumeRegions;

        /// <summary>
        /// Locals of MoveNext: the state being resumed (until its resume point is reached) and
        /// whether MoveNext is suspending, which skips the finally parts it leaves.
        /// </summary>
        private LocalBuilder resumeState;
        private LocalBuilder suspending;
        private Label answerTrue;
        private Label answerFalse;

        /// <summary>
        /// The start of MoveNext: control goes to the dispatch written at its end, and the body
        /// starts at resume point 0.
        /// </summary>
        public void EmitResumeStart(ILWriting.ILWriter writer)
        {
            writer.IteratorScope = this;
            moveNext = writer;
            ResumePoints = new System.Collections.Generic.List<Label>();
            resumeRegions = new System.Collections.Generic.List<Region[]>();
            resumeState = writer.DeclareLocal(typeof(int));
            suspending = writer.DeclareLocal(typeof(bool));
            answerTrue = writer.DefineLabel();
            answerFalse = writer.DefineLabel();
            dispatch = writer.DefineLabel();
            writer.Emit(OpCodes.Br, dispatch);
            AddResumePoint(writer);
        }

        /// <summary>
        /// Marks the next resume point here and returns its state. A resume inside a region
        /// ends its dispatch here; a resume run by Dispose answers false at once, leaving the
        /// regions around through their finally parts.
        /// </summary>
        public int AddResumePoint(ILWriting.ILWriter writer)
        {
            Label resume = writer.DefineLabel();
            writer.oS7WuI0jvh(resume);
            ResumePoints.Add(resume);
            resumeRegions.Add(regions.ToArray());
            if (regions.Count > 0)
            {
                writer.lsMWEnLGYY(-1);
                writer.EmitLocal(OpCodes.Stloc, resumeState);
            }
            Label run = writer.DefineLabel();
            writer.W8fWkdmrPt();
            writer.NQlW8PKqL2(OpCodes.Ldfld, Storey.WriteAccessor().LuJkl1YVWf());
            writer.Emit(OpCodes.Brfalse, run);
            writer.Emit(regions.Count > 0 ? OpCodes.Leave : OpCodes.Br, answerFalse);
            writer.oS7WuI0jvh(run);
            return ResumePoints.Count - 1;
        }

        /// <summary>
        /// yield return: the value becomes Current, the state the next resume point, and MoveNext
        /// answers true, leaving the regions around without their finally parts; it goes on
        /// there when called again.
        /// </summary>
        public void EmitYieldReturn(ILWriting.ILWriter writer, ExpressionModel.Expression2 value)
        {
            writer.W8fWkdmrPt();
            value.Emit(writer);
            writer.NQlW8PKqL2(OpCodes.Stfld, Storey.ReadAccessor().LuJkl1YVWf());
            writer.W8fWkdmrPt();
            writer.lsMWEnLGYY(ResumePoints.Count);
            writer.NQlW8PKqL2(OpCodes.Stfld, Storey.GetStateField().LuJkl1YVWf());
            if (regions.Count > 0)
            {
                writer.lsMWEnLGYY(1);
                writer.EmitLocal(OpCodes.Stloc, suspending);
                writer.Emit(OpCodes.Leave, answerTrue);
            }
            else
            {
                writer.lsMWEnLGYY(1);
                writer.Emit(OpCodes.Ret);
            }
            AddResumePoint(writer);
        }

        /// <summary>
        /// yield break, and the end of the body: MoveNext answers false (the state is already
        /// -1, the finished state); inside a region it leaves through the finally parts.
        /// </summary>
        public static void EmitYieldBreak(ILWriting.ILWriter writer)
        {
            OwnerType iterator = writer.IteratorScope as OwnerType;
            if (iterator != null && ReferenceEquals(writer, iterator.moveNext) && iterator.regions.Count > 0)
            {
                writer.Emit(OpCodes.Leave, iterator.answerFalse);
                return;
            }
            writer.lsMWEnLGYY(0);
            writer.Emit(OpCodes.Ret);
        }

        /// <summary>
        /// The end of MoveNext: the body's end answers false; the dispatch reads the state, sets
        /// the finished state (-1) for the run, and goes to the state's resume point (or the
        /// outermost region around it), or answers false for any other state.
        /// </summary>
        public void EmitResumeEnd(ILWriting.ILWriter writer)
        {
            writer.oS7WuI0jvh(answerFalse);
            EmitYieldBreak(writer);
            writer.oS7WuI0jvh(answerTrue);
            writer.lsMWEnLGYY(1);
            writer.Emit(OpCodes.Ret);
            writer.oS7WuI0jvh(dispatch);
            writer.W8fWkdmrPt();
            writer.NQlW8PKqL2(OpCodes.Ldfld, Storey.GetStateField().LuJkl1YVWf());
            writer.EmitLocal(OpCodes.Stloc, resumeState);
            writer.W8fWkdmrPt();
            writer.lsMWEnLGYY(-1);
            writer.NQlW8PKqL2(OpCodes.Stfld, Storey.GetStateField().LuJkl1YVWf());
            writer.EmitLocal(OpCodes.Ldloc, resumeState);
            writer.EmitSwitch(OpCodes.Switch, DispatchTable(-1, default(Label)));
            EmitYieldBreak(writer);
        }

        /// <summary>
        /// Where the dispatch at depth sends each state: its resume point where it lies directly
        /// there, else the entry of the next region around it; a state outside goes to outside.
        /// </summary>
        private Label[] DispatchTable(int depth, Label outside)
        {
            Label[] table = new Label[ResumePoints.Count];
            for (int state = 0; state < table.Length; state++)
            {
                Region[] around = resumeRegions[state];
                if (depth >= 0 && (around.Length <= depth || around[depth] != regions[depth]))
                {
                    table[state] = outside;
                }
                else
                {
                    table[state] = around.Length == depth + 1 ? ResumePoints[state] : around[depth + 1].Entry;
                }
            }
            return table;
        }

        /// <summary>
        /// A region opens in MoveNext (end is where its code ends): its first instruction goes to
        /// its dispatch.
        /// </summary>
        internal void BeginRegion(ILWriting.ILWriter writer, Label end)
        {
            if (!ReferenceEquals(writer, moveNext))
            {
                return;
            }
            Region region = new Region { Entry = writer.DefineLabel(), BodyStart = writer.DefineLabel(), Dispatch = writer.DefineLabel(), End = end };
            writer.MarkLabel(region.Entry);
            writer.Emit(OpCodes.Br, region.Dispatch);
            writer.MarkLabel(region.BodyStart);
            regions.Add(region);
        }

        /// <summary>
        /// The guarded code of the innermost region ends (its first catch or finally part
        /// follows): the region's dispatch is written after it, reached from its entry alone.
        /// </summary>
        internal void EndRegionCode(ILWriting.ILWriter writer)
        {
            if (!ReferenceEquals(writer, moveNext) || regions.Count == 0 || regions[regions.Count - 1].Dispatched)
            {
                return;
            }
            Region region = regions[regions.Count - 1];
            region.Dispatched = true;
            writer.Emit(OpCodes.Leave, region.End);
            writer.MarkLabel(region.Dispatch);
            writer.EmitLocal(OpCodes.Ldloc, resumeState);
            writer.EmitSwitch(OpCodes.Switch, DispatchTable(regions.Count - 1, region.BodyStart));
            writer.Emit(OpCodes.Br, region.BodyStart);
        }

        /// <summary>
        /// The finally part of the innermost region starts: it is skipped while MoveNext suspends.
        /// </summary>
        internal void BeginFinallyPart(ILWriting.ILWriter writer)
        {
            if (!ReferenceEquals(writer, moveNext) || regions.Count == 0)
            {
                return;
            }
            Region region = regions[regions.Count - 1];
            region.FinallyEnd = writer.DefineLabel();
            writer.EmitLocal(OpCodes.Ldloc, suspending);
            writer.Emit(OpCodes.Brtrue, region.FinallyEnd.Value);
        }

        /// <summary>
        /// The innermost region ends.
        /// </summary>
        internal void EndRegion(ILWriting.ILWriter writer)
        {
            if (!ReferenceEquals(writer, moveNext) || regions.Count == 0)
            {
                return;
            }
            Region region = regions[regions.Count - 1];
            if (region.FinallyEnd.HasValue)
            {
                writer.MarkLabel(region.FinallyEnd.Value);
            }
            regions.RemoveAt(regions.Count - 1);
        }

        /// <summary>
        /// The Dispose body: marks the iterator as disposing and runs MoveNext once, which
        /// resumes at the state's resume point only to leave the regions around it through their
        /// finally parts, and leaves the finished state (-1), so that no later MoveNext resumes it.
        /// </summary>
        public void EmitDispose(ILWriting.ILWriter writer)
        {
            writer.W8fWkdmrPt();
            writer.lsMWEnLGYY(1);
            writer.NQlW8PKqL2(OpCodes.Stfld, Storey.WriteAccessor().LuJkl1YVWf());
            writer.W8fWkdmrPt();
            writer.Emit(OpCodes.Call, Storey.ResumeMethod.GetMethodBuilder());
            writer.Emit(OpCodes.Pop);
        }
    }
}
