/*
 * Wraps an already typed inner expression and its arguments into a Newobj of a given type. The
 * type comes from the constructor and Resolve throws, so this node has to be built already
 * resolved. EmitIl pushes the target unless it is a SequenceNode, then the arguments, then
 * constructs the result.
 */
using System;
using System.Collections.Generic;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using UnityEngine;
using Bindings;
using Context;
using Data.Options;
using ModelTypes;
using ILWriting;
using MemberFilters;
using Handlers;
using Messages;
using ModelMethods;
using Nodes.Sequence;
using MemberTables;
using ExpressionModel;

namespace Nodes.Wrapping
{
    internal class WrapperNode : Expression2
    {
        private List<Expression2> arguments;
        private Expression2 target;
        
        [MethodImpl (MethodImplOptions.NoInlining)]
        public WrapperNode (Expression2 inner, TypeInfo type, List<Expression2> args, SourceLocation location)
        {
            target = inner;
            gQSyyqMeb0 = type;
            arguments = args;
            fVQyfuNfgR = location;

            // Carries over the inner expression's emit state, since Resolve never runs on this
            // node.
            NODyITWjuS = inner.NODyITWjuS;
        }

        [MethodImpl (MethodImplOptions.NoInlining)]
        public override Expression2 VisitCallSite (OptionSet options)
        {
            // Reports code 8144 at this node's location and returns null.
            options.GetSiblingCursor().t754Bqt9pBo (8144, fVQyfuNfgR, StringTable.XXj41KveaYT (196976));

            return null;
        }

        [MethodImpl (MethodImplOptions.NoInlining)]
        public override Expression2 Resolve (OptionSet options)
        {
            throw new NotSupportedException ();
        }

        [MethodImpl (MethodImplOptions.NoInlining)]
        public override void EmitIl (ILWriter writer)
        {
            AttributeBuilderSource value = null;

            // A SequenceNode target pushes nothing, so only the arguments reach Newobj. A
            // ConnectionReleaseHandler target emits through KJjaMNQJrV6 instead of EmitIl.
            if (!(target is SequenceNode))
            {
                ConnectionReleaseHandler safe = target as ConnectionReleaseHandler;
                if (safe != null)
                    safe.KJjaMNQJrV6 (writer);
                else
                    target.EmitIl (writer);
            }

            foreach (Expression2 g in arguments)
            {
                g.EmitIl (writer);
            }

            // Newobj takes the pushed values as arguments in order, so the stack order must match
            // the looked-up member's parameter order.
            value = BindingContext.FindMember (gQSyyqMeb0, FieldAccess.Constructor (null), BindingMode.DeclaredOnly | BindingMode.InstanceOnly) as AttributeBuilderSource;
            writer.RoPW0xsPgn (OpCodes.Newobj, value);
        }
    }
}
