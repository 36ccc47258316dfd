/*
 * One rule of the parser state that HashState keeps in its Rules array.
 */
namespace Hashing
{
    public class ArgumentSpec
    {
    }
}
