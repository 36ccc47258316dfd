/*
 * The kind for the parser's code-length record (an event declared with declarators: the parser
 * adds each further declarator after the first as it reads it). The visitor
 * (App.Visitors.NodeVisitor) has a handler for it; the files that build it are not in the build
 * yet.
 */
using System.Collections.Generic;

namespace Matching
{
    public abstract class MatchRecord
    {
        private List<KOXnEBKewMiGJULmyJa.Descriptor> declarators;

        /// <summary>
        /// A further declarator of the declaration.
        /// </summary>
        public void AddDeclarator(KOXnEBKewMiGJULmyJa.Descriptor declarator)
        {
            if (declarators == null)
            {
                declarators = new List<KOXnEBKewMiGJULmyJa.Descriptor>(2);
            }
            declarators.Add(declarator);
        }

        public List<KOXnEBKewMiGJULmyJa.Descriptor> GetDeclarators()
        {
            return declarators;
        }
    }
}
