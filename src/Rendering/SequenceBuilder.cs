/*
 * Builds a binding expression for a target node: a list of child items holding lookup flags, an
 * optional name, the target's resolved member slots or a diagnostic, the document range and an
 * argument body, wrapped in a BindingNode whose name depends on whether a name was added. Create
 * makes unsealed instances with preset lookup flags, ApplyFlags adds one more flag before the base
 * class writes, and IsBlock is true only for a TypedAssignment target.
 */
using System.Runtime.CompilerServices;
using App.InitializedCreations;
using Ast;
using TypeArgumentLists;
using Compilation;
using Context;
using Data.Options;
using ModelTypes;
using Diagnostics;
using ILWriting;
using Literals.String;
using Messages;
using NameExpressions;
using Resolvers;
using ExpressionModel;
using VisitableNodes;
using ArgumentWrappers;
using Blocks;
using Calls;
using Bindings;
using ConditionalNodes;
using NamedNode = NameExpressions.NamedNode;
using OperationBindingFlags;

namespace Rendering
{
   internal partial class SequenceBuilder : Annotation, IVisitable
   {
      private readonly NamedNode target;
      private readonly bool isSealed;

      /// <summary>
      /// Both arguments are cast, so a non-null target that isn't a NamedNode, or
      /// arguments that aren't a NodeList, throw InvalidCastException; instances made here are
      /// never sealed.
      /// </summary>
      [MethodImpl(MethodImplOptions.NoInlining)]
      public static SequenceBuilder Create(object target, object arguments, SourceLocation location)
      {
         return new SequenceBuilder((NamedNode)target, (NodeList)arguments, false, location) { BinderFlags = (LookupFlags)4 };
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      public Expression2 BuildSequence(OptionSet options, NodeList arguments)
      {
         // Capacity is the most items each case can add: with a target, the lookup, name, members
         // or diagnostic, range and body make five; a null target is neither a ConditionalNode nor
         // a ScopedResolver, so only the lookup, range and body are added, three.
         NodeList items = new NodeList(target != null ? 5 : 3);
         bool hasName = target is ConditionalNode;
         LookupFlags lookup;
         // A ConditionalNode target keeps lookup 0 even if it is also a ScopedResolver, because
         // this test only runs while hasName is still false.
         if (!hasName && target is ScopedResolver)
         {
            lookup = (LookupFlags)2;
            hasName = true;
         }
         else
         {
            lookup = (LookupFlags)0;
         }
         items.Add(new ListItem(new Annotation.BinderFlagsArgument(lookup, this)));
         if (hasName)
         {
            items.Add(new ListItem(new StringLiteral(options.GetSelection(), target.Name, target.m7vyGV3LWM())));
         }
         // If member resolution fails, nothing goes in this slot; the diagnostic takes the slot
         // only when a named target has no items.
         if (target != null && target.HasItems)
         {
            TypeGroup scope = target.Scope;
            if (scope.ResolveMembers(options, false))
            {
               CompiledBlock block = new CompiledBlock(scope.qjc4Y3jOOPP(), fVQyfuNfgR);
               TypeInfo[] slots = scope.Slots;
               for (int index = 0; index < slots.Length; index++)
               {
                  block.Add(new ArgumentWrapper(slots[index], fVQyfuNfgR));
               }
               items.Add(new ListItem(new ExpressionRewriter(block, fVQyfuNfgR)));
            }
         }
         else if (hasName)
         {
            items.Add(new ListItem(new DiagnosticWriter(fVQyfuNfgR)));
         }
         items.Add(new ListItem(new ArgumentWrapper(options.GetDocumentRange(), fVQyfuNfgR)));
         Expression2 body;
         // Without arguments, the body is a call with an empty block instead of the rewritten
         // argument expression.
         if (arguments != null)
         {
            body = new ExpressionRewriter(arguments.ToExpression(options), fVQyfuNfgR);
         }
         else
         {
            body = new CallNode(new ConditionalNode((Expression2)Annotation.lZgIjbs656(fVQyfuNfgR), StringTable.XXj41KveaYT(7880), fVQyfuNfgR), new CompiledBlock(0, fVQyfuNfgR), fVQyfuNfgR);
         }
         items.Add(new ListItem(body));
         return new BindingNode(CreateHelperReference(hasName ? StringTable.XXj41KveaYT(80474) : StringTable.XXj41KveaYT(40266), fVQyfuNfgR), items);
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      public override void ApplyFlags(ILWriter writer)
      {
         // The flag is set before the base call so the base writer sees it, and it stays set on
         // the node afterwards.
         BinderFlags |= (LookupFlags)256;
         base.ApplyFlags(writer);
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      protected override bool IsSealed()
      {
         return isSealed;
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      public override bool IsBlock()
      {
         return target is TypedAssignment;
      }
   }
}
