/*
 * The members of core-library types the compiler calls or reads itself (the activator, the empty
 * string field, delegate combine (Addition) and remove (Subtraction), the attribute and factory helpers...). Each entry is filled in when the core
 * library is imported; an entry the library lacks stays null, and its users then fall back or
 * emit nothing.
 */
using Context;

namespace ModuleCompilation
{
    public class PredefinedMembers
    {
        public readonly PredefinedMember<ModelMethods.AttributeBuilderSource> DebuggerBrowsableConstructor = new PredefinedMember<ModelMethods.AttributeBuilderSource>();
        public readonly PredefinedMember<ModelMethods.AttributeBuilderSource> DecimalConstantAttributeConstructor = new PredefinedMember<ModelMethods.AttributeBuilderSource>();
        public readonly PredefinedMember<ModelMethods.AttributeBuilderSource> FactoryMethod = new PredefinedMember<ModelMethods.AttributeBuilderSource>();
        public readonly PredefinedMember<ModelMethods.AttributeBuilderSource> Activator = new PredefinedMember<ModelMethods.AttributeBuilderSource>();
        public readonly PredefinedMember<ModelMethods.AttributeBuilderSource> DecimalFromIntConstructor = new PredefinedMember<ModelMethods.AttributeBuilderSource>();
        public readonly PredefinedMember<ModelMethods.AttributeBuilderSource> DecimalFromLongConstructor = new PredefinedMember<ModelMethods.AttributeBuilderSource>();
        public readonly PredefinedMember<ModelMethods.AttributeBuilderSource> DecimalFromPartsConstructor = new PredefinedMember<ModelMethods.AttributeBuilderSource>();
        public readonly PredefinedMember<ModelMethods.AttributeBuilderSource> InterlockedCompareExchange = new PredefinedMember<ModelMethods.AttributeBuilderSource>();
        public readonly PredefinedMember<ModelMethods.AttributeBuilderSource> Dispose = new PredefinedMember<ModelMethods.AttributeBuilderSource>();
        public readonly PredefinedMember<ModelMethods.AttributeBuilderSource> Addition = new PredefinedMember<ModelMethods.AttributeBuilderSource>();
        public readonly PredefinedMember<ModelMethods.AttributeBuilderSource> Subtraction = new PredefinedMember<ModelMethods.AttributeBuilderSource>();
        public readonly PredefinedMember<ModelFields.CallbackHandle> StringEmpty = new PredefinedMember<ModelFields.CallbackHandle>();

        /// <summary>
        /// The generic activator method (new T() for a type parameter), or null.
        /// </summary>
        public ModelMethods.AttributeBuilderSource FindActivator(SourceLocation location)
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
