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
            Dependency19 = methods[0][0]; Dependency20 = methods[0][1]; Dependency22 = methods[0][2]; Dependency21 = methods[0][3]; Dependency23 = methods[0][4]; Dependency24 = methods[0][5]; Dependency25 = methods[0][6];
            Dependency03 = methods[1][0]; Dependency04 = methods[1][1]; Dependency05 = methods[1][2]; Dependency06 = methods[1][3]; Dependency07 = methods[1][4]; Dependency08 = methods[1][5]; Dependency09 = methods[1][6];
            Dependency11 = methods[2][0]; Dependency12 = methods[2][1]; Dependency13 = methods[2][2]; Dependency14 = methods[2][3]; Dependency15 = methods[2][4]; Dependency16 = methods[2][5]; Dependency17 = methods[2][6];
            Dependency10 = new LazyBinding<G5WFhI1Chw2tshDRqQK.PropertyDefinition>(module, core.TaskMethodBuilder, gOvvgJTdYY2XTYm8bVf.FieldAccess.Property(Messages.StringTable.Get(16090), null), null);
            Dependency18 = new LazyBinding<G5WFhI1Chw2tshDRqQK.PropertyDefinition>(module, core.GenericTaskMethodBuilder, gOvvgJTdYY2XTYm8bVf.FieldAccess.Property(Messages.StringTable.Get(16090), null), null);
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
