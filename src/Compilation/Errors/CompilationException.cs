using System;
using DevConsole;
using UnityEngine;
using UnityEngine.UI;

namespace Compilation.Errors
{
  /// <summary>
  /// Defines the base exception for compilation failures. It only passes its message to
  /// System.Exception, and EmptyCompilationException derives from it.
  /// </summary>
  internal class CompilationException : Exception
  {
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public CompilationException(string message)
      : base(message)
    {
    }
  }
}
