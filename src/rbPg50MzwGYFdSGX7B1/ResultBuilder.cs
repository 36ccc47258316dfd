/*
 * Creates a new value of a type from an argument list: a constructor call for classes and structs,
 * or the default value of a struct when no arguments are given.
 */
using Compilation;
using Context;
using Descriptors2;
using eXL4UJMq26cbZcgfogk;
using Trees2;

namespace rbPg50MzwGYFdSGX7B1
{
    public class ResultBuilder : Expression2
    {
        private readonly TypeInfo target;
        private readonly LookupFlags flags;
        private readonly NodeList arguments;

        public ResultBuilder(TypeInfo target, LookupFlags flags, NodeList arguments, SourceLocation location)
        {
            this.target = target;
            this.flags = flags;
            this.arguments = arguments;
            this.location = location;
        }
    }
}
