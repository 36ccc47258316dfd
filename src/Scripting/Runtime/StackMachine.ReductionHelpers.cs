/*
 * Builds the syntax tree and syntax-error messages for the compiler through four cooperating
 * pieces. ResolveTarget turns a parse target into a source location. AttachHandler and
 * DetachHandler open and close scope nodes on Scope. SaveState and RestoreState bracket each
 * member's compile state on stateStack, and the flag SaveState sets makes the next opened scope an
 * EmitterHost. LogDiagnostic reports an error at the current token position. When no error id is
 * given, it derives one from the expected-token list that BuildMessage produces.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using App.Traversal;
using App.Tree;
using Arguments;
using Attributes;
using Binding;
using Codegen;
using Context;
using EmitNodes;
using Emitting;
using Messages;
using Signatures;
using ExpressionModel;
using Hosting;
using Hashing;
using Targets;
using MemberNames;
using AccessModes;

namespace Scripting.Runtime
{
    internal partial class StackMachine
    {
        /// <summary>
        /// Checks the three known target types in this order and returns the first match's
        /// location. Any other object, including null, falls back to tokenSource's current
        /// position.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private SourceLocation ResolveTarget(object target)
        {
            ArgumentSpec argumentSpec = target as ArgumentSpec;
            if (argumentSpec != null)
            {
                return argumentSpec.G1OReIexya();
            }
            CacheOptions cacheOptions = target as CacheOptions;
            if (cacheOptions != null)
            {
                return cacheOptions.SHg8PiHvFy;
            }
            Expression2 expression = target as Expression2;
            if (expression != null)
            {
                return expression.m7vyGV3LWM();
            }
            return tokenSource.wKcTofT3h4();
        }

        /// <summary>
        /// The first scope becomes an AttributeTarget root. Right after SaveState, the next scope
        /// is an EmitterHost carrying PendingAttributes, and clearing isFinished limits that to one
        /// scope. Every other scope is an EmitNodeType child of the current scope.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AttachHandler(SourceLocation location)
        {
            if (Scope == null)
            {
                Scope = new AttributeTarget(Resolver, PendingAttributes, location, default(LayoutNode.NodeFlags));
                isFinished = false;
                return;
            }
            if (isFinished)
            {
                Scope = new EmitterHost(Scope, PendingAttributes, location, default(LayoutNode.NodeFlags));
                isFinished = false;
            }
            else
            {
                Scope = new EmitNodeType(Scope, location, SourceLocation.gtw43pt4v0B);
            }
        }

        /// <summary>
        /// Sets the text of Scope.Root at location, then makes the root's parent the current scope
        /// and returns the root.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private LayoutNode DetachHandler(SourceLocation location)
        {
            LayoutNode root = Scope.Root;
            root.SetText(location);
            Scope = root.Parent;
            return root;
        }

        /// <summary>
        /// Pushes four values that RestoreState pops in exactly the reverse order, so every call
        /// must be paired with one RestoreState. Changing the push order would break the casts
        /// there.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SaveState(bool isMethod, MethodSignature signature, bool readHeader, SourceLocation location)
        {
            stateStack.Push(checksumState);
            stateStack.Push(PendingAttributes);
            stateStack.Push(actionQueue);
            stateStack.Push(isHeaderRead);
            PendingAttributes = signature;
            if (isMethod)
            {
                // Method members call ReportFeatureNotAvailable when accessMode is Standard or lower, and other
                // members call it only under Restricted. Construction of the binder goes on in
                // either case.
                if (accessMode <= AccessMode.Standard)
                {
                    ReportFeatureNotAvailable(location, StringTable.XXj41KveaYT(60846));
                }
                checksumState = new MethodEmitter(location);
            }
            else
            {
                if (accessMode == AccessMode.Restricted)
                {
                    ReportFeatureNotAvailable(location, StringTable.XXj41KveaYT(60886));
                }
                checksumState = new MemberBinder(location);
            }
            isHeaderRead = readHeader;
            // Makes the next AttachHandler call build an EmitterHost for this member.
            isFinished = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private MemberBinder RestoreState(EmitterHost host)
        {
            if (isHeaderRead)
            {
                host.SetAsync(true);
            }
            checksumState.Host = host;
            // The inner member's binder is captured before the outer state is popped back, so the
            // caller receives it and the enclosing member's binder is restored.
            MemberBinder result = checksumState;
            isHeaderRead = (bool)stateStack.Pop();
            actionQueue = (BindingGroup)stateStack.Pop();
            PendingAttributes = (MethodSignature)stateStack.Pop();
            checksumState = (MemberBinder)stateStack.Pop();
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReportError(int code)
        {
            // Passing errorId 0 lets LogDiagnostic choose the id from the expected-token message.
            ReportErrorAt(0, code);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReportErrorAt(int errorId, int code)
        {
            LogDiagnostic(errorId, code, StringTable.XXj41KveaYT(60924));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LogDiagnostic(int errorId, int code, string detail)
        {
            // AllowTrailing is cleared even when the code is suppressed below. Code 259 is never
            // reported, and 423 is skipped when the current location's GetColumn() is 0.
            Wlwcbp0TAf().AllowTrailing = false;
            if (code == 259)
            {
                return;
            }
            if (code == 423)
            {
                SourceLocation current = tokenSource.wKcTofT3h4();
                if (current.GetColumn() == 0)
                {
                    return;
                }
            }
            string messageName = GetMessageName(code);
            string message = BuildMessage();
            // Places the diagnostic at the current position moved back by the length of the
            // reported name.
            SourceLocation location = tokenSource.wKcTofT3h4() - messageName.Length;
            if (errorId == 0)
            {
                if (message == StringTable.XXj41KveaYT(60962))
                {
                    // For codes from 261 to 371, e.g. 300, this case reports 1041 and stops. Any
                    // other code gets 1001 with a replacement message.
                    if (code > 260 && code < 372)
                    {
                        diagnostics.QtI4BKvky1N(1041, location, StringTable.XXj41KveaYT(60990), messageName);
                        return;
                    }
                    errorId = 1001;
                    message = StringTable.XXj41KveaYT(61072);
                }
                else if (message == StringTable.XXj41KveaYT(61096))
                {
                    errorId = 1026;
                }
                else
                {
                    errorId = 1525;
                }
            }
            // BuildMessage returns null once more than eight distinct names are expected, so the
            // shorter two-argument form is used.
            if (!string.IsNullOrEmpty(message))
            {
                diagnostics.V744BhMujCt(errorId, location, StringTable.XXj41KveaYT(61128), new string[3] { messageName, message, detail });
            }
            else
            {
                diagnostics.h494BMUOpMm(errorId, location, StringTable.XXj41KveaYT(61106), messageName, detail);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string BuildMessage()
        {
            // Collects the distinct names of the expected symbols and skips one marker name. It
            // also notes whether symbol 424 and one particular name occur, because both together
            // drop an entry.
            int[] symbols = BuildSymbolIndex(errorState);
            List<string> names = new List<string>(symbols.Length);
            bool hasAlternative = false;
            bool hasSpecial = false;
            for (int index = 0; index < symbols.Length; index++)
            {
                int symbol = symbols[index];
                hasSpecial |= symbol == 424;
                string name = GetDefaultMessageName(symbol);
                if (name == StringTable.XXj41KveaYT(61180))
                {
                    continue;
                }
                hasAlternative |= name == StringTable.XXj41KveaYT(30920);
                if (!names.Contains(name))
                {
                    names.Add(name);
                }
            }
            if (names.Count > 8)
            {
                return null;
            }
            if (hasAlternative & hasSpecial)
            {
                names.Remove(StringTable.XXj41KveaYT(61072));
            }
            if (names.Count == 1)
            {
                return StringTable.XXj41KveaYT(61204) + GetDefaultMessageName(symbols[0]) + StringTable.XXj41KveaYT(29008);
            }
            StringBuilder stringBuilder = new StringBuilder();
            names.Sort();
            // Each name is wrapped in a backtick and a closing string, and the last name gets an
            // extra prefix. The separator differs below three names. For example, names b and a
            // sort to a then b: a is followed by the short separator, and b gets the prefix and
            // the closing string.
            int count = names.Count;
            for (int i = 0; i < count; i++)
            {
                bool isLast = i + 1 == count;
                if (isLast)
                {
                    stringBuilder.Append(StringTable.XXj41KveaYT(61210));
                }
                stringBuilder.Append('`');
                stringBuilder.Append(names[i]);
                stringBuilder.Append(isLast ? StringTable.XXj41KveaYT(29008) : (count < 3 ? StringTable.XXj41KveaYT(61230) : StringTable.XXj41KveaYT(61220)));
            }
            return stringBuilder.ToString();
        }
    }
}
