/*
 * A state handed to a member node's SetState: wraps the value, which Unwrap gives back for the
 * holder behind the node.
 */
namespace MemberExpressions
{
    public class StateValue
    {
        private readonly object value;

        public StateValue(object value)
        {
            this.value = value;
        }

        public object Unwrap()
        {
            return value;
        }
    }
}
