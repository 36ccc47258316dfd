/*
 * Reads the compile command's arguments into the compilation's settings (a DispatchQueue). An
 * argument that starts with '-' is an option, written name or name:value; any other argument is a
 * source file. The options: -out:file (the assembly written), -r:a,b or -reference:a,b (referenced
 * assemblies), -unsafe[+|-], -optimize[+|-] (-o), -nostdlib[+|-], -warn:n (-w:n, the warning
 * level), -langversion:n (the language level the newer constructs are checked against) and
 * -codepage:n (the encoding the sources are read in), -doc:file (the documentation file written
 * from the members' documentation). An option it does not know, a value it
 * can't read, or no source file at all is reported on the output and gives no settings.
 */
using System;
using System.IO;
using System.Text;
using Context;
using Diagnostics.Reporting;
using DiagnosticPrinters;
using Sinks;

namespace CommandRunner
{
    internal class CommandParser
    {
        /// <summary>
        /// The newest language level the settings readers compare against; the default level.
        /// </summary>
        private const int LatestVersion = 7;

        private readonly DiagnosticSink report;

        public CommandParser(TextWriter output)
        {
            report = new DiagnosticSink(new RewriterBase(output));
        }

        /// <summary>
        /// The settings the arguments give, or null once an argument could not be taken (the
        /// error is on the output then).
        /// </summary>
        public DispatchQueue Parse(string[] args)
        {
            DispatchQueue settings = new DispatchQueue();
            settings.WarningLevel = 4;
            settings.Version = (AccessModes.AccessMode)LatestVersion;
            settings.StdLib = true;
            foreach (string arg in args)
            {
                if (arg.Length > 1 && arg[0] == '-')
                {
                    if (!ParseOption(arg, settings))
                    {
                        return null;
                    }
                    continue;
                }
                settings.SourceFiles.Add(arg);
            }
            if (settings.SourceFiles.Count == 0)
            {
                // No source file was given.
                report.ReportGeneral(2008, string.Empty);
                return null;
            }
            return settings;
        }

        private bool ParseOption(string arg, DispatchQueue settings)
        {
            string name = arg.Substring(1);
            string value = null;
            int colon = name.IndexOf(':');
            if (colon >= 0)
            {
                value = name.Substring(colon + 1);
                name = name.Substring(0, colon);
            }
            // A trailing + or - turns a switch on or off.
            bool on = true;
            if (value == null && (name.EndsWith("+") || name.EndsWith("-")))
            {
                on = name.EndsWith("+");
                name = name.Substring(0, name.Length - 1);
            }
            switch (name.ToLowerInvariant())
            {
            case "out":
                if (string.IsNullOrEmpty(value))
                {
                    break;
                }
                settings.OutputFile = value;
                return true;
            case "r":
            case "reference":
                if (string.IsNullOrEmpty(value))
                {
                    break;
                }
                settings.References.AddRange(value.Split(new char[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries));
                return true;
            case "doc":
                if (string.IsNullOrEmpty(value))
                {
                    break;
                }
                settings.DocumentationFile = value;
                return true;
            case "unsafe":
                if (value != null)
                {
                    break;
                }
                settings.Unsafe = on;
                return true;
            case "o":
            case "optimize":
                if (value != null)
                {
                    break;
                }
                settings.Optimize = on;
                return true;
            case "nostdlib":
                if (value != null)
                {
                    break;
                }
                settings.StdLib = !on;
                return true;
            case "w":
            case "warn":
                int level;
                if (!int.TryParse(value, out level) || level < 0 || level > 4)
                {
                    break;
                }
                settings.WarningLevel = level;
                return true;
            case "langversion":
                int version;
                if (!int.TryParse(value, out version) || version < 1)
                {
                    break;
                }
                settings.Version = (AccessModes.AccessMode)version;
                return true;
            case "codepage":
                int codepage;
                if (!int.TryParse(value, out codepage))
                {
                    break;
                }
                try
                {
                    settings.Encoding = Encoding.GetEncoding(codepage);
                }
                catch (Exception)
                {
                    break;
                }
                return true;
            }
            // An unknown option, or a known one whose value can't be read.
            report.ReportGeneral(2007, "{0}", arg);
            return false;
        }
    }
}
