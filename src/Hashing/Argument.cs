/*
 * One entry of the parser state that HashState keeps in its Entries list.
 */
namespace Hashing
{
    public class Argument
    {
    }
}
