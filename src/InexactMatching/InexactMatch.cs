/*
 * A boxing conversion of a value whose type may be a value type, such as a type-parameter value
 * used as object, as its base class or as an interface: the value is emitted and boxed with its
 * own type (box leaves a reference unchanged), and the result takes the target type.
 */
using System.Reflection.Emit;
using ModelTypes;
using ILWriting;
using ExpressionModel;

namespace InexactMatching
{
    public class InexactMatch : Expression2
    {
        private readonly Expression2 child;

        public InexactMatch(Expression2 child, TypeInfo type)
        {
            this.child = child;
            Type = type;
            location = child.GetLocation();
            State = EmitState.Value;
        }

        public override void Emit(ILWriter writer)
        {
            child.Emit(writer);
            writer.Emit(OpCodes.Box, child.Type);
        }
    }
}
