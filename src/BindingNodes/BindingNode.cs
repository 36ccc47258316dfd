/*
 * A local declared in a block: its name, type, where it was written and how it may be used (by
 * reference, read-only, bound in a using or foreach, compiler generated). References to it are made
 * through CreateReference; it gets its slot when it is first emitted, unless a command, such as
 * the static field of a console variable, has taken over its storage, which loads and stores use.
 */
using App.Tree;
using Context;
using Data.Options;
using ModelTypes;
using ILWriting;
using ExpressionModel;

namespace BindingNodes
{
    public class BindingNode : Diagnostics.DiagnosticContext, Symbols.NamedSymbol
    {
        [System.Flags]
        public enum InvocationFlags
        {
            None = 0,
            Bound = 1,
            Local = 2,
            Scoped = 4,
            ReadOnly = 8,
            Ref = 16,
            Out = 32,
            Deferred = 64,
            DeferredBinding = 128,
            PendingUpdate = 256,
            Resolved = 512,
            Inferred = 1024,
            Constant = 2048,
            Generated = 4096
        }

        /// <summary>
        /// An expression that reads or writes the local; it has the local's type, taken again when
        /// it is resolved (an inferred local is typed after the reference is made). Its value or,
        /// for ref and out arguments, its address is loaded from the local's storage.
        /// </summary>
        public sealed class Reference : Expression2, AddressableValues.BoxingSite
        {
            private readonly BindingNode local;

            public Reference(BindingNode local, SourceLocation location)
            {
                this.local = local;
                this.location = location;
                Type = local.Type;
            }

            protected override Expression2 ResolveNode(OptionSet options)
            {
                Type = local.Type;
                return this;
            }

            public override void Emit(ILWriter writer)
            {
                local.EmitLoad(writer, false);
            }

            public void EmitWithTarget(ILWriter writer, VarianceAndAddressFlags.EmitFlags flags)
            {
                local.EmitLoad(writer, (flags & VarianceAndAddressFlags.EmitFlags.Address) != 0);
            }

            // As an assignment target (the last step of Assign and of Bind, which a name that
            // finds the local takes): resolved like a read.
            public override Expression2 Rewrite(OptionSet options, Expression2 value)
            {
                Type = local.Type;
                return this;
            }

            // As an assignment target: the value on the stack goes into the local.
            public override void Assign(ILWriter writer)
            {
                local.EmitStore(writer);
            }
        }

        private readonly LayoutNode scope;
        private readonly string name;
        private InvocationFlags flags;
        private readonly SourceLocation position;
        private object command;
        private System.Reflection.Emit.LocalBuilder slot;
        public TypeInfo Type;

        /// <summary>
        /// The definite-assignment entry of the local, made when it is resolved.
        /// </summary>
        public SymbolModel.SymbolEntry Info;

        /// <summary>
        /// The definite-assignment entry (Info), as the users of the block's `this` variable read it.
        /// </summary>
        public SymbolModel.SymbolEntry SymbolInfo
        {
            get { return Info; }
        }

        public BindingNode(LayoutNode scope, string name, SourceLocation position) : this(scope, name, InvocationFlags.None, position)
        {
        }

        public BindingNode(LayoutNode scope, string name, InvocationFlags flags, SourceLocation position)
        {
            this.scope = scope;
            this.name = name;
            this.flags = flags;
            this.position = position;
        }

        /// <summary>
        /// A compiler-generated local of the given type, with no name of its own. Used is set when
        /// the local counts as read already, so no unused warning is given.
        /// </summary>
        public static BindingNode Create(TypeInfo type, LayoutNode scope, SourceLocation position, bool used)
        {
            BindingNode local = new BindingNode(scope, null, InvocationFlags.Generated | (used ? InvocationFlags.Bound : InvocationFlags.None), position);
            local.Type = type;
            return local;
        }

        public static BindingNode CreateTemporary(TypeInfo type, LayoutNode scope, SourceLocation position, bool used)
        {
            return Create(type, scope, position, used);
        }

        public static BindingNode FromType(TypeInfo type, LayoutNode scope, SourceLocation position, bool used)
        {
            return Create(type, scope, position, used);
        }

        public static BindingNode eqK4FW5CtKA(TypeInfo type, LayoutNode scope, SourceLocation position, bool used)
        {
            return Create(type, scope, position, used);
        }

        public string GetName()
        {
            return name;
        }

        public string Name()
        {
            return name;
        }

        public SourceLocation GetPosition()
        {
            return position;
        }

        public override SourceLocation GetLocation()
        {
            return position;
        }

        // The block the local is declared in, where code sees it.
        public override LayoutNode GetNode()
        {
            return scope;
        }

        /// <summary>
        /// A declared local can always be referred to.
        /// </summary>
        public override bool IsAvailable()
        {
            return true;
        }

        public SourceLocation DeclaredAt()
        {
            return position;
        }

        public bool IsInferred()
        {
            return (flags & InvocationFlags.Inferred) != 0;
        }

        public bool IsConstant()
        {
            return (flags & InvocationFlags.Constant) != 0;
        }

        /// <summary>
        /// A local is typed once its type is known, written or inferred.
        /// </summary>
        public bool IsTyped()
        {
            return Type != null;
        }

        public bool IsByRef()
        {
            return (flags & InvocationFlags.Ref) != 0;
        }

        public bool IsResolved()
        {
            return (flags & InvocationFlags.Resolved) != 0;
        }

        /// <summary>
        /// Marks whether the local is bound to a value right now; a temporary is unbound once the
        /// expression that used it is done.
        /// </summary>
        public void SetBound(bool value)
        {
            if (value)
                flags |= InvocationFlags.Bound;
            else
                flags &= ~InvocationFlags.Bound;
        }

        public SymbolModel.SymbolEntry GetSymbol()
        {
            return Info;
        }

        /// <summary>
        /// Prepares the flow analysis of the local: it gets the entry that tracks whether it has
        /// been assigned.
        /// </summary>
        public void Resolve(Visitation.EmitContext context)
        {
            if (Info == null)
                Info = new SymbolModel.SymbolEntry();
        }

        public void PrepareAnalysis(Visitation.EmitContext context)
        {
            Resolve(context);
        }

        public void MarkResolved()
        {
            flags |= InvocationFlags.Resolved;
        }

        /// <summary>
        /// Hands the local's storage to a command, such as a field that replaces the local slot.
        /// </summary>
        public void SetCommand(object value)
        {
            command = value;
        }

        /// <summary>
        /// A reference to this local at the given place.
        /// </summary>
        public override Expression2 CreateReference(OptionSet options, SourceLocation location)
        {
            return new Reference(this, location);
        }

        /// <summary>
        /// Declares the local's slot in the method being written, once.
        /// </summary>
        public void Emit(ILWriter writer)
        {
            if (slot != null)
                return;
            slot = writer.DeclareLocal(Type);
            // In an iterator's MoveNext the value lives in a field of the iterator class, kept
            // across yields; the slot then only carries a stored value under `this`.
            IteratorMethods.OwnerType iterator = writer.IteratorScope as IteratorMethods.OwnerType;
            if (iterator != null)
                hoisted = iterator.Storey.HoistLocal(name, Type);
        }

        /// <summary>
        /// The field of the iterator class that holds the local; null for a local kept in its slot.
        /// </summary>
        private AttributeRecords.AccessorMethod hoisted;

        public void DeclareLocal(ILWriter writer)
        {
            Emit(writer);
        }

        /// <summary>
        /// The local's slot; null until Emit has declared it.
        /// </summary>
        public System.Reflection.Emit.LocalBuilder GetSlot()
        {
            return slot;
        }

        /// <summary>
        /// The static field that holds the local when a command (the console's top-level
        /// variables) has taken over its storage, defined on first use; null for a local slot.
        /// </summary>
        private System.Reflection.FieldInfo GetStaticField()
        {
            HoistedLocals.EmitCommand field = command as HoistedLocals.EmitCommand;
            if (field == null)
                return null;
            field.Field.Define();
            return field.Field.GetFieldInfo();
        }

        /// <summary>
        /// Loads the local's value, or with address its address, from its static field or its slot.
        /// </summary>
        public void EmitLoad(ILWriter writer, bool address)
        {
            System.Reflection.FieldInfo field = GetStaticField();
            if (field != null)
            {
                writer.Emit(address ? System.Reflection.Emit.OpCodes.Ldsflda : System.Reflection.Emit.OpCodes.Ldsfld, field);
                return;
            }
            Emit(writer);
            if (hoisted != null)
            {
                writer.W8fWkdmrPt();
                writer.NQlW8PKqL2(address ? System.Reflection.Emit.OpCodes.Ldflda : System.Reflection.Emit.OpCodes.Ldfld, hoisted.LuJkl1YVWf());
                return;
            }
            writer.Emit(address ? System.Reflection.Emit.OpCodes.Ldloca : System.Reflection.Emit.OpCodes.Ldloc, slot);
        }

        /// <summary>
        /// Stores the value on the stack into the local: its static field or its slot.
        /// </summary>
        public void EmitStore(ILWriter writer)
        {
            System.Reflection.FieldInfo field = GetStaticField();
            if (field != null)
            {
                writer.Emit(System.Reflection.Emit.OpCodes.Stsfld, field);
                return;
            }
            Emit(writer);
            writer.Emit(System.Reflection.Emit.OpCodes.Stloc, slot);
            if (hoisted != null)
            {
                writer.W8fWkdmrPt();
                writer.Emit(System.Reflection.Emit.OpCodes.Ldloc, slot);
                writer.NQlW8PKqL2(System.Reflection.Emit.OpCodes.Stfld, hoisted.LuJkl1YVWf());
            }
        }

        /// <summary>
        /// A further variable of the declaration that first belongs to: it shares that variable's scope
        /// and kind.
        /// </summary>
        public BindingNode(BindingNode first, string name, SourceLocation position) : this(first.scope, name, first.flags, position)
        {
        }
    }
}
