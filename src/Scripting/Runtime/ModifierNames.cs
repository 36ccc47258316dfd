/*
 * The text of a modifier as the parser names it in its reports (the modifier's name in lower
 * case, which is the keyword it is written with); the reports also step back by its length to
 * point at where the keyword starts.
 */
namespace Scripting.Runtime
{
    internal static class ModifierNames
    {
        public static string ToText(ModifierFlags.ModifierFlags modifier)
        {
            return modifier.ToString().ToLowerInvariant();
        }
    }
}
