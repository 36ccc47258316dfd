// Object creation with an initializer (TreeRewriter): new StringBuilder { Capacity = 100 } resolved,
// emitted into a DynamicMethod and run gives the new object with its member set; a struct created
// without arguments (CallEmitter) is zeroed; a stack allocation (EmitNode) handed to a container's
// (void*, int) constructor passes the pointer, then the count.
using System;
using System.Collections.Generic;
using System.Reflection.Emit;
using Context;
using Data.Options;
using ILWriting;
using ExpressionModel;
using Xunit;
using static DevConsoleLoader.Tests.CompilerTestSupport;

namespace DevConsoleLoader.Tests.MemberAccessAndCalls
{
    /// <summary>
    /// Target for the stack-allocation test. The constructor keeps only whether the pointer was
    /// non-null and the count it was given, so a returned buffer can show the order the arguments
    /// arrived in without ever reading the stack memory.
    /// </summary>
    public unsafe struct StackBuffer
    {
        public readonly int Count;
        public readonly bool HasPointer;

        /// <summary>
        /// The pointer is compared with null and never stored or dereferenced, so the struct stays
        /// valid to return after the stack memory the pointer addressed is gone.
        /// </summary>
        public StackBuffer(void* pointer, int count)
        {
            HasPointer = pointer != null;
            Count = count;
        }
    }

    public class ObjectCreationTests
    {
        [Fact]
        public void InitializerSetsTheMemberOfTheCreatedObject()
        {
            SourceLocation at = SourceLocation.Null;
            Listener listener = new Listener();
            // Diagnostics raised while resolving go through the sink to the listener, and each
            // test here expects that list to stay empty.
            ModuleCompilation.EmitContext module = new ModuleCompilation.EmitContext(null, null, new Sinks.DiagnosticSink(listener));
            // The resolver is given this test assembly's location and registered with the module
            // before any type is imported through its loader.
            AssemblyResolution.AssemblyResolver resolver = new AssemblyResolution.AssemblyResolver(module, new[] { typeof(ObjectCreationTests).Assembly.Location });
            resolver.RegisterReferences(module);
            Expression2 type = new Rewriting.PassthroughNode(resolver.GetLoader().ImportType(typeof(System.Text.StringBuilder)), at);
            QueryExpressions.ExpressionList members = new QueryExpressions.ExpressionList(new List<Expression2> { new MemberInitializers.FieldAssignment("Capacity", new Int32Literals.Int32Constant(module.GetStage().Int32, 100, at), at) }, at);
            // The initializer list holds one assignment, Capacity = 100, with its constant typed
            // by the module stage's Int32. The creation is built with a null second argument and
            // resolved against a fresh OptionSet.
            Expression2 creation = new InitializedCreations.TreeRewriter(type, null, members, at).Resolve(new OptionSet(module));

            Assert.Empty(listener.Codes);
            // The method takes no parameters and returns object. The emitted creation leaves the
            // new StringBuilder on the stack for the appended ret, and no boxing is needed because
            // it is a reference type.
            DynamicMethod method = new DynamicMethod("c3", typeof(object), Type.EmptyTypes);
            ILGenerator il = method.GetILGenerator();
            creation.Emit(new ILWriter(null, il, null, null));
            il.Emit(OpCodes.Ret);
            System.Text.StringBuilder built = (System.Text.StringBuilder)((Func<object>)method.CreateDelegate(typeof(Func<object>)))();
            // A new StringBuilder starts at capacity 16, so 100 can only come from the initializer
            // having run on the created instance.
            Assert.Equal(100, built.Capacity);
        }

        [Fact]
        public void StructWithoutArgumentsIsZeroed()
        {
            // new DateTime(): DateTime has constructors, none without parameters.
            Listener listener = new Listener();
            ModuleCompilation.EmitContext module = new ModuleCompilation.EmitContext(null, null, new Sinks.DiagnosticSink(listener));
            AssemblyResolution.AssemblyResolver resolver = new AssemblyResolution.AssemblyResolver(module, new[] { typeof(ObjectCreationTests).Assembly.Location });
            resolver.RegisterReferences(module);
            Expression2 creation = new CodeWrapping.CallEmitter(new Rewriting.PassthroughNode(resolver.GetLoader().ImportType(typeof(DateTime)), SourceLocation.Null), null, SourceLocation.Null).Resolve(new OptionSet(module));
            Assert.Empty(listener.Codes);
            // The compiled method is called with a null argument that it never uses.
            // default(DateTime) is zero ticks, so equality shows the struct was zero-initialized
            // rather than built by any of its constructors.
            Assert.Equal(default(DateTime), Compile<object, DateTime>(creation)(null));
        }

        [Fact]
        public void StackAllocationIsHandedToAContainersConstructor()
        {
            Listener listener = new Listener();
            ModuleCompilation.EmitContext module = new ModuleCompilation.EmitContext(null, null, new Sinks.DiagnosticSink(listener));
            AssemblyResolution.AssemblyResolver resolver = new AssemblyResolution.AssemblyResolver(module, new[] { typeof(ObjectCreationTests).Assembly.Location });
            resolver.RegisterReferences(module);
            OptionSet options = new OptionSet(module);
            // The element type and the count are both int, and the count is the method's int
            // parameter, so the allocation's size comes from the call.
            CodeGen.Nodes.EmitNode allocation = new CodeGen.Nodes.EmitNode(new Rewriting.PassthroughNode(module.GetStage().Int32, SourceLocation.Null), new Argument(module.GetStage().Int32), SourceLocation.Null);
            Assert.Same(allocation, allocation.Resolve(options));
            // Binding against StackBuffer has to find its (void*, int) constructor for the
            // allocation to feed it.
            Assert.True(allocation.TryBindConstructor(options, resolver.GetLoader().ImportType(typeof(StackBuffer))));
            // Called with 5: Count is 5 and HasPointer is true, which shows the pointer went first
            // and the count second.
            StackBuffer buffer = Compile<int, StackBuffer>(allocation)(5);
            Assert.Equal(5, buffer.Count);
            Assert.True(buffer.HasPointer);
        }
    }
}
