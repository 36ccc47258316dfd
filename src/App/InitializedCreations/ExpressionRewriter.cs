/*
 * Infers the element type of an array creation and gives the node its array type. Visit creates a
 * FieldCursor and calls ResolveInitializers. Any Rewrite call made while that cursor is live adds
 * the resolved expression's type to it. Visit then processes the cursor, takes the first type as
 * the element type and validates it. If it passes, every element is converted to that type and an
 * array type proxy is built from the element type and the rank's dimensions.
 */
using System;
using System.Runtime.CompilerServices;
using ArrayTypeProxies;
using BindingSupport;
using Blocks;
using Calls;
using Context;
using Cursors;
using Data.Options;
using Descriptors;
using Emission;
using Messages;
using Text.Chaining;
using ExpressionModel;

namespace App.InitializedCreations
{
    internal class ExpressionRewriter : CallNode
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ExpressionRewriter(Fragment a, CompiledBlock b, SourceLocation c) : base(null, a, b, c)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ExpressionRewriter(CompiledBlock a, SourceLocation b) : base(null, a, b)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Expression2 Visit(OptionSet a)
        {
            // A node that already has a type is returned unchanged, so visiting it again does not
            // redo the inference.
            if (type != null)
            {
                return this;
            }
            dimensions = rankSpecifier.Rank;
            cursor = new FieldCursor();
            if (!ResolveInitializers(a))
            {
                return null;
            }
            cursor.Process(a);
            elementType = cursor.GetTypes()[0];
            // The cursor is only needed while the element type is being inferred, so it is dropped
            // once the type has been read.
            cursor = null;
            // Error 826 is reported when no element type was found, when TypeDescriptor.IsKnown
            // flags the type, or when the argument count differs from the rank. For example, a
            // rank of 2 with a single argument fails.
            if (elementType == null || TypeDescriptor.IsKnown(elementType) || arguments.Count != rankSpecifier.Rank)
            {
                a.GetSiblingCursor().Error(826, location, StringTable.Get(116404));
                return null;
            }
            // Elements are converted only after the element type has passed the checks above.
            this.UnifyElements(a);
            type = ArrayTypeProxy.GetOrCreateArrayTypeProxy(a.GetCursor(), elementType, dimensions);
            State = EmitState.Value;
            return this;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UnifyElements(OptionSet a)
        {
            for (int i = 0; i < elements.Count; i++)
            {
                Expression2 element = elements[i];
                // Null elements are left in place and are not converted.
                if (element != null)
                {
                    elements[i] = ExpressionBuilder.Convert(a, element, elementType, SourceLocation.Null);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Expression2 Rewrite(OptionSet a, Expression2 b)
        {
            b = b.ResolveExpression(a);
            // A null result adds no type, so the cursor only sees elements that resolved.
            if (b != null)
            {
                this.cursor.Add(b.Type);
            }
            return b;
        }

        private FieldCursor cursor;
    }
}
