/*
 * The options that HashState hands to the parser through its Options property.
 */
namespace Hashing
{
    public class ValueResolver
    {
    }
}
