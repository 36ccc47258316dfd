// The body of a struct's instance constructor gets its this variable when it is resolved, and a
// read of this in it (the this expression) is refused (188) until a field of the struct has been
// assigned.
using Xunit;
using static DevConsoleLoader.Tests.CompilerTestSupport;

namespace DevConsoleLoader.Tests.TypeDeclarations
{
    /// <summary>
    /// Builds a struct constructor by hand and checks flow analysis of a read of this before and
    /// after a field assignment.
    /// </summary>
    public class StructConstructorThisTests
    {
        [Fact]
        public void ThisIsReadOnlyOnceAFieldIsAssigned()
        {
            Listener listener = new Listener();
            // With null builders nothing is emitted; the sink only records codes into listener.
            ModuleCompilation.EmitContext module = new ModuleCompilation.EmitContext(null, null, new Sinks.DiagnosticSink(listener));
            NativeInterop.PInvokeMethod structure = new NativeInterop.PInvokeMethod();
            // Giving the type a struct kind makes its constructor's this need definite assignment.
            structure.Parent = new ModelTypes.TypeInfo(structure, MemberKinds.TypeKind.Struct, default(FieldDescriptor.FieldTypeCode), null);
            AttributeModel.BindingOptions constructor = new AttributeModel.BindingOptions(structure, AttributeModel.BindingOptions.ConstructorName, ModifierFlags.ModifierFlags.PUBLIC, null, Signatures.MethodSignature.Empty, Context.SourceLocation.Null);
            Targets.AttributeTarget body = new Targets.AttributeTarget(module, Signatures.MethodSignature.Empty, Context.SourceLocation.Null, 0);
            // Resolving in the constructor's context creates the this variable that GetParent
            // returns.
            Assert.True(body.Resolve(new Visitation.EmitContext(constructor, body, null), null));
            Assert.NotNull(body.GetParent());

            Data.Options.OptionSet options = new Data.Options.OptionSet(module);
            options.Reference = body;
            App.Symbols.BoundSymbol read = new App.Symbols.BoundSymbol(Context.SourceLocation.Null);
            read.Bind(options);
            FlowAnalysis.CanHandleContext flow = new FlowAnalysis.CanHandleContext(module);
            // No field is assigned yet, so this read reports 188 once.
            read.Accept(flow);
            Assert.Equal(new[] { 188 }, listener.Codes);

            // Once field x of that this variable is marked assigned, the same read adds no code,
            // so the list keeps its single entry.
            flow.MarkAssigned(body.GetParent().SymbolInfo, "x");
            read.Accept(flow);
            Assert.Equal(new[] { 188 }, listener.Codes);
        }
    }
}
