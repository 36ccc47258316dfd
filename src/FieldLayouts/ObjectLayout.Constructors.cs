/*
 * Constructor of a generic method's type inference over the arguments of a call (null when there
 * are none): every argument is matched.
 */
namespace FieldLayouts
{
    internal partial class ObjectLayout
    {
        public ObjectLayout(Compilation.NodeList items)
        {
            this.items = items;
            requiredCount = items == null ? 0 : items.Count;
        }
    }
}
