/*
 * The method the parser declares on the REPL's wrapper class (DefineTypeMembers): a public static
 * method that takes the result by reference and holds the statements typed, completed with its
 * body when the parser closes it (CloseScope) and made async when an await was read in it. No file
 * of the first commit names the method, so it takes the name of the class it is declared in.
 */
using Emit.Generated;
using ModifierFlagSet = ModifierFlags.ModifierFlags;

namespace Scripting.Runtime
{
    internal class MemberScope : GeneratedMethods.MethodBody
    {
        public MemberScope(ProxyTypeBase type, Rewriting.PassthroughNode returnType, ModifierFlagSet modifiers, Signatures.MethodSignature signature)
            : base(type, returnType, modifiers, new MemberNames.CacheOptions(type.GetName()), signature, null)
        {
        }

        /// <summary>
        /// The body the parser built for the statements typed.
        /// </summary>
        public void Complete(Targets.AttributeTarget body)
        {
            SetBody(body);
        }

        /// <summary>
        /// An await was read in the body: the method becomes async.
        /// </summary>
        public void MarkPending()
        {
            modifiers |= ModifierFlagSet.ASYNC;
        }
    }
}
