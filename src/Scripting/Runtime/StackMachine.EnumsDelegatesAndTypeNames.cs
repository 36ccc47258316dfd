/*
 * Holds the reduction steps of a stack-driven parser for the console's script language. Each step
 * reads slots at fixed offsets below stackTop in operandStack, builds one node, and usually leaves
 * it in result. Proxy-builder steps attach to the type held in TypeBuilderRef and, when isCached
 * is set, also record position and scope through Wlwcbp0TAf. EmitBlock must run before WriteItems:
 * the first parks the new SecuredProxyType in matchFinder, and the second publishes it and clears
 * the field. Value groups are created once and then grown in place by later steps.
 */
using System.Collections.Generic;
using Emission;
using EntityMerge;
using Generated.Proxies;
using ItemRegistry;
using Naming;
using EnumMemberDeclarations;
using Resolvers;
using Signatures;
using Syntax;
using Text.Chaining;
using MemberNames;
using Hashing;
using BinaryNodes;
using ConditionalNodes;

namespace Scripting.Runtime
{
    internal partial class StackMachine
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void EmitInvocation3()
        {
            if (isCached)
            {
                Wlwcbp0TAf().SetScope(default(WriteMode));
            }
            // Slot layout for this step: -6 items, -5 modifiers, -3 cache options, -2 expression;
            // slots -4 and -1 are not read.
            CacheOptions options = (CacheOptions)operandStack[-3 + stackTop];
            // When HasTypeParameters reports a problem, diagnostic 1675 is raised at SHg8PiHvFy, but the
            // proxy type is still built below, so parsing continues past the error.
            if (options.HasTypeParameters())
            {
                diagnostics.t754Bqt9pBo(1675, options.SHg8PiHvFy, Messages.StringTable.XXj41KveaYT(53888));
            }
            // The node is handed to PushCurrentType with a null second argument instead of being stored
            // in result, so this step leaves result unchanged.
            PushCurrentType(new ProxyType(Owner, (ExpressionNode)operandStack[-2 + stackTop], (ModifierFlags.ModifierFlags)operandStack[-5 + stackTop], options, (ItemCollection)operandStack[-6 + stackTop]), null);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ApplyFlagState()
        {
            // Only sets the token reader's flag and, when cached, returns the writer to the
            // default scope; no node is produced.
            tokenSource.IsString = true;
            if (isCached)
            {
                Wlwcbp0TAf().SetScope(default(WriteMode));
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CloseWriter()
        {
            if (isCached)
            {
                Owner.AxsaoBtjPp8(pagePath);
            }
            // Offset is stepped back before lEGstOIlmi runs, so that call sees the adjusted
            // position.
            tokenSource.Offset--;
            result = lEGstOIlmi();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void PopResult()
        {
            // The resolved top-1 value goes to llhsIvdj1E, and result is cleared so this step
            // contributes no node.
            llhsIvdj1E(ResolveTarget(operandStack[-1 + stackTop]));
            result = null;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void LoadResult()
        {
            // Passes the top slot through unchanged as the step's value.
            result = operandStack[stackTop];
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void BuildNode()
        {
            ArgumentSpec spec = (ArgumentSpec)operandStack[stackTop];
            // Both Value and G1OReIexya come from the same ArgumentSpec at the top, and the item
            // collection sits one slot below.
            ProxyBuilder builder = new ProxyBuilder((ProxyType)(object)TypeBuilderRef, new CacheOptions(spec.Value, spec.G1OReIexya()), (ItemCollection)operandStack[-1 + stackTop]);
            ((ProxyType)(object)TypeBuilderRef).ValidateField(builder);
            if (isCached)
            {
                // Recording happens only after ValidateField, so a cached builder always carries
                // an already validated field.
                builder.AxsaoBtjPp8(Wlwcbp0TAf().TakeDocumentationComment());
                Wlwcbp0TAf().SetScope(default(WriteMode));
            }
            result = builder;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ReadTitle()
        {
            // This Line++ is mirrored by the Line-- in BuildChildren2.
            tokenSource.Line++;
            if (isCached)
            {
                keyName = Wlwcbp0TAf().TakeDocumentationComment();
                // Switches to WriteMode 1 and remembers keyName; the builder steps later reset the
                // scope to the default mode.
                Wlwcbp0TAf().SetScope((WriteMode)1);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void BuildChildren2()
        {
            tokenSource.Line--;
            // The spec sits three slots down because the top two hold the child expression (top)
            // and its target (-1).
            ArgumentSpec spec = (ArgumentSpec)operandStack[-3 + stackTop];
            ProxyBuilder builder = new ProxyBuilder((ProxyType)(object)TypeBuilderRef, new CacheOptions(spec.Value, spec.G1OReIexya()), (ItemCollection)operandStack[-4 + stackTop]);
            // The NamedReference is attached before ValidateField, so validation sees the child.
            builder.SetInitialValue(new NamedReference(builder, (ExpressionModel.Expression2)operandStack[stackTop], ResolveTarget(operandStack[-1 + stackTop])));
            ((ProxyType)(object)TypeBuilderRef).ValidateField(builder);
            if (isCached)
            {
                // Unlike the sibling builders, this path records TakeDocumentationComment and does not reset the
                // writer scope.
                builder.AxsaoBtjPp8(TakeDocumentationComment());
            }
            result = builder;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void BuildElements()
        {
            // Calls the ReportError overload that takes depth, not the parameterless step shown
            // later.
            ReportError(depth);
            ArgumentSpec spec = (ArgumentSpec)operandStack[-1 + stackTop];
            ProxyBuilder builder = new ProxyBuilder((ProxyType)(object)TypeBuilderRef, new CacheOptions(spec.Value, spec.G1OReIexya()), (ItemCollection)operandStack[-2 + stackTop]);
            ((ProxyType)(object)TypeBuilderRef).ValidateField(builder);
            if (isCached)
            {
                builder.AxsaoBtjPp8(Wlwcbp0TAf().TakeDocumentationComment());
                Wlwcbp0TAf().SetScope(default(WriteMode));
            }
            result = builder;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void EmitBlock()
        {
            // Resets state before the block's proxy type is created.
            state = default(ExecutionState);
            MethodSignature signature = (MethodSignature)operandStack[-1 + stackTop];
            // Slot layout: -8 items, -7 modifiers, -5 expression, -4 cache options, -1 signature.
            SecuredProxyType proxy = new SecuredProxyType(Owner, (ExpressionNode)operandStack[-5 + stackTop], (ModifierFlags.ModifierFlags)operandStack[-7 + stackTop], (CacheOptions)operandStack[-4 + stackTop], signature, (ItemCollection)operandStack[-8 + stackTop]);
            // Members are resolved against the proxy, which is then registered with Owner and kept
            // in matchFinder for WriteItems to finish.
            signature.ResolveMembers(proxy);
            Owner.AddDeclaredType(proxy);
            matchFinder = proxy;
            tokenSource.SetReady(true);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void WriteItems()
        {
            if (isCached)
            {
                matchFinder.AxsaoBtjPp8(Wlwcbp0TAf().TakeDocumentationComment());
                Wlwcbp0TAf().SetScope(default(WriteMode));
            }
            // A null list in slot -2 means there is nothing to merge, so SOwaoGvhu1h is skipped.
            if (operandStack[-2 + stackTop] != null)
            {
                matchFinder.SOwaoGvhu1h((List<MergeProcessor>)operandStack[-2 + stackTop]);
            }
            result = matchFinder;
            // Clearing matchFinder keeps the finished proxy from leaking into the next
            // EmitBlock/WriteItems pair.
            matchFinder = null;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ReportError()
        {
            // Modes 0 and 1 report the message; mode 2 and above stay silent. Either way the open
            // fragment is still returned.
            if ((int)accessMode < 2)
            {
                ReportFeatureNotAvailable(ResolveTarget(operandStack[stackTop]), Messages.StringTable.XXj41KveaYT(53958));
            }
            result = Fragment.CreateOpen(ResolveTarget(operandStack[stackTop]));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CreateFromValues()
        {
            ArgumentSpec left = (ArgumentSpec)operandStack[-2 + stackTop];
            ArgumentSpec right = (ArgumentSpec)operandStack[-1 + stackTop];
            // Left value at -2, right value at -1, TypeGroup at the top; the G1OReIexya value is
            // taken from the left spec only.
            result = new BinaryNode(left.Value, right.Value, (TypeArgumentLists.TypeGroup)operandStack[stackTop], left.G1OReIexya());
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CreateWithIndex()
        {
            ArgumentSpec left = (ArgumentSpec)operandStack[-2 + stackTop];
            ArgumentSpec right = (ArgumentSpec)operandStack[-1 + stackTop];
            // Same layout as CreateFromValues, but the top slot holds a boxed int, which picks the
            // int constructor.
            result = new BinaryNode(left.Value, right.Value, (int)operandStack[stackTop], left.G1OReIexya());
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CreateFromValue()
        {
            ArgumentSpec spec = (ArgumentSpec)operandStack[-1 + stackTop];
            // The condition expression is at -3 and the spec at -1; slot -2 is not read.
            result = new ConditionalNode((ExpressionModel.Expression2)operandStack[-3 + stackTop], spec.Value, (TypeArgumentLists.TypeGroup)operandStack[stackTop], spec.G1OReIexya());
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CreateFromIntValue()
        {
            ArgumentSpec spec = (ArgumentSpec)operandStack[-1 + stackTop];
            // Int variant of the conditional: an unboxing cast that fails if the top slot is not a
            // boxed int.
            result = new ConditionalNode((ExpressionModel.Expression2)operandStack[-3 + stackTop], spec.Value, (int)operandStack[stackTop], spec.G1OReIexya());
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CreateWrapper2()
        {
            ArgumentSpec spec = (ArgumentSpec)operandStack[-1 + stackTop];
            // Scoped resolver from the spec at -1 and the TypeGroup on top.
            result = new ScopedResolver(spec.Value, (TypeArgumentLists.TypeGroup)operandStack[stackTop], spec.G1OReIexya());
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CreateWrapperFromInt()
        {
            ArgumentSpec spec = (ArgumentSpec)operandStack[-1 + stackTop];
            // Same as CreateWrapper2, but with an int instead of a TypeGroup.
            result = new ScopedResolver(spec.Value, (int)operandStack[stackTop], spec.G1OReIexya());
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ReportMissing()
        {
            // Reports against the target at -2 when accessMode is below 2, then passes the value
            // at -1 through unchanged.
            if ((int)accessMode < 2)
            {
                ReportFeatureNotAvailable(ResolveTarget(operandStack[-2 + stackTop]), Messages.StringTable.XXj41KveaYT(53990));
            }
            result = operandStack[-1 + stackTop];
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void PushNewValue()
        {
            // Hands the token reader's wKcTofT3h4 value to llhsIvdj1E and starts an empty group.
            llhsIvdj1E(tokenSource.wKcTofT3h4());
            result = new TypeArgumentLists.TypeGroup(new ExpressionNode[0]);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CollectItems()
        {
            // Starts a group holding exactly one element, the expression on top.
            TypeArgumentLists.TypeGroup group = new TypeArgumentLists.TypeGroup(new ExpressionNode[0]);
            group.Add((ExpressionNode)operandStack[stackTop]);
            result = group;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CollectValues2()
        {
            TypeArgumentLists.TypeGroup group = (TypeArgumentLists.TypeGroup)operandStack[-2 + stackTop];
            // Appends to the existing group at -2 and returns the same instance, so a group of 2
            // elements becomes 3 without being copied.
            group.Add((ExpressionNode)operandStack[stackTop]);
            result = group;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CreateResult()
        {
            // Clears the reader's HasValue flag before the options are built.
            tokenSource.HasValue = false;
            ArgumentSpec spec = (ArgumentSpec)operandStack[-2 + stackTop];
            // Type parameters come from the top slot and the spec from -2; slot -1 is not read.
            result = new CacheOptions(spec.Value, (TypeEmit.TypeParameterSet)operandStack[stackTop], spec.G1OReIexya());
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void LogFormatted()
        {
            CacheOptions options = (CacheOptions)operandStack[stackTop];
            // A message is logged only when P9a8uqBte9 is set; it is formatted with BvP8Ngd2Yt and
            // placed at SHg8PiHvFy. This step never changes result.
            if (options.P9a8uqBte9 != null)
            {
                ReportUncodedError(options.SHg8PiHvFy, string.Format(Messages.StringTable.XXj41KveaYT(54010), (object)options.BvP8Ngd2Yt()));
            }
        }
    }
}
