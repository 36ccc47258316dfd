/*
 * The parser's statement that has no parts but the place it was written: the default label of a
 * switch section (its one symbol gives the place). It is the case label (LabelRewriting.LabelStatement)
 * without a value, which registers with the switch statement as its default label.
 */
using LabelRewriting;

namespace DefaultLabels
{
    internal class DefaultLabelStatement : LabelStatement
    {
        public DefaultLabelStatement(Context.SourceLocation location) : base(null, location)
        {
        }
    }
}
