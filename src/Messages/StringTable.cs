/*
 * Stands for the text that the original hid in an encrypted resource. Nothing is decoded: each
 * call returns a placeholder made from its index alone, "[1756]" for 1756, so menu labels and
 * object names read like "[1792]" and two calls with one index give the same text.
 */
namespace Messages
{
    public static class StringTable
    {
        public static string Get(int index)
        {
            return Placeholder(index);
        }

        public static string GetString(int index)
        {
            return Placeholder(index);
        }

        public static string Lookup(int index)
        {
            return Placeholder(index);
        }

        public static string XXj41KveaYT(int index)
        {
            return Placeholder(index);
        }

        private static string Placeholder(int index)
        {
            return "[" + index + "]";
        }
    }
}
