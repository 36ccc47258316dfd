/*
 * The settings one compilation runs with: switches read while binding and emitting, and the
 * language level (v414edgTefe, Version) that newer constructs are checked against, and the
 * warning level.
 */
namespace Metadata3
{
    public class CompilerSettings
    {
        public bool cPk4eJfqDuq;
        public bool YVo4eTpwL8U;
        public bool Odu4e0NJDB8;
        public AccessModes.AccessMode v414edgTefe;
        public int WarningLevel;
        public bool Strict;

        public AccessModes.AccessMode Version
        {
            get { return v414edgTefe; }
            set { v414edgTefe = value; }
        }

        /// <summary>
        /// The settings of the compiler (these).
        /// </summary>
        public CompilerSettings GetCompiler()
        {
            return this;
        }

        public AccessModes.AccessMode LanguageVersion
        {
            get { return v414edgTefe; }
            set { v414edgTefe = value; }
        }

        public AccessModes.AccessMode Mode
        {
            get { return v414edgTefe; }
            set { v414edgTefe = value; }
        }

        public AccessModes.AccessMode AccessMode
        {
            get { return v414edgTefe; }
            set { v414edgTefe = value; }
        }
    }
}
