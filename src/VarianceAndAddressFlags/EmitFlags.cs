/*
 * Signed flags that travel down a type or tree node: the variance of a type parameter (None,
 * Positive/Covariant, Negative/Contravariant, combined by multiplying the signs, as Resolver
 * does) and, for a boxing site, whether its address rather than its value is wanted (Address).
 */
namespace VarianceAndAddressFlags
{
    public enum EmitFlags
    {
        None = 0,
        Positive = 1,
        Covariant = Positive,
        Immediate = Positive,
        Negative = -1,
        Contravariant = Negative,
        Address = 2,
        Rename = 4
    }
}
