/*
 * A member known by its signature alone. MemberDescriptor.IsSameKind counts it as the same kind
 * without marking the descriptor merged.
 */
namespace Reflection.Descriptors;

public abstract class SignatureDescriptor : MemberModel.CacheBackend
{
}
