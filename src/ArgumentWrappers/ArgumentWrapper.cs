/*
 * The reflection object of a type as a value (what typeof gives), for the expression trees and
 * calls that name the type they work on: a conversion's target, a constant's type, an object
 * creation's type. It is a value of type System.Type. typeof(T) as the parser builds it holds the
 * type as written, which resolving turns into the type.
 */
using Context;
using ModelTypes;
using ExpressionModel;

namespace ArgumentWrappers
{
    public class ArgumentWrapper : Expression2
    {
        private TypeInfo target;

        public ArgumentWrapper(TypeInfo target, SourceLocation location)
        {
            this.target = target;
            this.location = location;
        }

        protected override Expression2 ResolveNode(Data.Options.OptionSet options)
        {
            if (target == null)
            {
                // typeof names its type as written; an open generic type (List<>) is allowed.
                target = typeExpression.Resolve(options, true);
                if (target == null)
                {
                    return null;
                }
            }
            type = options.GetCursor().CoreTypes.SystemType;
            state = EmitState.Value;
            return this;
        }

        /// <summary>
        /// Loads the type's token and turns it into its System.Type.
        /// </summary>
        public override void Emit(ILWriting.ILWriter writer)
        {
            writer.Emit(System.Reflection.Emit.OpCodes.Ldtoken, target);
            writer.Emit(System.Reflection.Emit.OpCodes.Call, ((System.Func<System.RuntimeTypeHandle, System.Type>)System.Type.GetTypeFromHandle).Method);
        }

        private readonly Syntax.ExpressionNode typeExpression;

        /// <summary>
        /// typeof as the parser builds it, with the type as written; resolving finds the type.
        /// </summary>
        public ArgumentWrapper(Syntax.ExpressionNode typeExpression, SourceLocation location)
        {
            this.typeExpression = typeExpression;
            this.location = location;
        }

        public Syntax.ExpressionNode GetTypeExpression()
        {
            return typeExpression;
        }
    }
}
