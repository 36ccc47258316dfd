/*
 * Constructor of the string template: its text and the values it embeds.
 */
namespace DynamicMemberAccess
{
   internal partial class StringTemplate
   {
      /// <summary>
      /// A template of the given text whose placeholders take arguments, at location.
      /// </summary>
      public StringTemplate(string text, Compilation.NodeList arguments, Context.SourceLocation location)
         : base(arguments, location)
      {
         this.text = text;
      }
   }
}
