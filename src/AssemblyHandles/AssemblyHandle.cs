/*
 * The compiler's handle on one referenced or compiled assembly; GetFullName gives the name that
 * diagnostics quote.
 */
namespace AssemblyHandles
{
    public class AssemblyHandle
    {
        private readonly System.Reflection.Assembly assembly;

        public AssemblyHandle(System.Reflection.Assembly assembly)
        {
            this.assembly = assembly;
        }

        public string GetFullName()
        {
            return assembly.FullName;
        }

        public string Location()
        {
            return assembly.Location;
        }

        /// <summary>
        /// True for an assembly loaded from a file (a reference), false for a dynamic one being
        /// built.
        /// </summary>
        public bool eqfaMkQOdMB()
        {
            return !assembly.IsDynamic;
        }

        /// <summary>
        /// An assembly other than the one being compiled.
        /// </summary>
        public bool IsExternal()
        {
            return eqfaMkQOdMB();
        }

        /// <summary>
        /// True when this assembly grants other access to its internals (InternalsVisibleTo).
        /// </summary>
        public bool GrantsInternalsAccessTo(AssemblyHandle other)
        {
            string otherName = other.assembly.GetName().Name;
            foreach (object attribute in assembly.GetCustomAttributes(typeof(System.Runtime.CompilerServices.InternalsVisibleToAttribute), false))
            {
                string granted = ((System.Runtime.CompilerServices.InternalsVisibleToAttribute)attribute).AssemblyName;
                int comma = granted.IndexOf(',');
                if ((comma < 0 ? granted : granted.Substring(0, comma)).Trim() == otherName)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
