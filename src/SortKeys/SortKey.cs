/*
 * One key of a method section's key index: a serial and an order within it, and, for a key that
 * links elsewhere, a target and a slot (-1 when it does not). Empty, the all-zero key, never
 * stands in a valid index.
 */
namespace SortKeys
{
    public struct SortKey
    {
        public static readonly SortKey Empty = default(SortKey);

        public readonly int Serial;
        public readonly int Order;
        public readonly int Target;
        public readonly int Slot;

        public SortKey(int serial, int order, int target, int slot)
        {
            Serial = serial;
            Order = order;
            Target = target;
            Slot = slot;
        }
    }
}
