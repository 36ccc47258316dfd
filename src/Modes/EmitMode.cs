/*
 * How an operand is to be loaded: its value, or its address (for a call on a value type or a
 * by-ref argument).
 */
namespace Modes
{
    public enum EmitMode
    {
        Value,
        Address
    }
}
