/*
 * The node kind for the expanded argument list of a call (the arguments passed through it, whose
 * runtime types a varargs call site needs). The visitor (App.Visitors.NodeVisitor) has a handler
 * for it; the files that build it are not in the build yet.
 */
namespace ParameterArrays
{
    public abstract class ParameterArraySource : global::Trees2.Expression2
    {
        /// <summary>
        /// The runtime types of the arguments passed through the argument list.
        /// </summary>
        public abstract System.Type[] GetArgumentTypes();
    }
}
