/*
 * Turns a value holder into a pipeline node that forwards its type information, identifier and
 * state to that holder. Materialize is the only way to get a value: it prepares the options and
 * attaches the holder, then either returns this node marked pending or resolves the holder into a
 * new typed node.
 */
using System;
using System.Runtime.CompilerServices;
using TypeArgumentLists;
using Data.Options;
using ModelTypes;
using ILWriting;
using Dynamic.Conversion;
using Messages;
using NameExpressions;
using MemberExpressions;
using ConstantFields;
using ExpressionModel;

namespace ConstantMemberExpressions
{
    internal class WrappedReader : Comparer
    {
        /// <summary>
        /// Readonly, so it cannot be reassigned after construction; every forwarding member reads
        /// through it.
        /// </summary>
        private readonly ValueHolder _holder;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string Caption()
        {
            return StringTable.Get(96496);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool CanWrite()
        {
            // Tied to CanRead, so it returns false while CanRead returns true.
            return !CanRead();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool CanRead()
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override TypeInfo GetSourceInfo()
        {
            return _holder.GetTypeInfo();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Expression2 Read(OptionSet a)
        {
            throw new NotSupportedException(StringTable.Get(14504));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override Expression2 Materialize(OptionSet a)
        {
            // Prepare and Attach run before the branch, so both the deferred and the immediate
            // paths see the holder attached to the options.
            Prepare(a, null);
            Attach<ValueHolder>(a, _holder);
            // HasAll needs every given flag; with Deferred set, nothing is resolved here and the
            // node carries only the holder's value type.
            if (a.HasAll(OptionSet.OptionFlags.Deferred))
            {
                State = EmitState.Pending;
                ResultType = _holder.GetValueType();
                return this;
            }

            // Otherwise the holder resolves at once, and its value goes into a new typed node that
            // keeps this node's Binding.
            ValueNode b = _holder.Resolve(a);
            return ValueNode.CreateTypedNode(_holder.GetValueType(), b.GetValue(), Binding);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Write(ILWriter a)
        {
            throw new NotSupportedException();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string Identifier()
        {
            return _holder.Identifier();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SetState(OptionSet a, StateValue b)
        {
            // The state value is unwrapped before the holder receives it.
            _holder.SetState(a, b.Unwrap());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Register(OptionSet a, TypeGroup b)
        {
            // Uses the same string-table entry that Caption returns, keyed by the holder's
            // identifier.
            Expression2.RegisterNode(a, StringTable.Get(96496), Identifier(), Binding);
        }
    }
}
