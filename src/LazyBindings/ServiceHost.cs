/*
 * The members of the async method builders an async method's state machine calls (create, start,
 * set result/exception, set state machine, await-on-completed, the Task property), one lazy
 * binding each; Fill makes them when the core library is imported (AssemblyLoader), and each
 * resolves its member on first Get(). The members are named as the state machine's custom-builder
 * path names them (TypeEmitter.CanEmitMembers).
 */
using System;

namespace LazyBindings
{
    internal class ServiceHost
    {
        // void-returning async method builder: Create, Start, SetException, SetResult, SetStateMachine
        public LazyBinding<ModelMethods.AttributeBuilderSource> VoidBuilderCreate;
        public LazyBinding<ModelMethods.AttributeBuilderSource> VoidBuilderStart;
        public LazyBinding<ModelMethods.AttributeBuilderSource> VoidBuilderSetException;
        public LazyBinding<ModelMethods.AttributeBuilderSource> VoidBuilderSetResult;
        public LazyBinding<ModelMethods.AttributeBuilderSource> VoidBuilderSetStateMachine;
        // Task-returning builder: Create, Start, SetResult, SetException, SetStateMachine
        public LazyBinding<ModelMethods.AttributeBuilderSource> TaskBuilderCreate;
        public LazyBinding<ModelMethods.AttributeBuilderSource> TaskBuilderStart;
        public LazyBinding<ModelMethods.AttributeBuilderSource> TaskBuilderSetResult;
        public LazyBinding<ModelMethods.AttributeBuilderSource> TaskBuilderSetException;
        public LazyBinding<ModelMethods.AttributeBuilderSource> TaskBuilderSetStateMachine;
        // AwaitOnCompleted / AwaitUnsafeOnCompleted of the Task builder
        public LazyBinding<ModelMethods.AttributeBuilderSource> TaskBuilderAwaitOnCompleted;
        public LazyBinding<ModelMethods.AttributeBuilderSource> TaskBuilderAwaitUnsafeOnCompleted;
        // Task<T> builder: Create, Start, SetResult, SetException, SetStateMachine
        public LazyBinding<ModelMethods.AttributeBuilderSource> GenericTaskBuilderCreate;
        public LazyBinding<ModelMethods.AttributeBuilderSource> GenericTaskBuilderStart;
        public LazyBinding<ModelMethods.AttributeBuilderSource> GenericTaskBuilderSetResult;
        public LazyBinding<ModelMethods.AttributeBuilderSource> GenericTaskBuilderSetException;
        public LazyBinding<ModelMethods.AttributeBuilderSource> GenericTaskBuilderSetStateMachine;
        // AwaitOnCompleted / AwaitUnsafeOnCompleted of the Task<T> builder
        public LazyBinding<ModelMethods.AttributeBuilderSource> GenericTaskBuilderAwaitOnCompleted;
        public LazyBinding<ModelMethods.AttributeBuilderSource> GenericTaskBuilderAwaitUnsafeOnCompleted;
        // AwaitOnCompleted / AwaitUnsafeOnCompleted of the void builder
        public LazyBinding<ModelMethods.AttributeBuilderSource> VoidBuilderAwaitOnCompleted;
        public LazyBinding<ModelMethods.AttributeBuilderSource> VoidBuilderAwaitUnsafeOnCompleted;
        // the Task property of the Task and Task<T> builders
        public LazyBinding<ModelProperties.PropertyDefinition> TaskBuilderTaskProperty;
        public LazyBinding<ModelProperties.PropertyDefinition> GenericTaskBuilderTaskProperty;

        /// <summary>
        /// Makes the bindings on the three builder types of module's core library: create (no
        /// parameter), start (one type parameter, the state machine by reference), set result (the
        /// generic builder's type parameter, else none), set exception (an exception), set state
        /// machine (the async state machine interface), the two await-on-completed methods (two type
        /// parameters, both by reference) and the Task property.
        /// </summary>
        public void Fill(ModuleCompilation.EmitContext module)
        {
            ModuleCompilation.CoreTypes core = module.G7lnXCPPq9();
            Pipeline.Stages.PipelineStage stage = module.GetStage();
            WellKnownTypeLookups.LazySymbol[] builders = { core.VoidMethodBuilder, core.TaskMethodBuilder, core.GenericTaskMethodBuilder };
            LazyBinding<ModelMethods.AttributeBuilderSource>[][] methods = new LazyBinding<ModelMethods.AttributeBuilderSource>[3][];
            for (int i = 0; i < builders.Length; i++)
            {
                WellKnownTypeLookups.LazySymbol builder = builders[i];
                bool generic = i == 2;
                Func<ModelTypes.TypeInfo[]> resultTypes = () => generic ? builder.GetOrResolveTarget().GetDefinition().GetTypeParameters() : new ModelTypes.TypeInfo[0];
                methods[i] = new LazyBinding<ModelMethods.AttributeBuilderSource>[]
                {
                    new LazyBinding<ModelMethods.AttributeBuilderSource>(module, builder, Method(7920, 0, Signatures.MethodSignature.Empty, null), null),
                    new LazyBinding<ModelMethods.AttributeBuilderSource>(module, builder, Method(16042, 1, ByReference(1), stage.StageNodeU), null),
                    new LazyBinding<ModelMethods.AttributeBuilderSource>(module, builder, Method(15934, 0, null, stage.StageNodeU), resultTypes),
                    new LazyBinding<ModelMethods.AttributeBuilderSource>(module, builder, Method(15956, 0, null, stage.StageNodeU), () => new ModelTypes.TypeInfo[] { stage.StageNodeAe }),
                    new LazyBinding<ModelMethods.AttributeBuilderSource>(module, builder, Method(16056, 0, null, stage.StageNodeU), () => new ModelTypes.TypeInfo[] { core.AsyncStateMachine.GetOrResolveTarget() }),
                    new LazyBinding<ModelMethods.AttributeBuilderSource>(module, builder, Method(16408, 2, ByReference(2), stage.StageNodeU), null),
                    new LazyBinding<ModelMethods.AttributeBuilderSource>(module, builder, Method(16444, 2, ByReference(2), stage.StageNodeU), null)
                };
            }
            VoidBuilderCreate = methods[0][0]; VoidBuilderStart = methods[0][1]; VoidBuilderSetResult = methods[0][2]; VoidBuilderSetException = methods[0][3]; VoidBuilderSetStateMachine = methods[0][4]; VoidBuilderAwaitOnCompleted = methods[0][5]; VoidBuilderAwaitUnsafeOnCompleted = methods[0][6];
            TaskBuilderCreate = methods[1][0]; TaskBuilderStart = methods[1][1]; TaskBuilderSetResult = methods[1][2]; TaskBuilderSetException = methods[1][3]; TaskBuilderSetStateMachine = methods[1][4]; TaskBuilderAwaitOnCompleted = methods[1][5]; TaskBuilderAwaitUnsafeOnCompleted = methods[1][6];
            GenericTaskBuilderCreate = methods[2][0]; GenericTaskBuilderStart = methods[2][1]; GenericTaskBuilderSetResult = methods[2][2]; GenericTaskBuilderSetException = methods[2][3]; GenericTaskBuilderSetStateMachine = methods[2][4]; GenericTaskBuilderAwaitOnCompleted = methods[2][5]; GenericTaskBuilderAwaitUnsafeOnCompleted = methods[2][6];
            TaskBuilderTaskProperty = new LazyBinding<ModelProperties.PropertyDefinition>(module, core.TaskMethodBuilder, MemberFilters.FieldAccess.Property(Messages.StringTable.Get(16090), null), null);
            GenericTaskBuilderTaskProperty = new LazyBinding<ModelProperties.PropertyDefinition>(module, core.GenericTaskMethodBuilder, MemberFilters.FieldAccess.Property(Messages.StringTable.Get(16090), null), null);
        }

        private static MemberFilters.FieldAccess Method(int name, int arity, object signature, ModelTypes.TypeInfo returnType)
        {
            return MemberFilters.FieldAccess.Method(Messages.StringTable.Get(name), arity, signature, returnType);
        }

        /// <summary>
        /// The parameters of a generic method with count type parameters, each taken by reference.
        /// </summary>
        private static ILWeaving.ParameterList ByReference(int count)
        {
            SignatureParameters.TypeReference[] arguments = new SignatureParameters.TypeReference[count];
            ModelTypes.TypeInfo[] types = new ModelTypes.TypeInfo[count];
            for (int i = 0; i < count; i++)
            {
                arguments[i] = new GeneratedParameters.ArgumentInfo((string)null, ParameterDeclarations.Argument.BindingKind.REF);
                types[i] = new TreeModel.TreeNode(i, (TypeDefinitions.FieldSource)null, MemberFlags.None, VarianceAndAddressFlags.EmitFlags.None, (Type)null);
            }
            return new ILWeaving.ParameterList(arguments, types, false);
        }
    }
}
