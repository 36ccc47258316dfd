/*
 * Whether ArgumentLexer may take a documentation comment at the place it is reading: None (the
 * default) collects it, NotAllowed means a declaration has already begun, Error means a misplaced
 * comment has been seen and reported.
 */
namespace ItemRegistry
{
    internal enum WriteMode
    {
        None,
        NotAllowed,
        Error
    }
}
