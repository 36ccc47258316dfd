/*
 * A property declaration. Only the kind is known to the files built so far (NamedNode names it
 * in diagnostics); its members come with the declarations that create it.
 */
namespace eWJoTp1RSBidqJiUew5
{
    public abstract partial class IdentifierNode : MemberModel.CacheBackend
    {
    }
}
