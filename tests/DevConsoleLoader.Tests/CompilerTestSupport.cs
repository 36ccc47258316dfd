// Helpers shared by the compiler tests: a listener that collects the reported diagnostic codes,
// a node standing for the method's argument, a type to declare methods in, and Compile, which
// emits a body into a DynamicMethod taking one argument and makes it a delegate.
using System;
using System.Collections.Generic;
using System.Reflection.Emit;
using Context;
using ModelTypes;
using ILWriting;
using ExpressionModel;

namespace DevConsoleLoader.Tests
{
    internal static class CompilerTestSupport
    {
        internal class Listener : Reporting.DiagnosticListener
        {
            public readonly List<int> Codes = new List<int>();

            public override void Report(int code, SourceLocation location, string message)
            {
                Codes.Add(code);
            }
        }

        // The method's argument, as a node of the given type (also a written type for a cast).
        internal class Argument : Expression2
        {
            public Argument(TypeInfo type)
            {
                Type = type;
            }

            public override void EmitIl(ILWriter writer)
            {
                writer.Emit(OpCodes.Ldarg_0);
            }
        }

        // A type to declare methods in, as a class declaration would be.
        internal class Holder : CilModel.MethodDefinition
        {
            public Holder(ModuleCompilation.EmitContext module)
            {
                this.module = module;
                diagnostics = module.GetDiagnosticSink();
                name = "Holder" + Guid.NewGuid().ToString("N");
                modifiers = ModifierFlags.ModifierFlags.PUBLIC;
            }
        }

        internal static Func<TArg, TResult> Compile<TArg, TResult>(Expression2 node)
        {
            return Compile<TArg, TResult>(node.Emit);
        }

        internal static Func<TArg, TResult> Compile<TArg, TResult>(Action<ILWriter> body)
        {
            DynamicMethod method = new DynamicMethod("compiled", typeof(TResult), new[] { typeof(TArg) });
            ILGenerator il = method.GetILGenerator();
            body(new ILWriter(null, il, null, null));
            il.Emit(OpCodes.Ret);
            return (Func<TArg, TResult>)method.CreateDelegate(typeof(Func<TArg, TResult>));
        }
    }
}
