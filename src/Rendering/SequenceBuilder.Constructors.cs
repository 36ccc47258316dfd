/*
 * Constructor of the dynamic invocation: the name called (null when a value is invoked), the
 * arguments, whether the call is the receiver of a null-conditional access, and the location;
 * its binder is the one BuildSequence builds.
 */
namespace Rendering
{
   internal partial class SequenceBuilder
   {
      public SequenceBuilder(NameExpressions.NamedNode target, Compilation.NodeList arguments, bool isSealed, Context.SourceLocation location)
         : base(arguments, location)
      {
         this.target = target;
         this.isSealed = isSealed;
      }

      protected override ExpressionModel.Expression2 CreateCallSiteBinder(Data.Options.OptionSet options, Compilation.NodeList arguments)
      {
         return BuildSequence(options, arguments);
      }
   }
}
