/*
 * The throw statement: the exception it throws, or none for a rethrow inside a catch block. The
 * value is resolved and converted to the exception type; emitting writes it and throw (rethrow
 * without one). Control never goes on after it.
 */
using System.Reflection.Emit;

namespace Throws
{
    public class ThrowNode : global::CodeModel.CodeNode
    {
        private Trees2.Expression2 value;

        public ThrowNode(Trees2.Expression2 value, Context.SourceLocation location)
        {
            this.value = value;
            Target = location;
        }

        public override bool CanApply(Visitation.EmitContext emitContext)
        {
            if (value == null)
            {
                return true;
            }
            value = value.Resolve(emitContext);
            // A value without a type stands for a failure already reported (a name not found).
            if (value == null || value.Type == null)
            {
                return false;
            }
            Descriptors2.TypeInfo exceptionType = emitContext.GetSelection().StageNodeAe;
            if (exceptionType != null && !ReferenceEquals(value.Type, exceptionType))
            {
                value = BindingSupport.ExpressionBuilder.Convert(emitContext, value, exceptionType, Target);
            }
            return value != null;
        }

        protected override void EmitBody(DQt3pIdq8jZQtE08W4t.ILWriter writer)
        {
            if (value == null)
            {
                writer.Emit(OpCodes.Rethrow);
                return;
            }
            value.Emit(writer);
            writer.Emit(OpCodes.Throw);
        }

        protected override void CopyTo(LfCKQxlS38jLdna0WE4.CloneContext cloneContext, global::CodeModel.CodeNode target)
        {
            if (value != null)
            {
                ((ThrowNode)target).value = value.Clone(cloneContext);
            }
        }

        protected override bool TryMatch(Visitation2.CanHandleContext matchContext)
        {
            return true;
        }

        public override QeA0fnKvjbD54yZCTKH.ExpressionNode Transform(QeA0fnKvjbD54yZCTKH.ExpressionNode state)
        {
            base.Transform(state);
            return QeA0fnKvjbD54yZCTKH.ExpressionNode.CreateUnreachable();
        }
    }
}
