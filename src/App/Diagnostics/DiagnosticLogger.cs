/*
 * Writes parser trace lines to standard error, each prefixed with "[#]". Every public method
 * formats its arguments into one line and hands it to a single private writer. The order of output
 * therefore follows the order in which the parser calls these methods.
 */
using System;
using System.Runtime.CompilerServices;

namespace App.Diagnostics
{
    class DiagnosticLogger : LoggerBase
    {
        /// <summary>
        /// Every public method goes through this one call, so changing the stream or adding
        /// formatting here affects all trace lines at once.
        /// </summary>
        private void Write(string a)
        {
            Console.Error.WriteLine(a);

        }
        public void LogValue(int a, object b)
        {
            Write("[#]shift " + a + " to" + b);
        }
        public void LogShiftReduce(int a, int b, string c, object e)
        {
            Write("[#]shift " + a + " reduce on " + c + " to " + e);
        }
        /// <summary>
        /// Picks one of three message forms by c. Values 0 to 2 add the expected symbol count, 3
        /// adds "and goto end", and any other value prints the bare line. For example, LogReduce(4,
        /// 9, 1) writes "[#]reduce 4 rule 9(and expected 1 symbols)".
        /// </summary>
        public void LogReduce(int a, int b, int c)
        {
            if (c >= 0 && c <= 2)
            {
                Write("[#]reduce " + a + " rule " + b + "(and expected " + c + " symbols)");
                return;
            }
            if (c == 3)
            {
                Write("[#]reduce " + a + " rule " + b + " and goto end");
                return;
            }
            Write("[#]reduce " + a + " rule " + b);
        }
        public void ExpectZeroTokens(int a)
        {
            Write("[#]" + a + " expected to have zero tokens in queue?!");
        }
        public void discard(int state, int token, string name, object value)
        {
            Write("[#]discard state=" + state + ", token=" + name + "(" + value);
        }

        /// <summary>
        /// Only a, b, c and e appear in the message; i is not written.
        /// </summary>
        public void LogPosition(int a, int b, int c, string e, int i)
        {
            Write("[#]GotoState from state=" + a + " goto " + b + " by token(" + c + "?) " + e);
        }
        public void LogGoto(int a, int b)
        {
            Write("[#]goto " + a + " to " + b);
        }
        public void LogObject(object a)
        {
            Write("[#]accept " + a);
        }

        public void error(string message)
        {
            Write("[#]error: " + message);
        }

        /// <summary>
        /// Takes no arguments, so the line names no state or token.
        /// </summary>
        public void reject()
        {
            Write("[#]error from default action points");
        }
    }
}
