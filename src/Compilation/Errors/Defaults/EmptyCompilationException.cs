using DevConsole;
using UnityEngine;
using UnityEngine.UI;
using Syntax.Statements;
using Syntax.Checks;
using Syntax.Loops;
using Syntax.Literals;
using Syntax.Values;
using Syntax.Identifiers;
using Syntax.Integers;
using Syntax.Qualified;

namespace Compilation.Errors.Defaults
{
  /// <summary>
  /// Defines a CompilationException subtype that can be built with a message or with none, so catch
  /// blocks for CompilationException handle both forms.
  /// </summary>
  internal class EmptyCompilationException : CompilationException
  {
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public EmptyCompilationException(string message)
      : base(message)
    {
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public EmptyCompilationException()
      : base("")
    {
    }
  }
}
