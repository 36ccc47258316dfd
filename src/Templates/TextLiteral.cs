/*
 * A string template that always reports itself as a leaf, so StringTemplate.Resolve marks it
 * nested without reading its first child.
 */
using System.Runtime.CompilerServices;
using Compilation;
using Context;
using ModuleStartup;
using DynamicMemberAccess;

namespace Templates
{
   internal class TextLiteral : StringTemplate
   {
      [MethodImpl(MethodImplOptions.NoInlining)]
      public TextLiteral(string text, NodeList arguments, SourceLocation location) : base(text, arguments, location)
      {
         Initializer.EnsureInitialized();
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      public override bool IsLeaf()
      {
         return true;
      }
   }
}
