/*
 * What the parser (Scripting.Runtime.StackMachine.Interpret) reads its tokens through: whether
 * any input is left, the code of the next token, and the value of the token read last (a literal's
 * constant, an identifier's located name).
 */
namespace TokenSources
{
    internal interface LexerBase
    {
        /// <summary>
        /// True while input is left to be read.
        /// </summary>
        bool HasMoreInput();

        /// <summary>
        /// Reads the next token and gives its code.
        /// </summary>
        int NextToken();

        /// <summary>
        /// The value of the token read last.
        /// </summary>
        object value();
    }
}
