/*
 * How an object creation or operator looks up what it calls: plainly, for an explicit conversion,
 * in a checked context, or for a logical operator.
 */

namespace OperationBindingFlags
{
    [System.Flags]
    public enum LookupFlags
    {
        None = 0,
        Explicit = 1,
        Checked = 2,
        Logical = 4
    }
}
