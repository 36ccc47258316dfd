// Lambdas as expression trees: only a body of one expression can be converted; a block body of
// several statements, or one return statement, is refused with 834.
using System.Collections.Generic;
using Xunit;

namespace DevConsoleLoader.Tests.C5
{
    public class ExpressionTreeTests
    {
        class Listener : Reporting.DiagnosticListener
        {
            public readonly List<int> Codes = new List<int>();

            public override void Report(int code, Context.SourceLocation location, string message)
            {
                Codes.Add(code);
            }
        }

        [Fact]
        public void OnlyAnExpressionBodyConvertsToATree()
        {
            Listener listener = new Listener();
            Metadata3.EmitContext module = new Metadata3.EmitContext(null, null, new Sinks.DiagnosticSink(listener));
            Data.Options.OptionSet options = new Data.Options.OptionSet(module);
            Targets.AttributeTarget twoStatements = new Targets.AttributeTarget(module, Signatures.MethodSignature.Empty, Context.SourceLocation.Null, 0);
            twoStatements.AppendChild(new WyMi2Ukgw0MiywQ9BiK.EmitterBlockBase(null, Context.SourceLocation.Null));
            twoStatements.AppendChild(new WyMi2Ukgw0MiywQ9BiK.EmitterBlockBase(null, Context.SourceLocation.Null));
            Assert.Null(twoStatements.Evaluate(options));
            Targets.AttributeTarget returnStatement = new Targets.AttributeTarget(module, Signatures.MethodSignature.Empty, Context.SourceLocation.Null, 0);
            returnStatement.AppendChild(new WyMi2Ukgw0MiywQ9BiK.EmitterBlockBase(null, Context.SourceLocation.Null));
            Assert.Null(returnStatement.Evaluate(options));
            Assert.Equal(new[] { 834, 834 }, listener.Codes.ToArray());
        }
    }
}
