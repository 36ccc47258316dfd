/*
 * The members that a call to a value of a non-delegate type can go to, found on the type of the
 * value; the call node's arguments pick among them.
 */
using System.Collections.Generic;
using Descriptors2;
using Storage2;
using Trees2;

namespace App.Lookup
{
    public class Enumerator2 : Expression2
    {
        private readonly IList<ArrayNode> members;
        private readonly ProxyNode call;
        private bool strict;
        private bool prepared;

        public Enumerator2(IList<ArrayNode> members, TypeInfo type, ProxyNode call)
        {
            this.members = members;
            this.call = call;
            Type = type;
        }

        public void SetStrict(bool value)
        {
            strict = value;
        }

        /// <summary>
        /// Marks the member choice as prepared for deferred resolution, which happens once.
        /// </summary>
        public void Prepare()
        {
            prepared = true;
        }
    }
}
