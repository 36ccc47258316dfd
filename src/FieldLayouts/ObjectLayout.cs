/*
 * Scores how well the argument types in a parameter context fit a signature's parameter types,
 * adding each item's score to a running offset. BuildLayout wraps the signature's parameter types
 * in a cursor and hands it to MatchArguments. MatchArguments picks an argument for each required
 * item, scores it, and then asks the cursor for a match. MatchRemaining keeps completing the
 * cursor and scoring proxy or composite types until the cursor is no longer valid. Offset only
 * grows, so repeated matching on one instance adds up.
 */
using System;
using Ast;
using Binding;
using Compilation;
using ParameterLists;
using Cursors;
using Data.Options;
using Descriptors;
using ModelTypes;
using Generated.Proxies;
using ModelMethods;
using TypeAnalysis;

namespace FieldLayouts
{
    internal partial class ObjectLayout
    {
        /// <summary>
        /// Running match score; each scoring step below adds to it.
        /// </summary>
        private int offset;
        private readonly NodeList items;
        private readonly int requiredCount;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int Offset()
        {
            return this.offset;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public TypeInfo[] BuildLayout(OptionSet options, AttributeBuilderSource source)
        {
            // An invalid cursor gives an empty array, which differs from the null returned when
            // matching fails.
            TypeInfo[] parameterTypes = source.GetSignature().GetParameterTypes();
            FieldCursor cursor = new FieldCursor(parameterTypes);
            if (!cursor.IsValid())
            {
                return TypeInfo.EmptyTypes;
            }
            ContextHandle context = source.GetParameterList();
            if (!this.MatchArguments(options, cursor, context))
            {
                return null;
            }
            return cursor.GetTypes();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool MatchArguments(OptionSet options, FieldCursor cursor, ContextHandle context)
        {
            // With variable arguments, last is the index of the final argument: a count of 3 gives
            // 2. Without them it equals requiredCount, so the index == last branch never runs.
            int last = context.HasVariableArguments() ? context.GetCount() - 1 : this.requiredCount;
            TypeInfo[] types = context.GetTypes();
            // Declared outside the loop, so items after last reuse the argument chosen at the last
            // slot.
            TypeInfo argument = null;
            for (int index = 0; index < this.requiredCount; index++)
            {
                ListItem item = this.items[index];
                if (item == null)
                {
                    continue;
                }
                if (index < last)
                {
                    argument = context.GetTypes()[index];
                }
                else if (index == last)
                {
                    // The final required item keeps the raw argument only when its own type is
                    // resolvable. Otherwise the argument is resolved through ResolveTarget first.
                    if (this.requiredCount == last + 1 && TypeHelpers.IsResolvableType(item.Type))
                    {
                        argument = context.GetTypes()[last];
                    }
                    else
                    {
                        argument = TypeHelpers.ResolveTarget(context.GetTypes()[last]);
                    }
                    // The replacement is written into a fresh clone, so types holds the
                    // substituted argument and the context's array is left alone.
                    types = (TypeInfo[])types.Clone();
                    types[index] = argument;
                }

                // A binder adds one point only on a signature match. Items with defaults score
                // widening. Any other item scores assignment or conversion, unless its target type
                // is Quaternary.
                MemberBinder binder = item.Target as MemberBinder;
                if (binder != null)
                {
                    if (binder.SignaturesMatch(cursor, argument))
                    {
                        this.offset++;
                    }
                }
                else if (item.HasDefault())
                {
                    this.offset += cursor.ScoreWidening(item.Type, argument);
                }
                else if (!object.ReferenceEquals(item.Target.Type, TypeDescriptor.Quaternary))
                {
                    if (TypeInfo.IsUnresolved(argument))
                    {
                        this.offset += cursor.ScoreAssignment(item.Type, argument);
                    }
                    else
                    {
                        this.offset += cursor.ScoreConversion(options, item.Target, argument);
                    }
                }
            }

            bool exact = false;
            if (!cursor.TryMatch(options, types, ref exact))
            {
                return false;
            }
            // A match that is not exact sends MatchRemaining into its retry path.
            return this.MatchRemaining(options, cursor, types, !exact);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool MatchRemaining(OptionSet options, FieldCursor cursor, TypeInfo[] types, bool retry)
        {
            bool completed = false;
            // On retry, a failed completion ends the whole match with failure.
            if (retry && !cursor.TryComplete(options, ref completed))
            {
                return false;
            }
            // Once the cursor is invalid, nothing is left to match, so the match succeeds.
            if (!cursor.IsValid())
            {
                return true;
            }
            if (!completed & retry)
            {
                return false;
            }
            for (int index = 0; index < this.requiredCount; index++)
            {
                // An index past the end falls back to the final type. With two types, index 3
                // reads types[1].
                TypeInfo type = types[(index >= types.Length) ? types.Length - 1 : index];
                if (!type.IsDelegate())
                {
                    if (!type.IsComposite() || !TypeHelpers.GetChildren(type)[0].IsDelegate())
                    {
                        continue;
                    }
                    // A composite type is scored through its first child.
                    type = TypeHelpers.GetChildren(type)[0];
                }
                AttributeBuilderSource source = SecuredProxyType.InvokeNamedMember(type);
                TypeInfo elementType = source.GetElementType();
                if (!cursor.TryBind(source, elementType) || this.items[index] == null)
                {
                    continue;
                }
                this.offset += cursor.ScoreConversion(options, this.items[index].Target, type);
            }
            // Recurses with retry set, so the loop stops only when the cursor becomes invalid or
            // completion fails.
            return this.MatchRemaining(options, cursor, types, true);
        }
    }
}
