/*
 * The node a reserved simple name becomes, typed as the compilation's dynamic type.
 */
using System.Runtime.CompilerServices;
using Context;
using ModelTypes;
using MemberContexts;
using ExpressionModel;
using Typing;

namespace StateTransitions
{
    internal class StateBinder : TypedNode
    {
        public StateBinder(SourceLocation location)
        {
            this.location = location;
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public override TypeInfo Resolve(VisitContext context, bool force)
        {
            State = EmitState.Resolved;
            // The type comes from the compilation the context belongs to.
            ResultType = context.GetCursor().DynamicType;
            return ResultType;
        }
    }
}
