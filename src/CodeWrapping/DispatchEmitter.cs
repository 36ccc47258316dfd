/*
 * Object creation with a dynamic argument: the arguments, headed by the created type as the
 * instance argument, go to the runtime binder, and the node is typed as the created type. It
 * resolves to itself; emitting a runtime-binder call site is not part of this compiler, so its
 * emission ends in the base's unsupported error.
 */
using Compilation;
using Context;
using Data.Options;
using ModelTypes;

namespace CodeWrapping
{
    public class DispatchEmitter : ExpressionModel.Expression2
    {
        private readonly NodeList arguments;

        public DispatchEmitter(TypeInfo type, NodeList arguments, SourceLocation location)
            : base(location)
        {
            this.type = type;
            this.arguments = arguments;
        }

        public NodeList GetArguments()
        {
            return arguments;
        }

        protected override ExpressionModel.Expression2 ResolveNode(OptionSet options)
        {
            State = ExpressionModel.EmitState.Value;
            return this;
        }
    }
}
