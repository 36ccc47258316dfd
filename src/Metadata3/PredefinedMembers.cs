/*
 * The members of core-library types the compiler calls or reads itself (the activator, the empty
 * string field, delegate combine (Addition) and remove (Subtraction), the attribute and factory helpers...). Each entry is filled in when the core
 * library is imported; an entry the library lacks stays null, and its users then fall back or
 * emit nothing.
 */
using Context;

namespace Metadata3
{
    public class PredefinedMembers
    {
        public readonly PredefinedMember<Metadata2.AttributeBuilderSource> DebuggerBrowsableConstructor = new PredefinedMember<Metadata2.AttributeBuilderSource>();
        public readonly PredefinedMember<Metadata2.AttributeBuilderSource> DecimalConstantAttributeConstructor = new PredefinedMember<Metadata2.AttributeBuilderSource>();
        public readonly PredefinedMember<Metadata2.AttributeBuilderSource> FactoryMethod = new PredefinedMember<Metadata2.AttributeBuilderSource>();
        public readonly PredefinedMember<Metadata2.AttributeBuilderSource> Activator = new PredefinedMember<Metadata2.AttributeBuilderSource>();
        public readonly PredefinedMember<Metadata2.AttributeBuilderSource> DecimalFromIntConstructor = new PredefinedMember<Metadata2.AttributeBuilderSource>();
        public readonly PredefinedMember<Metadata2.AttributeBuilderSource> DecimalFromLongConstructor = new PredefinedMember<Metadata2.AttributeBuilderSource>();
        public readonly PredefinedMember<Metadata2.AttributeBuilderSource> DecimalFromPartsConstructor = new PredefinedMember<Metadata2.AttributeBuilderSource>();
        public readonly PredefinedMember<Metadata2.AttributeBuilderSource> InterlockedCompareExchange = new PredefinedMember<Metadata2.AttributeBuilderSource>();
        public readonly PredefinedMember<Metadata2.AttributeBuilderSource> Dispose = new PredefinedMember<Metadata2.AttributeBuilderSource>();
        public readonly PredefinedMember<Metadata2.AttributeBuilderSource> Addition = new PredefinedMember<Metadata2.AttributeBuilderSource>();
        public readonly PredefinedMember<Metadata2.AttributeBuilderSource> Subtraction = new PredefinedMember<Metadata2.AttributeBuilderSource>();
        public readonly PredefinedMember<qthUJsKbGN9FWN4iZfm.CallbackHandle> StringEmpty = new PredefinedMember<qthUJsKbGN9FWN4iZfm.CallbackHandle>();

        /// <summary>
        /// The generic activator method (new T() for a type parameter), or null.
        /// </summary>
        public Metadata2.AttributeBuilderSource FindActivator(SourceLocation location)
        {
            return Activator.Resolve(location);
        }
    }

    public class PredefinedMember<T> where T : class
    {
        private T member;

        public T Get()
        {
            return member;
        }

        public void Set(T value)
        {
            member = value;
        }

        /// <summary>
        /// The member for a use at location; null when the core library lacks it.
        /// </summary>
        public T Resolve(SourceLocation location)
        {
            return member;
        }

        public T Lookup(SourceLocation location)
        {
            return Resolve(location);
        }

        public T Find(SourceLocation location)
        {
            return Resolve(location);
        }
    }
}
