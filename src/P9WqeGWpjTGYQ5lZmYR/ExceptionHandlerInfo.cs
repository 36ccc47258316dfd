/*
 * Marks an expression that was reduced away at bind time (a call removed by a condition, a folded
 * expression): used as a statement it emits nothing and draws no "not a statement" error.
 */
namespace P9WqeGWpjTGYQ5lZmYR
{
    public interface ExceptionHandlerInfo
    {
    }
}
