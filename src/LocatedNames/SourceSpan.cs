/*
 * A name as the parser read it, with the place it was read: zrD8sYEBXN holds the text and
 * wPE8chgu44 where it stands. Emitters and merge steps use the text as a lookup key and the
 * location for diagnostics.
 */
namespace LocatedNames
{
    public class SourceSpan
    {
        public readonly string zrD8sYEBXN;
        public readonly Context.SourceLocation wPE8chgu44;

        public SourceSpan(string value, Context.SourceLocation location)
        {
            zrD8sYEBXN = value;
            wPE8chgu44 = location;
        }

        public override string ToString()
        {
            return zrD8sYEBXN;
        }

        public string Name
        {
            get { return zrD8sYEBXN; }
        }
    }
}
