/*
 * Resolves through the base statement first, then, if its component is a generic parameter
 * reference with a declaration, clears that declaration's bound state and returns the base result
 * unchanged.
 */
using System.Runtime.CompilerServices;
using Statements;
using ExpressionModel;
using Generics;
using Data.Options;

namespace Handlers
{
    internal class ConnectionReleaseHandler : Statement
    {
        public ConnectionReleaseHandler(Expression2 target, Expression2 source, Context.SourceLocation location) : base(target, source, location)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Expression2 Resolve(OptionSet options)
        {
            // Base resolution runs before unbinding, so the parameter stays bound while the inner
            // result resolves.
            Expression2 result = base.Resolve(options);
            GenericParamRef paramRef = Component as GenericParamRef;
            if (paramRef != null && paramRef.GetDeclaration() != null)
            {
                paramRef.GetDeclaration().SetBound(false);
            }
            return result;
        }

        /// <summary>
        /// Emits the assignment and leaves the assigned value on the stack (the value a wrapping
        /// constructor call takes).
        /// </summary>
        public void KJjaMNQJrV6(ILWriting.ILWriter writer)
        {
            Emit(writer);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetInnerResult(Expression2 value)
        {
            Inner = value;
        }
    }
}
