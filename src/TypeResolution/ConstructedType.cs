/*
 * An instance of a generic type definition over type arguments (List<int> from List<T>). It
 * shares kind and name with its definition; its members, base and interfaces are the
 * definition's with the type arguments put in, and it builds its runtime Type from theirs;
 * TypeInfo.MakeGeneric creates one per argument list.
 */
namespace TypeResolution
{
    public class ConstructedType : ModelTypes.TypeInfo
    {
        public ConstructedType(ModelTypes.TypeInfo definition, ModelTypes.TypeInfo[] arguments)
        {
            SetConstruction(definition, arguments);
        }

        public static bool IsOpenType(ModelTypes.TypeInfo type)
        {
            return type.IsOpenType();
        }

        /// <summary>
        /// True when an argument (at any depth) could not be resolved.
        /// </summary>
        public bool ContainsUnresolvedType()
        {
            foreach (ModelTypes.TypeInfo argument in GetTypeArguments())
            {
                if (IsUnresolved(argument) || argument is ConstructedType && ((ConstructedType)argument).ContainsUnresolvedType())
                {
                    return true;
                }
            }
            return false;
        }
    }
}
