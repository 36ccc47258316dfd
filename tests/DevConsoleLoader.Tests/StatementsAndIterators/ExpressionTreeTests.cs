// Lambdas: as expression trees only a body of one expression can be converted (a block body of
// several statements, or one return statement, is refused with 834); an async lambda cannot take a
// ref or out parameter (1988).
using Xunit;
using static DevConsoleLoader.Tests.CompilerTestSupport;

namespace DevConsoleLoader.Tests.StatementsAndIterators
{
    /// <summary>
    /// Each test builds a body node by hand and checks only the diagnostic codes reported and the
    /// null result.
    /// </summary>
    public class ExpressionTreeTests
    {
        [Fact]
        public void OnlyAnExpressionBodyConvertsToATree()
        {
            // The Listener records each code reported through the DiagnosticSink. No module
            // builder is needed because nothing is emitted.
            Listener listener = new Listener();
            ModuleCompilation.EmitContext module = new ModuleCompilation.EmitContext(null, null, new Sinks.DiagnosticSink(listener));
            Data.Options.OptionSet options = new Data.Options.OptionSet(module);
            // The two children are EmitterBlockBase nodes, the return nodes the statement tests
            // build with their Return helper. A body of two of them is refused with a null result.
            Targets.AttributeTarget twoStatements = new Targets.AttributeTarget(module, Signatures.MethodSignature.Empty, Context.SourceLocation.Null, 0);
            twoStatements.AppendChild(new ReturnStatements.EmitterBlockBase(null, Context.SourceLocation.Null));
            twoStatements.AppendChild(new ReturnStatements.EmitterBlockBase(null, Context.SourceLocation.Null));
            Assert.Null(twoStatements.Evaluate(options));
            // A body holding a single return statement is refused too, so only a bare expression
            // body converts.
            Targets.AttributeTarget returnStatement = new Targets.AttributeTarget(module, Signatures.MethodSignature.Empty, Context.SourceLocation.Null, 0);
            returnStatement.AppendChild(new ReturnStatements.EmitterBlockBase(null, Context.SourceLocation.Null));
            Assert.Null(returnStatement.Evaluate(options));
            // Each refused body reports 834 once, in the order they were evaluated.
            Assert.Equal(new[] { 834, 834 }, listener.Codes.ToArray());
        }

        [Fact]
        public void AsyncBodyRefusesRefParameter()
        {
            Listener listener = new Listener();
            ModuleCompilation.EmitContext module = new ModuleCompilation.EmitContext(null, null, new Sinks.DiagnosticSink(listener));
            // The signature has one parameter, "value", bound by REF. Its type slot is a
            // one-element array left null.
            Signatures.MethodSignature signature = new Signatures.MethodSignature(
                new SignatureParameters.TypeReference[] { new ParameterDeclarations.Argument(null, "value", ParameterDeclarations.Argument.BindingKind.REF, null, Context.SourceLocation.Null) },
                new ModelTypes.TypeInfo[1]);
            Hosting.EmitterHost body = new Hosting.EmitterHost(null, signature, Context.SourceLocation.Null, 0);
            // Rebind refuses the REF parameter with a null result and reports 1988 just once.
            Assert.Null(body.Rebind(new Data.Options.OptionSet(module), module, signature, null, null, Context.SourceLocation.Null));
            Assert.Equal(new[] { 1988 }, listener.Codes.ToArray());
        }
    }
}
