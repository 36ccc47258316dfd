/*
 * The results one compile command leaves behind for the code it compiles: the emit services'
 * well-known attribute constructors, which are bound to that command's core types. Reset drops
 * them, so the next command binds its own.
 */
namespace CommandRunner
{
    internal static class ResultCache
    {
        public static void Reset()
        {
            ComparisonSupport.EmitServices.SetCurrent(null);
        }
    }
}
