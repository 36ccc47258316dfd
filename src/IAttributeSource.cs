/*
 * A member that has a parameter list (methods, indexers, delegates).
 */
public interface IAttributeSource
{
    ParameterLists.ContextHandle GetContext();
    /// <summary>The type the member belongs to.</summary>
    ModelTypes.TypeInfo GetOwner();
}
