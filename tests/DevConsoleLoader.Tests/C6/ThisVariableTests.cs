// The `this` of a struct's instance constructor: the body keeps it as a variable when it is
// resolved, and a `this` reference read before it is assigned is reported (188).
using System;
using System.Collections.Generic;
using Context;
using Data.Options;
using Descriptors2;
using Xunit;
using Kind = deAGXGyztDnnCg6w7SE.TypeKind;

namespace DevConsoleLoader.Tests.C6
{
    public class ThisVariableTests
    {
        class Listener : Reporting.DiagnosticListener
        {
            public readonly List<int> Codes = new List<int>();

            public override void Report(int code, SourceLocation location, string message)
            {
                Codes.Add(code);
            }
        }

        // A struct declaration (type declarations are not in the build).
        class StructDeclaration : CilModel.MethodDefinition
        {
            public StructDeclaration(Metadata3.EmitContext module)
            {
                this.module = module;
                diagnostics = module.GetDiagnosticSink();
                name = "S";
                Parent = new TypeInfo(null, Kind.Struct, 0, typeof(DateTime));
            }
        }

        [Fact]
        public void ThisOfStructConstructorIsReportedWhenReadUnassigned()
        {
            Listener listener = new Listener();
            StructDeclaration declaration = new StructDeclaration(new Metadata3.EmitContext(null, null, new Sinks.DiagnosticSink(listener)));
            AttributeModel.BindingOptions constructor = new AttributeModel.BindingOptions(declaration, AttributeModel.BindingOptions.bBN4VDSnwgN, ModifierFlags.ModifierFlags.PUBLIC, null, Signatures.MethodSignature.Empty, SourceLocation.Null);
            Targets.AttributeTarget body = new Targets.AttributeTarget(constructor, Signatures.MethodSignature.Empty, SourceLocation.Null, 0);
            Assert.True(body.Resolve(new Visitation.EmitContext(declaration, body, null), null));
            Assert.Same(declaration.Parent, body.GetParent().Type);

            OptionSet options = new OptionSet(declaration);
            options.Reference = body;
            Trees2.Expression2 self = new App.Symbols.BoundSymbol(SourceLocation.Null).Resolve(options);
            self.Analyze(new Visitation2.CanHandleContext(declaration));
            Assert.Equal(new[] { 188 }, listener.Codes);

            // Once assigned, reading it is no error.
            Visitation2.CanHandleContext assigned = new Visitation2.CanHandleContext(declaration);
            assigned.MarkAssigned(body.GetParent().SymbolInfo, null);
            self.Analyze(assigned);
            Assert.Equal(new[] { 188 }, listener.Codes);
        }
    }
}
