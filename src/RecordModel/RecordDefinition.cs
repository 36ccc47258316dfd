/*
 * A record declared among a type's members (PInvokeMethod looks for one among GetMembers()). The
 * visitor has a handler for it; it declares no members of its own.
 */
namespace RecordModel
{
    public abstract class RecordDefinition : MemberModel.CacheBackend
    {
        /// <summary>
        /// The character set the record's string fields are marshalled with.
        /// </summary>
        public abstract void SetCharSet(System.Runtime.InteropServices.CharSet charSet);
    }
}
