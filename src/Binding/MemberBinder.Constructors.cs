/*
 * Constructor of the anonymous function expression: its location, and an empty cache of the
 * bodies already made for each delegate type.
 */
namespace Binding
{
    public partial class MemberBinder
    {
        /// <summary>
        /// The function written at location; Host (its parameters block) is set by the parser.
        /// </summary>
        public MemberBinder(Context.SourceLocation location)
        {
            this.location = location;
            cache = new System.Collections.Generic.Dictionary<ModelTypes.TypeInfo, ExpressionModel.Expression2>();
        }
    }
}
