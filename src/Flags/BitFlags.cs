/*
 * Keeps a set of combinable bit flags and lets a caller change some of them for the length of a
 * using block, restoring just those bits when the scope is disposed. It also holds parser state,
 * with settings properties and an MD5 provider that is built on first use.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;

namespace Flags
{
    public class BitFlags
    {
        [System.Flags]
        public enum EmitFlag
        {
            First = 0x1,
            Second = 0x2,
            Third = 0x4,
            Fourth = 0x8,
            Fifth = 0x10,
            Checked = 0x20,
            CheckOverflow = Checked,
            Optimize = 0x40,
            Scoped = 0x80,
            SpillArguments = 0x100,
            Callvirt = 0x200,
            ResultDiscarded = 0x400,
            UsesBodyEmitter = 0x800,
            NoDebugInfo = 0x1000,
            // Set by the checked statement (App.Scoping.ScopedDelegate) and read by the operators as Checked.
            If4XWJlJjqkAFKKYdZt = Checked
        }

        protected EmitFlag currentFlags;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool HasFlag(EmitFlag flag)
        {
            // True only when every bit of flag is set: with only First set, asking for
            // First|Second masks to First, so the result is false. An empty flag always gives
            // true.
            return (currentFlags & flag) == flag;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public FlagScope ApplyFlag(EmitFlag flag, bool enabled)
        {
            // Passing the flag itself as value sets its bits, and passing 0 clears them.
            return new FlagScope(this, flag, enabled ? flag : 0);
        }

        public struct FlagScope : IDisposable
        {
            private readonly BitFlags owner;
            private readonly EmitFlag keepMask;
            private readonly EmitFlag previous;
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal FlagScope(BitFlags owner, EmitFlag flag, EmitFlag value)
            {
                this.owner = owner;
                // keepMask protects every bit outside flag, and previous saves only flag's own
                // bits.
                keepMask = (EmitFlag)~flag;
                previous = owner.currentFlags & flag;
                // Example: with current First|Third, flag Third and value 0, current becomes First
                // and previous holds Third.
                owner.currentFlags = owner.currentFlags & keepMask | value & flag;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void Dispose()
            {
                // Puts back only flag's saved bits and keeps other changes, so nested scopes must
                // be disposed in reverse order.
                owner.currentFlags = owner.currentFlags & keepMask | previous;
            }
        }
    }
}
namespace Hashing
{
    internal class HashState
    {
        private MD5 md5;
        public readonly char[] Symbols = " \t\n\x0B\f\r ᠎".ToCharArray();
        public readonly Dictionary<char[], string>[] Tables;
        public readonly List<Argument> Entries;
        public readonly char[] KeyChars;
        public readonly char[] ValueChars;
        private ValueResolver options;
        private bool isEnabled;
        private ArgumentSpec[] rules;

        /// <summary>
        /// The tables a tokenizer of this session shares: names interned by length (up to 512
        /// characters), and the buffers names and numbers are gathered in.
        /// </summary>
        public HashState()
        {
            Tables = new Dictionary<char[], string>[513];
            Entries = new List<Argument>();
            KeyChars = new char[512];
            ValueChars = new char[512];
        }

        public ValueResolver Options
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return options; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { options = value; }
        }

        public bool IsEnabled
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return isEnabled; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { isEnabled = value; }
        }

        public ArgumentSpec[] Rules
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return rules; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { rules = value; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public MD5 GetMd5()
        {
            // Creates the provider on the first call and returns that same instance afterwards.
            return md5 ?? (md5 = MD5.Create());
        }
    }
}
