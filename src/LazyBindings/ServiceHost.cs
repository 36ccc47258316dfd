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
        public LazyBinding<Metadata2.AttributeBuilderSource> VoidBuilderCreate;
        public LazyBinding<Metadata2.AttributeBuilderSource> VoidBuilderStart;
        public LazyBinding<Metadata2.AttributeBuilderSource> VoidBuilderSetException;
        public LazyBinding<Metadata2.AttributeBuilderSource> VoidBuilderSetResult;
        public LazyBinding<Metadata2.AttributeBuilderSource> VoidBuilderSetStateMachine;
        // Task-returning builder: Create, Start, SetResult, SetException, SetStateMachine
        public LazyBinding<Metadata2.AttributeBuilderSource> TaskBuilderCreate;
        public LazyBinding<Metadata2.AttributeBuilderSource> TaskBuilderStart;
        public LazyBinding<Metadata2.AttributeBuilderSource> TaskBuilderSetResult;
        public LazyBinding<Metadata2.AttributeBuilderSource> TaskBuilderSetException;
        public LazyBinding<Metadata2.AttributeBuilderSource> TaskBuilderSetStateMachine;
        // AwaitOnCompleted / AwaitUnsafeOnCompleted of the Task builder
        public LazyBinding<Metadata2.AttributeBuilderSource> TaskBuilderAwaitOnCompleted;
        public LazyBinding<Metadata2.AttributeBuilderSource> TaskBuilderAwaitUnsafeOnCompleted;
        // Task<T> builder: Create, Start, SetResult, SetException, SetStateMachine
        public LazyBinding<Metadata2.AttributeBuilderSource> GenericTaskBuilderCreate;
        public LazyBinding<Metadata2.AttributeBuilderSource> GenericTaskBuilderStart;
        public LazyBinding<Metadata2.AttributeBuilderSource> GenericTaskBuilderSetResult;
        public LazyBinding<Metadata2.AttributeBuilderSource> GenericTaskBuilderSetException;
        public LazyBinding<Metadata2.AttributeBuilderSource> GenericTaskBuilderSetStateMachine;
        // AwaitOnCompleted / AwaitUnsafeOnCompleted of the Task<T> builder
        public LazyBinding<Metadata2.AttributeBuilderSource> GenericTaskBuilderAwaitOnCompleted;
        public LazyBinding<Metadata2.AttributeBuilderSource> GenericTaskBuilderAwaitUnsafeOnCompleted;
        // AwaitOnCompleted / AwaitUnsafeOnCompleted of the void builder
        public LazyBinding<Metadata2.AttributeBuilderSource> VoidBuilderAwaitOnCompleted;
        public LazyBinding<Metadata2.AttributeBuilderSource> VoidBuilderAwaitUnsafeOnCompleted;
        // the Task property of the Task and Task<T> builders
        public LazyBinding<G5WFhI1Chw2tshDRqQK.PropertyDefinition> TaskBuilderTaskProperty;
        public LazyBinding<G5WFhI1Chw2tshDRqQK.PropertyDefinition> GenericTaskBuilderTaskProperty;

        /// <summary>
        /// Makes the bindings on the three builder types of module's core library: create (no
        /// parameter), start (one type parameter, the state machine by reference), set result (the
        /// generic builder's type parameter, else none), set exception (an exception), set state
        /// machine (the async state machine interface), the two await-on-completed methods (two type
        /// parameters, both by reference) and the Task property.
        /// </summary>
        public void Fill(Metadata3.EmitContext module)
        {
            Metadata3.CoreTypes core = module.G7lnXCPPq9();
            Pipeline.Stages.PipelineStage stage = module.GetStage();
            Resolution3.LazySymbol[] builders = { core.VoidMethodBuilder, core.TaskMethodBuilder, core.GenericTaskMethodBuilder };
            LazyBinding<Metadata2.AttributeBuilderSource>[][] methods = new LazyBinding<Metadata2.AttributeBuilderSource>[3][];
            for (int i = 0; i < builders.Length; i++)
            {
                Resolution3.LazySymbol builder = builders[i];
                bool generic = i == 2;
                Func<Descriptors2.TypeInfo[]> resultTypes = () => generic ? builder.GetOrResolveTarget().GetDefinition().GetTypeParameters() : new Descriptors2.TypeInfo[0];
                methods[i] = new LazyBinding<Metadata2.AttributeBuilderSource>[]
                {
                    new LazyBinding<Metadata2.AttributeBuilderSource>(module, builder, Method(7920, 0, Signatures.MethodSignature.Empty, null), null),
                    new LazyBinding<Metadata2.AttributeBuilderSource>(module, builder, Method(16042, 1, ByReference(1), stage.StageNodeU), null),
                    new LazyBinding<Metadata2.AttributeBuilderSource>(module, builder, Method(15934, 0, null, stage.StageNodeU), resultTypes),
                    new LazyBinding<Metadata2.AttributeBuilderSource>(module, builder, Method(15956, 0, null, stage.StageNodeU), () => new Descriptors2.TypeInfo[] { stage.StageNodeAe }),
                    new LazyBinding<Metadata2.AttributeBuilderSource>(module, builder, Method(16056, 0, null, stage.StageNodeU), () => new Descriptors2.TypeInfo[] { core.AsyncStateMachine.GetOrResolveTarget() }),
                    new LazyBinding<Metadata2.AttributeBuilderSource>(module, builder, Method(16408, 2, ByReference(2), stage.StageNodeU), null),
                    new LazyBinding<Metadata2.AttributeBuilderSource>(module, builder, Method(16444, 2, ByReference(2), stage.StageNodeU), null)
                };
            }
            VoidBuilderCreate = methods[0][0]; VoidBuilderStart = methods[0][1]; VoidBuilderSetResult = methods[0][2]; VoidBuilderSetException = methods[0][3]; VoidBuilderSetStateMachine = methods[0][4]; VoidBuilderAwaitOnCompleted = methods[0][5]; VoidBuilderAwaitUnsafeOnCompleted = methods[0][6];
            TaskBuilderCreate = methods[1][0]; TaskBuilderStart = methods[1][1]; TaskBuilderSetResult = methods[1][2]; TaskBuilderSetException = methods[1][3]; TaskBuilderSetStateMachine = methods[1][4]; TaskBuilderAwaitOnCompleted = methods[1][5]; TaskBuilderAwaitUnsafeOnCompleted = methods[1][6];
            GenericTaskBuilderCreate = methods[2][0]; GenericTaskBuilderStart = methods[2][1]; GenericTaskBuilderSetResult = methods[2][2]; GenericTaskBuilderSetException = methods[2][3]; GenericTaskBuilderSetStateMachine = methods[2][4]; GenericTaskBuilderAwaitOnCompleted = methods[2][5]; GenericTaskBuilderAwaitUnsafeOnCompleted = methods[2][6];
            TaskBuilderTaskProperty = new LazyBinding<G5WFhI1Chw2tshDRqQK.PropertyDefinition>(module, core.TaskMethodBuilder, gOvvgJTdYY2XTYm8bVf.FieldAccess.Property(Messages.StringTable.Get(16090), null), null);
            GenericTaskBuilderTaskProperty = new LazyBinding<G5WFhI1Chw2tshDRqQK.PropertyDefinition>(module, core.GenericTaskMethodBuilder, gOvvgJTdYY2XTYm8bVf.FieldAccess.Property(Messages.StringTable.Get(16090), null), null);
        }

        private static gOvvgJTdYY2XTYm8bVf.FieldAccess Method(int name, int arity, object signature, Descriptors2.TypeInfo returnType)
        {
            return gOvvgJTdYY2XTYm8bVf.FieldAccess.Method(Messages.StringTable.Get(name), arity, signature, returnType);
        }

        /// <summary>
        /// The parameters of a generic method with count type parameters, each taken by reference.
        /// </summary>
        private static ILWeaving.ParameterList ByReference(int count)
        {
            t2KvS81kgVPyGwF8pFO.TypeReference[] arguments = new t2KvS81kgVPyGwF8pFO.TypeReference[count];
            Descriptors2.TypeInfo[] types = new Descriptors2.TypeInfo[count];
            for (int i = 0; i < count; i++)
            {
                arguments[i] = new tpIQrD1U0APuiNkN2GE.ArgumentInfo((string)null, yQSiTq12uwquu6rRWQX.Argument.BindingKind.REF);
                types[i] = new TreeModel.TreeNode(i, (EMWBtC2Ae10MjWSPnUc.FieldSource)null, MemberFlags.None, JsGdx7KuSjImLkxCiUQ.EmitFlags.None, (Type)null);
            }
            return new ILWeaving.ParameterList(arguments, types, false);
        }
    }
}
