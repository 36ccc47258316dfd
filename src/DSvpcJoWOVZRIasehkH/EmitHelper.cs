/*
 * An indexer declaration: a property reached with arguments, so besides its accessors it has a
 * parameter list (GetIndexerParameters). All indexers of a type share one metadata name.
 */
namespace DSvpcJoWOVZRIasehkH
{
    public abstract class EmitHelper : PropertyDeclarationBases.CodeLengthSet
    {
        protected Signatures.MethodSignature parameters;

        /// <summary>
        /// The indexer's parameters.
        /// </summary>
        public Signatures.MethodSignature GetIndexerParameters()
        {
            return parameters;
        }
    }
}
