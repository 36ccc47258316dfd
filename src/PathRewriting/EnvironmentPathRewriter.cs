/*
 * Wraps each string passed to Rewrite in a prefix and suffix that the static constructor builds
 * once from environment variables. They are built only when the mode variable allows it and
 * descriptors 1 and 2 are both terminals; otherwise text passes through unchanged. The color names
 * in the setting map to indices 0 to 7, which become numeric codes offset by 30 for foreground and
 * 40 for background. Profiler keeps one stopwatch per stage plus a total stopwatch, then prints
 * each stage's percentage and milliseconds, the unmeasured remainder and the total. The two
 * exception types only carry a message.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;

namespace PathRewriting
{
    internal class EnvironmentPathRewriter : DiagnosticPrinters.RewriterBase
    {
        /// <summary>
        /// Stays null unless every check in the static constructor passes; Rewrite then returns
        /// text as given.
        /// </summary>
        private static readonly string prefix;
        private static readonly string suffix;

        /// <summary>
        /// Runs once per process. Each early return leaves prefix and suffix null, which turns
        /// coloring off.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static EnvironmentPathRewriter()
        {
            ModuleStartup.Initializer.EnsureInitialized();

            var mode = Environment.GetEnvironmentVariable(Messages.StringTable.XXj41KveaYT(166808));
            bool isActive = false;

            // These three modes enable coloring only if a second variable is set at all, whatever
            // its value; two other modes enable it outright.
            if (mode == Messages.StringTable.XXj41KveaYT(166820) || mode == Messages.StringTable.XXj41KveaYT(166834) || mode == Messages.StringTable.XXj41KveaYT(166846))
            {
                if (Environment.GetEnvironmentVariable(Messages.StringTable.XXj41KveaYT(166932)) != null) isActive = true;
            }
            else if (mode == Messages.StringTable.XXj41KveaYT(166874) || mode == Messages.StringTable.XXj41KveaYT(166900)) isActive = true;

            if (!isActive)
                return;

            // Both streams must be terminals, so redirecting either one turns color off.
            if (!Features.TerminalDetector.IsTerminal(1) || !Features.TerminalDetector.IsTerminal(2))
                return;

            // An unset variable falls back to a built-in default setting.
            string ord = Environment.GetEnvironmentVariable(Messages.StringTable.XXj41KveaYT(166954)) ?? Messages.StringTable.XXj41KveaYT(166978);

            if (ord == Messages.StringTable.XXj41KveaYT(66186))
                return;

            // Any value without the expected leading text is ignored rather than rejected with an
            // error.
            if (!ord.StartsWith(Messages.StringTable.XXj41KveaYT(167002)))
                return;

            // Drops the first seven characters, leaving a foreground name optionally followed by a
            // separator and a background name.
            ord = ord.Substring(7);

            int split = ord.IndexOf(Messages.StringTable.XXj41KveaYT(40330));

            if (split != -1)
            {
                string left = ord.Substring(0, split);
                // Skips the single character at the separator position.
                string right = ord.Substring(split + 1);
                // The background code is emitted ahead of the foreground code.
                prefix = BackgroundCode(right) + ForegroundCode(left);
            }
            else
            {
                prefix = ForegroundCode(ord);
            }

            suffix = Messages.StringTable.XXj41KveaYT(167020);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public EnvironmentPathRewriter(TextWriter f) : base(f)
        {
            ModuleStartup.Initializer.EnsureInitialized();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int ColorIndex(string name)
        {
            if (name == Messages.StringTable.XXj41KveaYT(167032)) return 0;
            if (name == Messages.StringTable.XXj41KveaYT(167046)) return 1;
            if (name == Messages.StringTable.XXj41KveaYT(167056)) return 2;
            if (name == Messages.StringTable.XXj41KveaYT(167070)) return 3;
            if (name == Messages.StringTable.XXj41KveaYT(167086)) return 4;
            if (name == Messages.StringTable.XXj41KveaYT(167098)) return 5;
            if (name == Messages.StringTable.XXj41KveaYT(167116)) return 6;
            if (name == Messages.StringTable.XXj41KveaYT(167128) || name == Messages.StringTable.XXj41KveaYT(167140)) return 7;

            // Unrecognised names, including null, fall back to index 7, the same as the two
            // explicit names above.
            return 7;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string ForegroundCode(string name)
        {
            string add = "";

            if (name.StartsWith(Messages.StringTable.XXj41KveaYT(167154)))
            {
                add = Messages.StringTable.XXj41KveaYT(167170);
                // After the modifier prefix matches, its six characters are removed before the
                // lookup, and an extra fragment is placed before the number.
                name = name.Substring(6);
            }

            // For example, index 1 gives 31 and index 7 gives 37.
            int code = 30 + ColorIndex(name);
            return Messages.StringTable.XXj41KveaYT(167178) + add + code.ToString() + Messages.StringTable.XXj41KveaYT(6332);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string BackgroundCode(string name)
        {
            // Same layout as ForegroundCode with an offset of 40 and no modifier, so index 2 gives
            // 42.
            return Messages.StringTable.XXj41KveaYT(167178) + (40 + ColorIndex(name)).ToString() + Messages.StringTable.XXj41KveaYT(6332);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override string Rewrite(string a)
        {
            if (prefix != null)
                return prefix + a + suffix;

            return a;
        }
    }
}

namespace Profiling
{
    internal partial class Profiler
    {
        /// <summary>
        /// Indexed by ProfileStage; a null array makes every per-stage method do nothing.
        /// </summary>
        private readonly Stopwatch[] phaseTimers;
        private Stopwatch totalTimer;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Start(ProfileStage type)
        {
            if (phaseTimers == null)
                return;

            var sw = new Stopwatch();
            phaseTimers[(int)type] = sw;
            sw.Start();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void StartTotal()
        {
            totalTimer = new Stopwatch();
            totalTimer.Start();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void StopPhase(ProfileStage a)
        {
            if (phaseTimers == null)
                return;

            phaseTimers[(int)a].Stop();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void StopTotal()
        {
            totalTimer.Stop();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReportTimings()
        {
            if (phaseTimers == null)
                return;

            var map = new Dictionary<ProfileStage, string>
            {
                { (ProfileStage)0, Messages.StringTable.XXj41KveaYT(167186) },
                { (ProfileStage)1, Messages.StringTable.XXj41KveaYT(167230) },
                { (ProfileStage)2, Messages.StringTable.XXj41KveaYT(167278) },
                { (ProfileStage)3, Messages.StringTable.XXj41KveaYT(167326) },
                { (ProfileStage)4, Messages.StringTable.XXj41KveaYT(167388) },
                { (ProfileStage)5, Messages.StringTable.XXj41KveaYT(167454) },
                { (ProfileStage)6, Messages.StringTable.XXj41KveaYT(167520) },
                { (ProfileStage)7, Messages.StringTable.XXj41KveaYT(167558) },
                { (ProfileStage)8, Messages.StringTable.XXj41KveaYT(167636) },
                { (ProfileStage)9, Messages.StringTable.XXj41KveaYT(167678) },
                { (ProfileStage)10, Messages.StringTable.XXj41KveaYT(167720) },
                { (ProfileStage)11, Messages.StringTable.XXj41KveaYT(167762) }
            };

            int idx = 0;
            // A 2000 ms total gives 20, so a 500 ms stage prints 25. A 0 ms total makes this 0,
            // and the divisions below produce infinity or NaN instead of throwing.
            double chunkMs = totalTimer.ElapsedMilliseconds / 100.0; // one percent of the total
            long total = totalTimer.ElapsedMilliseconds;

            var sws = phaseTimers;
            foreach (var i in sws)
            {
                string taskName = map[(ProfileStage)idx++];
                // Stages that were never started count as 0 ms.
                long todapar = i != null ? i.ElapsedMilliseconds : 0L;

                System.Console.WriteLine(Messages.StringTable.XXj41KveaYT(167818), todapar / chunkMs, todapar, taskName);
                // Whatever is left after subtracting every stage is the unmeasured remainder. It
                // goes negative if stages overlap.
                total -= todapar;
            }

            System.Console.WriteLine(Messages.StringTable.XXj41KveaYT(167866), total / chunkMs, total);
            System.Console.WriteLine();
            // Prints the TimeSpan rather than milliseconds, so the total is shown with full
            // precision.
            System.Console.WriteLine(Messages.StringTable.XXj41KveaYT(167930), totalTimer.Elapsed);
        }
    }
}

namespace Configuration
{
    /// <summary>
    /// Raised for configuration errors; the message goes unchanged to Exception.
    /// </summary>
    internal class ConfigurationException : Exception
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ConfigurationException(string message) : base(message)
        {
            ModuleStartup.Initializer.EnsureInitialized();
        }

        public ConfigurationException()
        {
        }

        public ConfigurationException(string format, object[] args) : base(string.Format(format, args))
        {
        }

        public ConfigurationException(Exception inner, string format, object[] args) : base(string.Format(format, args), inner)
        {
        }

        /// <summary>
        /// The inner exception's message is kept; the member or location only says where it arose.
        /// </summary>
        public ConfigurationException(MemberModel.CacheBackend member, Exception inner) : base(inner.Message, inner)
        {
        }

        public ConfigurationException(Exception inner, Context.SourceLocation location) : base(inner.Message, inner)
        {
        }
    }
}

namespace Validation
{
    /// <summary>
    /// Raised for validation errors; the message goes unchanged to Exception.
    /// </summary>
    internal class ValidationException : Exception
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ValidationException(string message) : base(message)
        {
            ModuleStartup.Initializer.EnsureInitialized();
        }
    }
}
