/*
 * A class the compiler generates (closure classes, call-site holders), and the names of
 * compiler-generated members and types (lambda bodies, cached delegate fields, closure classes):
 * the host member's name, the kind prefix and the member's own name, numbered so that two of one
 * host never clash.
 */
using System.Globalization;

namespace Naming
{
    public class ConstructorBuilder2 : CilModel.MethodDefinition
    {
        public static string MakeName(string host, string typePrefix, string name, int id)
        {
            return string.Concat(host, typePrefix, name, id.ToString("X", CultureInfo.InvariantCulture));
        }
    }
}
