/*
 * A type that another type depends on, such as a base type or interface, together with the type
 * definition it was found through. Types whose dependencies could not be loaded list them as these,
 * so each can be reported where the type is used.
 */
using ModelTypes;
using ModelMembers;

namespace Bindings
{
    public class TypeBinding
    {
        public readonly TypeInfo Type;
        private readonly ArrayNode target;

        public TypeBinding(TypeInfo type, ArrayNode target)
        {
            Type = type;
            this.target = target;
        }

        public ArrayNode GetTarget()
        {
            return target;
        }
    }
}
