/*
 * The settings one compilation runs with: switches read while binding and emitting, and the
 * language level (LanguageLevel, Version) that newer constructs are checked against, and the
 * warning level.
 */
namespace ModuleCompilation
{
    public class CompilerSettings
    {
        public bool Optimize;
        public bool StdLib;
        public bool WriteMetadataOnly;
        public AccessModes.AccessMode LanguageLevel;
        public int WarningLevel;
        public bool Strict;

        public AccessModes.AccessMode Version
        {
            get { return LanguageLevel; }
            set { LanguageLevel = value; }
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
            get { return LanguageLevel; }
            set { LanguageLevel = value; }
        }

        public AccessModes.AccessMode Mode
        {
            get { return LanguageLevel; }
            set { LanguageLevel = value; }
        }

        public AccessModes.AccessMode AccessMode
        {
            get { return LanguageLevel; }
            set { LanguageLevel = value; }
        }
    }
}
