/*
 * Turns compiler problems into numbered diagnostics, and as an EmitterHost it also hosts emitted
 * code. Attach makes this reporter a resolver's root source and registers the resolver in the
 * shared context under its key name. The two Write overloads and WriteAt each
 * pass one message to the context's diagnostics, each with a fixed code and a string-table format.
 * SetItem and SetItems install a one- or two-argument method signature with matching bindings;
 * LoopNode calls SetItems before emitting through this reporter.
 */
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
using Context;
using DefaultValueEmit;
using Messages;
using Hosting;
using Resolution;
using Signatures;
using ParameterDeclarations;

namespace Diagnostics.Reporting
{
  public class ErrorReporter : EmitterHost
  {
    public ErrorReporter()
    {
    }

    /// <summary>
    /// A block of its own spanning start to end, with no enclosing block.
    /// </summary>
    public ErrorReporter(SourceLocation start, SourceLocation end) : base(null, start, end)
    {
    }

    /// <summary>
    /// A block nested in parent that starts at start.
    /// </summary>
    public ErrorReporter(App.Tree.LayoutNode parent, SourceLocation start) : base(parent, start, SourceLocation.None)
    {
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void Attach(PathResolver resolver)
    {
      // The root source is set before registration, so the resolver already points at this
      // reporter once it is in the context.
      resolver.SetRootSource(this);
      this.GetContext().Register(resolver.GetKeyName(), resolver, true);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public override void Write(string message, DiagnosticContext context, string detail)
    {
      // The report is placed at the context's pending result rather than at a source location, and
      // it uses code 1931 where the two-argument overload uses 1930.
      this.GetContext().GetDiagnostics().Report(1931, context.GetPendingResult(), StringTable.GetString(203828), (object) message);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public override void Write(string message, DiagnosticContext context)
    {
      this.GetContext().GetDiagnostics().Report(1930, context.GetPendingResult(), StringTable.GetString(203970), (object) message);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public override void WriteAt(string message, SourceLocation location)
    {
      // Unlike the Write overloads, this passes the source location itself as the place of
      // the report.
      this.GetContext().GetDiagnostics().Report(1948, location, StringTable.GetString(204098), (object) message);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void SetItem(Argument item)
    {
      this.Signature = new MethodSignature(new Argument[1]
      {
        item
      });
      // There is one binding per signature slot, and it points back to this reporter at index 0.
      this.Bindings = new EmitterHost.ReporterBinding[1]
      {
        new EmitterHost.ReporterBinding((EmitterHost) this, 0)
      };
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void SetItems(Argument first, Argument second)
    {
      this.Signature = new MethodSignature(new Argument[2]
      {
        first,
        second
      });
      // Binding i refers to slot i: 0 for the first argument and 1 for the second, matching the
      // order in the signature.
      this.Bindings = new EmitterHost.ReporterBinding[2]
      {
        new EmitterHost.ReporterBinding((EmitterHost) this, 0),
        new EmitterHost.ReporterBinding((EmitterHost) this, 1)
      };
    }

    public sealed class ReporterState : DefaultValueParameter
    {
      /// <summary>
      /// This field is static, so every reporter shares it. Reset sets it back to 0.
      /// </summary>
      public static int NextId;
      public readonly Argument Argument2;
      public readonly string label;

      public ReporterState(string name, string label, Argument argument2, SourceLocation location) : base(name, location)
      {
        this.label = label;
        this.Argument2 = argument2;
      }

      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      public static void Reset()
      {
        ErrorReporter.ReporterState.NextId = 0;
      }
    }
  }
}
