/*
 * Turns a template string and its arguments into a binding of four items (its current lookup
 * flags, the text, the document range and the rewritten arguments) and picks the binding name by
 * whether it is deferred. Resolve records whether the template counts as nested before the base
 * resolution runs, and IsNested returns that stored value.
 */
using System.Runtime.CompilerServices;
using App.InitializedCreations;
using Ast;
using Compilation;
using Data.Options;
using Elements;
using Literals.String;
using Messages;
using ExpressionModel;
using OperationBindingFlags;
using ArgumentWrappers;
using Bindings;

namespace DynamicMemberAccess
{
   internal partial class StringTemplate : NodeBase
   {
      private readonly string text;

      private bool isNested;

      [MethodImpl(MethodImplOptions.NoInlining)]
      protected override Expression2 BuildElements(OptionSet options, NodeList arguments, bool isDeferred)
      {
         NodeList items = new NodeList(4);
         items.Add(new ListItem(new Annotation.BinderFlagsArgument(BinderFlags, this)));
         items.Add(new ListItem(new StringLiteral(options.GetSelection(), text, fVQyfuNfgR)));
         items.Add(new ListItem(new ArgumentWrapper(options.GetDocumentRange(), fVQyfuNfgR)));
         items.Add(new ListItem(new ExpressionRewriter(arguments.ToExpression(options), fVQyfuNfgR)));
         // A caller that passes false is still treated as deferred when lookup flag 128 is set on
         // this node.
         isDeferred |= (BinderFlags & (LookupFlags)128) != 0;
         return new BindingNode(CreateHelperReference(isDeferred ? StringTable.XXj41KveaYT(80524) : StringTable.XXj41KveaYT(80502), fVQyfuNfgR), items);
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      public override Expression2 Resolve(OptionSet options)
      {
         // When every bit of option flag 65536 is set, the value from an earlier call is kept,
         // which is false if none ran; the first child is read only for templates that are not
         // leaves.
         if (!options.HasAll((OptionSet.OptionFlags)65536))
         {
            isNested = IsLeaf() || GetArguments()[0].Ni55uFF5BU.IsLeaf();
         }
         return base.Resolve(options);
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      protected override bool IsNested()
      {
         return isNested;
      }
   }
}
