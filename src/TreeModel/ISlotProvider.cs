/*
 * A declaration that holds type parameter slots (a generic type or method): the nodes and how
 * many of them are in use.
 */
namespace TreeModel
{
    public interface ISlotProvider
    {
        TreeNode[] GetSlots();
        int SlotCount();
    }
}
