/*
 * The call of a delegate value: the delegate expression of the call node is invoked with the call
 * node's arguments through the delegate's Invoke method.
 */
using Context;
using Trees2;

namespace App.Lookup
{
    public class Continuation : Expression2
    {
        private readonly ProxyNode call;
        private bool strict;
        private bool prepared;

        public Continuation(ProxyNode call, SourceLocation location)
        {
            this.call = call;
            this.location = location;
        }

        public void SetStrict(bool value)
        {
            strict = value;
        }

        /// <summary>
        /// Marks the call as prepared for deferred resolution, which happens once.
        /// </summary>
        public void Prepare()
        {
            prepared = true;
        }
    }
}
