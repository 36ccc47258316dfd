/*
 * The settings of one compilation as the compile command reads them from its arguments: the
 * source files, the output assembly, the referenced assemblies, the encoding the sources are read
 * in and whether unsafe code is allowed, on top of the switches and levels that binding and
 * emitting read (ModuleCompilation.CompilerSettings). The module being compiled hands these settings to
 * every declaration; the parser reads the unsafe switch under the names its actions use.
 */
using System.Collections.Generic;
using System.Text;

namespace Diagnostics.Reporting
{
    public class DispatchQueue : ModuleCompilation.CompilerSettings
    {
        /// <summary>
        /// The source files, in the order given; each is read, tokenized and parsed in turn.
        /// </summary>
        public readonly List<string> SourceFiles = new List<string>();

        /// <summary>
        /// The assemblies the compiled code references, as given (a path or an assembly name).
        /// </summary>
        public readonly List<string> References = new List<string>();

        /// <summary>
        /// Where the compiled assembly is written.
        /// </summary>
        public string OutputFile;

        public Encoding Encoding = Encoding.UTF8;

        /// <summary>
        /// Where the documentation file is written (-doc:file); null when none is asked for.
        /// </summary>
        public string DocumentationFile;

        /// <summary>
        /// Unsafe code is allowed; off unless asked for.
        /// </summary>
        public bool Unsafe;

        public bool UnsafeEnabled
        {
            get { return Unsafe; }
        }

        public bool IsEnabled
        {
            get { return Unsafe; }
        }

        public bool AllowUnsafe
        {
            get { return Unsafe; }
        }
    }
}
