/*
 * Where the variables captured by a body are kept: a generated proxy type that holds them as
 * fields, together with the map that turns the type parameters of the enclosing method into those
 * of the proxy type. It is itself a compiler-generated class declaration (the hoisted storey).
 */
using ProxyCore;

namespace Targets
{
    public abstract class EmitTarget : CilModel.MethodDefinition
    {
        /// <summary>
        /// The generated type that holds the captured variables; null until a subclass provides it.
        /// </summary>
        public virtual ProxyBase GetProxy()
        {
            return null;
        }

        /// <summary>
        /// Null when the enclosing method has no type parameters to map.
        /// </summary>
        public virtual TypeMap GetTypeMap()
        {
            return null;
        }

        /// <summary>
        /// The instance of the storey: the expression (a temporary or a field) that holds it once
        /// the enclosing body has created it, or this for a state machine, whose bodies are its own
        /// methods (set when it defines its members); null before that.
        /// </summary>
        public ExpressionModel.Expression2 Definition;

        /// <summary>
        /// The expression that reaches the storey instance from the code being written. Code in
        /// the body that created the storey reads Definition directly; a subclass whose bodies
        /// reach it through another storey's field overrides this.
        /// </summary>
        public virtual ExpressionModel.Expression2 GetReceiver(ILWriting.ILWriter writer)
        {
            return Definition;
        }
    }
}
