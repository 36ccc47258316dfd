/*
 * Compiles a grouped sequence of element bindings into one constructed value. Resolve resolves
 * each element in turn, reports void elements and gathers optional element names. It then passes
 * the element types and names to HeaderMatcher to choose the result type. EmitIl depends on a
 * successful Resolve: it emits the resolved element sources in order, then a Newobj against the
 * chosen type. ContainsMatch is a separate recursive check over the TypeInfo array returned by
 * NFsaqdRo0Bn.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Bindings;
using TupleLiteralElements;
using TypeArgumentLists;
using Context;
using Data.Options;
using MemberKinds;
using Descriptors;
using ModelTypes;
using ILWriting;
using Emit.Operands.Identity;
using MemberFilters;
using HeaderParsing;
using TreeCloning;
using Messages;
using ModelMethods;
using MemberTables;
using Rewriting;
using Syntax;
using ExpressionModel;
using Reflection = System.Reflection;

namespace Nodes.Sequence
{
    public sealed class SequenceNode : Expression2
    {
        /// <summary>
        /// Element bindings in source order. The constructor keeps the caller's list as given
        /// rather than copying it, and Resolve replaces each binding's source in place.
        /// </summary>
        private List<Binding4> items;
        
        [MethodImpl (MethodImplOptions.NoInlining)]
        public SequenceNode (List<Binding4> elements, SourceLocation location)
        {
            items = elements;
            fVQyfuNfgR = location;
        }

        [MethodImpl (MethodImplOptions.NoInlining)]
        public List<Binding4> Items ()
        {
            return items;
        }

        [MethodImpl (MethodImplOptions.NoInlining)]
        protected override void CloneInto (CloneContext context, Expression2 target)
        {
            // Each binding is rebound through the clone context into a fresh list, so the clone
            // does not share this node's list.
            List<Binding4> value = new List<Binding4> (items.Count);
            foreach (Binding4 i in items)
            {
                value.Add (i.Rebind (context));
            }

            ((SequenceNode)target).items = value;
        }

        [MethodImpl (MethodImplOptions.NoInlining)]
        public static bool ContainsMatch (object type)
        {
            // Depth-first search: returns true at the first candidate TypeDescriptor.IsKnown
            // accepts, descends into candidates for which ilgaqi8QbdB holds, and returns false for
            // an empty array.
            TypeInfo[] attrs = ((TypeInfo) type).NFsaqdRo0Bn ();

            for (int i = 0; i < attrs.Length; i++)
            {
                TypeInfo candidate = attrs[i];
                if (TypeDescriptor.IsKnown (candidate))
                    return true;

                if (candidate.ilgaqi8QbdB () && ContainsMatch (candidate))
                    return true;
            }

            return false;
        }

        [MethodImpl (MethodImplOptions.NoInlining)]
        public override Expression2 VisitCallSite (OptionSet options)
        {
            // Reports code 8143 at this node's location and yields IdentityOperand.Instance in
            // place of this node.
            options.GetSiblingCursor().t754Bqt9pBo (8143, fVQyfuNfgR, StringTable.XXj41KveaYT (196648));

            return IdentityOperand.Instance;
        }

        [MethodImpl (MethodImplOptions.NoInlining)]
        public override Expression2 Resolve (OptionSet options)
        {
            // Starts as an empty group and becomes null once any element fails, but the loop keeps
            // going so every later void element is still reported.
            TypeGroup types = new TypeGroup (new ExpressionNode[0]);
            List<string> names = null;

            for (int i = 0; i < items.Count; i++)
            {
                Binding4 item = items[i];
                Expression2 resolved = item.Source ().TSpy9abYHL (options);
                // A failed element clears its binding's source and marks the whole sequence as
                // failed.
                if (resolved == null)
                {
                    item.SetSource (null);
                    types = null;
                    continue;
                }

                if (resolved.Type.EXT02dbFP2 == TypeKind.Void)
                {
                    options.GetSiblingCursor().QtI4BKvky1N (8210, resolved.m7vyGV3LWM(), StringTable.XXj41KveaYT (196750), resolved.Type.Text());
                    types = null;
                    continue;
                }

                // The names list is created lazily: the first named element backfills nulls for
                // all earlier elements, so for items [a, x: b] the list becomes [null, "x"].
                if (item.Name () != null)
                {
                    if (names == null)
                    {
                        names = new List<string> ();
                        for (int t = 0; t < i; t++)
                        {
                            names.Add (null);
                        }
                    }

                    names.Add (item.Name ());
                }
                else if (names != null)
                {
                    names.Add (null);
                }

                item.SetSource (resolved);

                if (types != null)
                    types.Add (new PassthroughNode (resolved.Type, resolved.m7vyGV3LWM ()));
            }

            // Set whether or not resolution succeeded.
            NODyITWjuS = EmitState.Value;

            if (types == null)
                return null;

            HeaderMatcher matcher = new HeaderMatcher (types, names, fVQyfuNfgR);
            // When the matcher finds no type, TypeDescriptor.Septenary is used, so a successful
            // Resolve leaves gQSyyqMeb0 non-null.
            gQSyyqMeb0 = matcher.Resolve (options, false) ?? TypeDescriptor.Septenary;
            return this;
        }

        [MethodImpl (MethodImplOptions.NoInlining)]
        public override void EmitIl (ILWriter writer)
        {
            AttributeBuilderSource value = null;

            // Pushes each resolved element in source order, and Newobj then consumes them as the
            // arguments of the member looked up on gQSyyqMeb0.
            foreach (Binding4 stuff in items)
            {
                stuff.Source().EmitIl (writer);
            }

            value = BindingContext.FindMember (gQSyyqMeb0, FieldAccess.Constructor (null), BindingMode.DeclaredOnly | BindingMode.InstanceOnly) as AttributeBuilderSource;
            writer.RoPW0xsPgn (System.Reflection.Emit.OpCodes.Newobj, value);
        }

        [MethodImpl (MethodImplOptions.NoInlining)]
        public override void WriteTrace (OptionSet options, TypeInfo target, bool explicitly)
        {
            options.GetSiblingCursor().h494BMUOpMm (8135, m7vyGV3LWM(), StringTable.XXj41KveaYT (196866), gQSyyqMeb0.Text(), target.Text());
        }
    }
}
