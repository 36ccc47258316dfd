using System;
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
