/*
 * An argument whose value must be computed ahead of the call and kept in a temporary, because a
 * named argument written later has side effects that must not run first. It emits its value into a
 * temporary, and the call then reads the temporary.
 */
using Ast;
using ILWriting;

namespace Deferral
{
    public class DeferredItem : ListItem
    {
        private ListItem temporary;

        public DeferredItem(ListItem item) : base(item.Expr, item.Kind)
        {
        }

        protected DeferredItem(ExpressionModel.Expression2 expr, string name, Context.SourceLocation location) : base(expr, name, location)
        {
        }

        /// <summary>
        /// Before the value has gone to its temporary the expression itself is emitted; afterwards
        /// the temporary is read.
        /// </summary>
        public override void Emit(ILWriter writer)
        {
            if (temporary == null)
            {
                base.Emit(writer);
                return;
            }
            temporary.Emit(writer);
        }

        /// <summary>
        /// Remembers the temporary, so the later Emit of the call reads it back. Once the value is
        /// in its temporary it is not computed again: the temporary is returned (and, with keep,
        /// loaded).
        /// </summary>
        public override ListItem EmitToTemporary(ILWriter writer, bool keep)
        {
            if (temporary != null)
            {
                if (keep)
                {
                    temporary.Emit(writer);
                }
                return temporary;
            }
            temporary = base.EmitToTemporary(writer, keep);
            return temporary;
        }

        /// <summary>
        /// Ahead of the call the value is computed into its temporary, which Emit then reads.
        /// </summary>
        public override void EmitValue(ILWriter writer)
        {
            EmitToTemporary(writer, false);
        }
    }
}
