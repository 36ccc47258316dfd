/*
 * Base of the expressions that name a storage location: a local, a parameter or the current
 * instance. They can be read, assigned and have their address taken, carry the definite-assignment
 * entry of what they name, and tell how their value is emitted through an emit handler.
 */
using BindingNodes;
using VarianceAndAddressFlags;
using ILWriting;
using Expressions.Compilation;
using AddressableValues;
using ProxyCore;
using SymbolModel;
using ExpressionModel;

namespace Generics
{
    public abstract class GenericParamRef : Expression2, BoxingSite
    {
        private bool locked;

        /// <summary>
        /// The name shown for the location in messages.
        /// </summary>
        public abstract string GetDisplayName();

        /// <summary>
        /// Whether the location was made by the compiler rather than written.
        /// </summary>
        public abstract bool IsSynthetic();

        public abstract void SetRefFlag(bool value);

        /// <summary>
        /// Whether the location holds a reference to the storage rather than the value.
        /// </summary>
        public abstract bool IsRef { get; }

        /// <summary>
        /// Whether the location is a constant that is folded instead of read.
        /// </summary>
        public abstract bool IsLiteral();

        /// <summary>
        /// The handler that writes the location's value when nothing else takes over its storage.
        /// </summary>
        protected abstract EmitHandler GetDefaultKind();

        /// <summary>
        /// The definite-assignment entry of the location; null when it is not tracked.
        /// </summary>
        public virtual SymbolEntry GetSymbol()
        {
            return null;
        }

        /// <summary>
        /// The proxy type that owns the location when it is captured by the given body; null when
        /// it is not captured.
        /// </summary>
        public virtual ProxyBase FindOwner(ExpressionRewriter rewriter)
        {
            return null;
        }

        /// <summary>
        /// The declared local this refers to; null for parameters and the current instance.
        /// </summary>
        public virtual BindingNode GetDeclaration()
        {
            return null;
        }

        /// <summary>
        /// Whether the location is read-only here, as a foreach or using variable is.
        /// </summary>
        public bool xUAa6fyjsqF()
        {
            return locked;
        }

        public bool IsLocked()
        {
            return locked;
        }

        public void SetLocked(bool value)
        {
            locked = value;
        }

        /// <summary>
        /// Pushes the value of the location (the last emit step, so a kind that writes itself
        /// otherwise overrides an earlier one).
        /// </summary>
        public override void WriteIL(ILWriter writer)
        {
            EmitWithTarget(writer, default(EmitFlags));
        }

        /// <summary>
        /// Pushes the address of the location.
        /// </summary>
        public void EmitAddress(ILWriter writer)
        {
            EmitWithTarget(writer, EmitFlags.Address);
        }

        /// <summary>
        /// Writes the location through its emit handler: the default path for a value, the
        /// fallback path when its address is wanted.
        /// </summary>
        public void EmitWithTarget(ILWriter writer, EmitFlags flags)
        {
            EmitHandler handler = GetDefaultKind();
            if ((flags & EmitFlags.Address) != 0)
                handler.ExecuteFallback(writer);
            else
                handler.ExecuteDefault(writer);
        }
    }
}
