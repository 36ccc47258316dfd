using DevConsole;
using UnityEngine;
using UnityEngine.UI;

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
