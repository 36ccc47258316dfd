/*
 * The rest of IteratorEmitScope: how the class and its generated members are made. The class is
 * made for one iterator (OwnerType) inside the type that declares the iterator method; it keeps
 * the state field, and its Dispose method (InitializerBuilder) lets the iterator write the
 * dispose code. The GetEnumerator body (AccessorBody), the call of the generic GetEnumerator
 * (FieldReader) and the read of the current-value field (FieldWriter) are made here.
 */
namespace llLMSPyMXAnEFE43BUp
{
    using System.Collections.Generic;

    internal partial class IteratorEmitScope
    {
        [System.ThreadStatic]
        private static int count;

        public IteratorEmitScope(MNeJ8Ly4T2iNhY6X1O5.OwnerType owner, Emit.Generated.ProxyTypeBase host)
        {
            this.owner = owner;
            ((MemberModel.CacheBackend)this).Parent = host;
            J2qWb4f34A = host;
            module = host.WQja61UN5vD();
            diagnostics = host.Tkx8iTinMg();
            location = owner.Method.irVa6s446EH();
            name = "<" + owner.Method.GetName() + ">" + (count++).ToString(System.Globalization.CultureInfo.InvariantCulture);
            modifiers = ModifierFlags.ModifierFlags.PRIVATE | ModifierFlags.ModifierFlags.COMPILER_GENERATED;
            ownerMethod = owner.Method as FJWQYbT1qJ2ZAB99GZ8.MethodBody;
            // A class: it gathers the interface methods it has to implement.
            Kind = deAGXGyztDnnCg6w7SE.TypeKind.Class;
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
                protected override bool TryMatch(Visitation2.CanHandleContext context)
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
                : base(host, null, new Rewriting.PassthroughNode(host.WQja61UN5vD().G7lnXCPPq9().HkO4KD7DopU, host.irVa6s446EH()), ModifierFlags.ModifierFlags.PUBLIC | ModifierFlags.ModifierFlags.DEBUGGER_HIDDEN, new eDFXroMjh9sgJBrG4ao.CacheOptions(DisposeName(host), host.irVa6s446EH()), (App.Tree.LayoutNode.NodeFlags)0)
            {
                host.YcEePfJ7lW().Add((MemberModel.CacheBackend)this);
                X2C4wJpbE90.AppendChild(new InitializerBody(host.owner, host.irVa6s446EH()));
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
                public InitializerBody(MNeJ8Ly4T2iNhY6X1O5.OwnerType owner, Context.SourceLocation location)
                {
                    this.owner = owner;
                    Target = location;
                }

                /// <summary>
                /// Control goes on after the dispose code.
                /// </summary>
                protected override bool TryMatch(Visitation2.CanHandleContext context)
                {
                    return false;
                }
            }
        }

        private partial class FieldReader
        {
            public FieldReader(FJWQYbT1qJ2ZAB99GZ8.MethodBody method, Context.SourceLocation location)
                : base(new List<Storage2.ArrayNode>(), null, location)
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
