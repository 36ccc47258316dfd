/*
 * A temporary local of one type that emitted code spills a value into and reads back: Store pops
 * the stack into it, Emit loads it, EmitWithTarget loads it or (with EmitFlags.Address) its
 * address, and Free hands the local back to the writer for reuse. The local is declared on first
 * use (Prepare declares it ahead of time).
 */
using System.Reflection.Emit;
using ILWriting;
using VarianceAndAddressFlags;
using AddressableValues;

namespace Binding
{
    public class Binder : ExpressionModel.Expression2, BoxingSite
    {
        private readonly ModelTypes.TypeInfo localType;
        private LocalBuilder local;

        public Binder(ModelTypes.TypeInfo type)
        {
            localType = type;
            Type = type;
        }

        public LocalBuilder GetLocal()
        {
            return local;
        }

        public void Prepare(ILWriter writer)
        {
            if (local == null)
            {
                local = writer.DeclareLocal(localType);
            }
        }

        public void Store(ILWriter writer)
        {
            Prepare(writer);
            writer.EmitLocal(OpCodes.Stloc, local);
        }

        public void EmitStore(ILWriter writer)
        {
            Store(writer);
        }

        public void ITJrITZwGT(ILWriter writer)
        {
            Store(writer);
        }

        public override void Emit(ILWriter writer)
        {
            Prepare(writer);
            writer.EmitLocal(OpCodes.Ldloc, local);
        }

        public void EmitIl(ILWriter writer)
        {
            Emit(writer);
        }

        public void l9saMX5GiAR(ILWriter writer)
        {
            Emit(writer);
        }

        public void Generate(ILWriter writer)
        {
            Emit(writer);
        }

        /// <summary>
        /// Loads the local's address (for a call on the value it holds).
        /// </summary>
        public void EmitAddress(ILWriter writer)
        {
            EmitWithTarget(writer, EmitFlags.Address);
        }

        public void EmitWithTarget(ILWriter writer, EmitFlags flags)
        {
            Prepare(writer);
            writer.EmitLocal((flags & EmitFlags.Address) != 0 ? OpCodes.Ldloca : OpCodes.Ldloc, local);
        }

        public void EmitSegment(ILWriter writer, EmitFlags flags)
        {
            EmitWithTarget(writer, flags);
        }

        /// <summary>
        /// Gives the local back to the writer; a later Store declares a fresh one.
        /// </summary>
        public void Free(ILWriter writer)
        {
            if (local != null)
            {
                writer.ReleaseLocal(local, localType);
                local = null;
            }
        }

        public void Release(ILWriter writer)
        {
            Free(writer);
        }
    }
}
