/*
 * The members of the async method builders an async method's state machine calls (create, start,
 * set result/exception, set state machine, await-on-completed, the Task property), one lazy
 * binding each; the module fills them in when the core library is imported, and each resolves
 * its member on first Get().
 */
namespace LazyBindings
{
    internal class ServiceHost
    {
        // void-returning async method builder: Create, Start, SetException, SetResult, SetStateMachine
        public LazyBinding<Metadata2.AttributeBuilderSource> Dependency19;
        public LazyBinding<Metadata2.AttributeBuilderSource> Dependency20;
        public LazyBinding<Metadata2.AttributeBuilderSource> Dependency21;
        public LazyBinding<Metadata2.AttributeBuilderSource> Dependency22;
        public LazyBinding<Metadata2.AttributeBuilderSource> Dependency23;
        // Task-returning builder: Create, Start, SetResult, SetException, SetStateMachine
        public LazyBinding<Metadata2.AttributeBuilderSource> Dependency03;
        public LazyBinding<Metadata2.AttributeBuilderSource> Dependency04;
        public LazyBinding<Metadata2.AttributeBuilderSource> Dependency05;
        public LazyBinding<Metadata2.AttributeBuilderSource> Dependency06;
        public LazyBinding<Metadata2.AttributeBuilderSource> Dependency07;
        // AwaitOnCompleted / AwaitUnsafeOnCompleted of the Task builder
        public LazyBinding<Metadata2.AttributeBuilderSource> Dependency08;
        public LazyBinding<Metadata2.AttributeBuilderSource> Dependency09;
        // Task<T> builder: Create, Start, SetResult, SetException, SetStateMachine
        public LazyBinding<Metadata2.AttributeBuilderSource> Dependency11;
        public LazyBinding<Metadata2.AttributeBuilderSource> Dependency12;
        public LazyBinding<Metadata2.AttributeBuilderSource> Dependency13;
        public LazyBinding<Metadata2.AttributeBuilderSource> Dependency14;
        public LazyBinding<Metadata2.AttributeBuilderSource> Dependency15;
        // AwaitOnCompleted / AwaitUnsafeOnCompleted of the Task<T> builder
        public LazyBinding<Metadata2.AttributeBuilderSource> Dependency16;
        public LazyBinding<Metadata2.AttributeBuilderSource> Dependency17;
        // AwaitOnCompleted / AwaitUnsafeOnCompleted of the void builder
        public LazyBinding<Metadata2.AttributeBuilderSource> Dependency24;
        public LazyBinding<Metadata2.AttributeBuilderSource> Dependency25;
        // the Task property of the Task and Task<T> builders
        public LazyBinding<G5WFhI1Chw2tshDRqQK.PropertyDefinition> Dependency10;
        public LazyBinding<G5WFhI1Chw2tshDRqQK.PropertyDefinition> Dependency18;
    }
}
