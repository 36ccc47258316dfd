/*
 * Constructors of MemberEmitterBase and FallbackEmitter: the first stores the expression that
 * Resolve simplifies and the emitter's location, the second also keeps the name span that Span()
 * returns. LocalSignatureEmitter passes a null expression and relies on the span alone. Also the
 * VisitContext members of FallbackEmitter.ScopeWrapper that answer from the wrapped scope.
 */
using Context;
using LocatedNames;
using Syntax;

namespace EmitterCore
{
    public partial class MemberEmitterBase
    {
        public MemberEmitterBase(ExpressionNode context, SourceLocation location)
        {
            this.context = context;
            this.location = location;
        }
    }
}

namespace FallbackEmit
{
    public partial class FallbackEmitter
    {
        public FallbackEmitter(SourceSpan span, ExpressionNode context, SourceLocation location) : base(context, location)
        {
            this.span = span;
        }

        public partial struct ScopeWrapper
        {
            public string GetName()
            {
                return scope.GetName();
            }

            /// <summary>
            /// A scope wrapper stands for code still being bound, never a finished context.
            /// </summary>
            public bool IsClosed()
            {
                return false;
            }

            public bool IsFinalized()
            {
                return false;
            }

            public ModuleCompilation.EmitContext GetCompilationContext()
            {
                return GetCursor();
            }
        }
    }
}
