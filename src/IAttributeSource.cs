/*
 * A member that has a parameter list (methods, indexers, delegates).
 */
public interface IAttributeSource
{
    QaTqLB1EvvyuDneDeVP.ContextHandle GetContext();
    /// <summary>The type the member belongs to.</summary>
    Descriptors2.TypeInfo GetOwner();
}
