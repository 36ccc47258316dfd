/*
 * One keyed value of a value catalog in a module archive, with the priority it was set at.
 */
namespace Labels
{
    public class LabelEntry
    {
        /// <summary>
        /// The priority a value was set at; the archive stores it by number.
        /// </summary>
        public enum PriorityLevel
        {
        }

        public readonly string Key;
        public readonly string Value;
        public readonly PriorityLevel Priority;

        public LabelEntry(string key, string value, PriorityLevel priority)
        {
            Key = key;
            Value = value;
            Priority = priority;
        }
    }
}
