/*
 * The node kind for the expanded argument list of a call (the arguments passed through it, whose
 * runtime types a varargs call site needs), as the parser builds it: the arguments (none for an
 * empty list) and the place it was written. The visitor (App.Visitors.NodeVisitor) has a handler
 * for it; its binding is not written yet (no file of the first commit holds it).
 */
namespace ParameterArrays
{
    public class ParameterArraySource : global::ExpressionModel.Expression2
    {
        private readonly Compilation.NodeList arguments;

        public ParameterArraySource(Compilation.NodeList arguments, Context.SourceLocation location)
        {
            this.arguments = arguments;
            this.location = location;
        }

        public ParameterArraySource(Context.SourceLocation location) : this(null, location)
        {
        }

        public Compilation.NodeList GetArguments()
        {
            return arguments;
        }

        /// <summary>
        /// The runtime types of the arguments passed through the argument list, from their
        /// resolved types.
        /// </summary>
        public System.Type[] GetArgumentTypes()
        {
            if (arguments == null)
            {
                return System.Type.EmptyTypes;
            }
            System.Type[] types = new System.Type[arguments.Count];
            for (int i = 0; i < types.Length; i++)
            {
                types[i] = arguments[i].Expr.Type.GetClrType();
            }
            return types;
        }
    }
}
