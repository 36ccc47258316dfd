/*
 * The rest of IteratorEmitScope: how the class and its generated members are made. The class is
 * made for one iterator (OwnerType) inside the type that declares the iterator method; it keeps
 * the state field, and its Dispose method (InitializerBuilder) lets the iterator write the
 * dispose code. The GetEnumerator body (AccessorBody), the call of the generic GetEnumerator
 * (FieldReader) and the read of the current-value field (FieldWriter) are made here.
 */
namespace StoreyClasses
{
    using System.Collections.Generic;
    using System.Reflection.Emit;

    internal partial class IteratorEmitScope
    {
        [System.ThreadStatic]
        private static int count;

        public IteratorEmitScope(IteratorMethods.OwnerType owner, Emit.Generated.ProxyTypeBase host)
        {
            this.owner = owner;
            ((MemberModel.CacheBackend)this).Parent = host;
            ContainingType = host;
            // Nested in the declaring type, whose names it sees.
            EnclosingContainer = host;
            module = host.FindModule();
            diagnostics = host.FindDiagnosticSink();
            location = owner.Method.irVa6s446EH();
            name = "<" + owner.Method.GetName() + ">" + (count++).ToString(System.Globalization.CultureInfo.InvariantCulture);
            modifiers = ModifierFlags.ModifierFlags.PRIVATE | ModifierFlags.ModifierFlags.COMPILER_GENERATED;
            ownerMethod = owner.Method as GeneratedMethods.MethodBody;
            // Each parameter of the iterator method is kept in a field of the class, which the
            // body (run by MoveNext) reads instead of the argument.
            Signatures.MethodSignature parameters = owner.Method.Parameters;
            if (parameters != null && parameters.GetCount() > 0 && owner.Body != null)
            {
                kWYwQysWoj = new List<ParameterBinding.ParameterHandler>(parameters.GetCount());
                for (int i = 0; i < parameters.GetCount(); i++)
                {
                    AttributeRecords.AccessorMethod field = AddField(parameters.GetParameters()[i].GetName(), new Rewriting.PassthroughNode(parameters.GetTypes()[i], location));
                    kWYwQysWoj.Add(new ParameterBinding.ParameterHandler(this, field, new Hosting.ParameterNode(owner.Body, i, location), false));
                }
            }
        }

        /// <summary>
        /// The iterator keeps its state (the resume point, -2 before GetEnumerator) in a field.
        /// </summary>
        protected override bool KeepsState()
        {
            return true;
        }

        private partial class AccessorBuilder
        {
            private sealed partial class AccessorBody
            {
                public AccessorBody(IteratorEmitScope scope, StateMachineRewriting.StateMachineEmitter method)
                {
                    this.scope = scope;
                    this.method = method;
                    Target = scope.irVa6s446EH();
                }

                /// <summary>
                /// The body ends in a return on every path.
                /// </summary>
                protected override bool TryMatch(FlowAnalysis.CanHandleContext context)
                {
                    return true;
                }
            }
        }

        /// <summary>
        /// The public Dispose method of the iterator class: it adds itself to the class's members
        /// and holds the statement that lets the iterator write the dispose code.
        /// </summary>
        private partial class InitializerBuilder
        {
            public InitializerBuilder(IteratorEmitScope host)
                : base(host, null, new Rewriting.PassthroughNode(host.FindModule().G7lnXCPPq9().HkO4KD7DopU, host.irVa6s446EH()), ModifierFlags.ModifierFlags.PUBLIC | ModifierFlags.ModifierFlags.DEBUGGER_HIDDEN, new MemberNames.CacheOptions(DisposeName(host), host.irVa6s446EH()), (App.Tree.LayoutNode.NodeFlags)0)
            {
                host.YcEePfJ7lW().Add((MemberModel.CacheBackend)this);
                Body.AppendChild(new InitializerBody(host.owner, host.irVa6s446EH()));
            }

            /// <summary>
            /// The name of the one method of the disposable interface the class implements.
            /// </summary>
            private static string DisposeName(IteratorEmitScope host)
            {
                return nameof(System.IDisposable.Dispose);
            }

            private sealed partial class InitializerBody
            {
                public InitializerBody(IteratorMethods.OwnerType owner, Context.SourceLocation location)
                {
                    this.owner = owner;
                    Target = location;
                }

                /// <summary>
                /// Control goes on after the dispose code.
                /// </summary>
                protected override bool TryMatch(FlowAnalysis.CanHandleContext context)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// The field that keeps parameter index of the iterator method, for a use of it in the
        /// body (host); null for any other parameter.
        /// </summary>
        public override AttributeRecords.AccessorMethod GetHoistedParameter(Hosting.EmitterHost host, int index)
        {
            if (kWYwQysWoj == null || !ReferenceEquals(host, owner.Body) || index >= kWYwQysWoj.Count)
            {
                return null;
            }
            return kWYwQysWoj[index].Field;
        }

        /// <summary>
        /// Writes into the new iterator, which is on the stack, the value of each parameter and
        /// of its copy.
        /// </summary>
        public void StoreParameters(ILWriting.ILWriter writer)
        {
            if (kWYwQysWoj == null)
            {
                return;
            }
            List<ParameterBinding.ParameterHandler> all = new List<ParameterBinding.ParameterHandler>(kWYwQysWoj);
            if (parameterCopies != null)
            {
                all.AddRange(parameterCopies);
            }
            foreach (ParameterBinding.ParameterHandler parameter in all)
            {
                if (parameter != null)
                {
                    writer.Emit(OpCodes.Dup);
                    parameter.EmitStore(writer, null);
                }
            }
        }

        /// <summary>
        /// MoveNext: the iterator method's body between the resume start and end that the
        /// iterator writes.
        /// </summary>
        protected override void AddResumeMethod()
        {
            ResumeMethod = new ResumeBuilder(this);
        }

        /// <summary>
        /// MoveNext, which Dispose runs to leave the body through its finally parts.
        /// </summary>
        internal GeneratedMethods.MethodBody ResumeMethod;

        /// <summary>
        /// The public MoveNext method of the iterator class, answering whether an item was
        /// yielded; it adds itself to the class's members.
        /// </summary>
        private sealed class ResumeBuilder : StateMachineRewriting.StateMachineEmitter
        {
            public ResumeBuilder(IteratorEmitScope host)
                : base(host, null, new Rewriting.PassthroughNode(host.FindModule().G7lnXCPPq9().TkN4K4He9Ca, host.irVa6s446EH()), ModifierFlags.ModifierFlags.PUBLIC, new MemberNames.CacheOptions(nameof(System.Collections.IEnumerator.MoveNext), host.irVa6s446EH()), (App.Tree.LayoutNode.NodeFlags)0)
            {
                host.YcEePfJ7lW().Add((MemberModel.CacheBackend)this);
                Body.AppendChild(new ResumeEdge(host.owner, true, host.irVa6s446EH()));
                if (host.owner.Body != null)
                {
                    Body.AppendChild(host.owner.Body);
                }
                Body.AppendChild(new ResumeEdge(host.owner, false, host.irVa6s446EH()));
            }
        }

        /// <summary>
        /// The start (dispatch jump, resume point 0) or the end (answer false, the dispatch) of
        /// MoveNext.
        /// </summary>
        private sealed class ResumeEdge : CodeModel.CodeNode
        {
            private readonly IteratorMethods.OwnerType owner;
            private readonly bool start;

            public ResumeEdge(IteratorMethods.OwnerType owner, bool start, Context.SourceLocation location)
            {
                this.owner = owner;
                this.start = start;
                Target = location;
            }

            protected override void CopyTo(TreeCloning.CloneContext context, CodeModel.CodeNode node)
            {
                // Cloning is not supported for this generated body either.
                throw new System.NotSupportedException();
            }

            public override bool CanApply(Visitation.EmitContext context)
            {
                return true;
            }

            /// <summary>
            /// Control goes on after the start; the end returns.
            /// </summary>
            protected override bool TryMatch(FlowAnalysis.CanHandleContext context)
            {
                return !start;
            }

            protected override void EmitBody(ILWriting.ILWriter writer)
            {
                if (start)
                {
                    owner.EmitResumeStart(writer);
                }
                else
                {
                    owner.EmitResumeEnd(writer);
                }
            }
        }

        /// <summary>
        /// A field for a local of the body, whose value MoveNext keeps across yields; defined at
        /// once, MoveNext being written (outside the members, which are being emitted). Its name
        /// is one no source can name.
        /// </summary>
        public AttributeRecords.AccessorMethod HoistLocal(string localName, ModelTypes.TypeInfo type)
        {
            AttributeRecords.AccessorMethod field = new AttributeRecords.AccessorMethod(this, new Rewriting.PassthroughNode(type, location), ModifierFlags.ModifierFlags.PUBLIC | ModifierFlags.ModifierFlags.COMPILER_GENERATED, new MemberNames.CacheOptions("<" + localName + ">" + (hoistedLocals++).ToString(System.Globalization.CultureInfo.InvariantCulture), location), null);
            field.Define();
            return field;
        }

        private int hoistedLocals;

        private partial class FieldReader
        {
            public FieldReader(GeneratedMethods.MethodBody method, Context.SourceLocation location)
                : base(new List<ModelMembers.ArrayNode>(), null, location)
            {
                this.method = method;
            }
        }

        private partial class FieldWriter
        {
            public FieldWriter(AttributeRecords.AccessorMethod accessor, Context.SourceLocation location)
                : base(accessor, location)
            {
                this.accessor = accessor;
            }
        }
    }
}
