/*
 * The parser's member state: None outside a member, ParameterList while a member's parameter list
 * is read (BuildMemberDeclaration sets it, ProcessPendingStatements and ResetAndDispatch clear it);
 * the grammar's reductions also store other values of it by number.
 */
namespace Scripting.Runtime
{
    internal partial class StackMachine
    {
        internal enum ExecutionState
        {
            None = 0,
            ParameterList = 1
        }
    }
}
