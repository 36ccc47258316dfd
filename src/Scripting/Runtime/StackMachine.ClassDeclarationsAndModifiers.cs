/*
 * Semantic actions for a table-driven parser: each method reads grammar values at fixed offsets
 * below `stackTop` in `operandStack` (offset 0 is the newest) and usually leaves its product in
 * `result` for the parser to push in their place. Modifier actions yield single `ModifierFlags`
 * values, which `ValidateModifierCombination` folds into one mask, checking repeats and access
 * pairs as it goes. `BuildMemberDeclaration` and `ProcessPendingStatements` bracket a member: the
 * first sets the token source ready and moves `state` to `ParameterList`, the second undoes both
 * and attaches the signature and entries. Attribute-like entries are wrapped in `MergeProcessor`
 * objects and gathered into lists that report repeated names.
 */
using System.Collections.Generic;
using Compilation;
using EntityMerge;
using ItemRegistry;
using Signatures;
using Syntax;
using Hashing;
using MemberNames;
using Hosting;
using ExpressionModel;
using Reporting;
using LocatedNames;
using TypedNodes;
using AccessModes;
using Messages;
using MemberKinds;

namespace Scripting.Runtime
{
    using ModifierFlags = global::ModifierFlags.ModifierFlags;

    internal partial class StackMachine
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void LoadTopAsResult() { this.result = this.RestoreState((EmitterHost)this.operandStack[this.stackTop]); }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void ResetAndDispatch()
        {
            this.state = ExecutionState.None;
            // Resets `state` before saving, so the dispatch never runs with a leftover
            // `ParameterList` state; the saved signature sits two below the top and the target
            // five below.
            this.SaveState(true, (MethodSignature)this.operandStack[-2 + this.stackTop], true, this.ResolveTarget(this.operandStack[-5 + this.stackTop]));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void StoreTopValue() { this.result = this.RestoreState((EmitterHost)this.operandStack[this.stackTop]); }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void CreateNamedNode() { this.result = new NamedNode((Expression2)this.operandStack[-3 + this.stackTop], (ExpressionNode)this.operandStack[-1 + this.stackTop], this.ResolveTarget(this.operandStack[-5 + this.stackTop])); }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void CreateTypedNode() { this.result = new TypedNode((Expression2)this.operandStack[-1 + this.stackTop], this.ResolveTarget(this.operandStack[-3 + this.stackTop])); }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void CreateExpressionNode() { this.result = new SimpleExpressionNode((Expression2)this.operandStack[-1 + this.stackTop], this.ResolveTarget(this.operandStack[-3 + this.stackTop])); }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void ReportErrorAndSkip()
        {
            // The entry below the top passes through unchanged, so parsing continues whether or
            // not the message is reported; only `AccessMode.Experimental` suppresses the report.
            this.result = this.operandStack[-1 + this.stackTop];
            if (this.accessMode != AccessMode.Experimental)
                this.ReportMessage(this.ResolveTarget(this.operandStack[-2 + this.stackTop]), StringTable.Get(56752));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void AdvanceAndWrite()
        {
            // The line counter is raised here when a block opens and lowered again in
            // `EmitOperands` after the block's nodes are added, so the two actions must run as a
            // pair.
            this.tokenSource.Line++;
            this.TypeBuilderRef.BeginBlock(this.ResolveTarget(this.operandStack[this.stackTop]));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void EmitOperands()
        {
            this.TypeBuilderRef.AddNodes((NodeList)this.operandStack[-1 + this.stackTop]);
            this.tokenSource.Line--;
            // After the nodes are emitted, the value five below the top, not the node list,
            // becomes the result of the whole rule.
            this.result = this.operandStack[-5 + this.stackTop];
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void BuildMemberDeclaration()
        {
            // Readiness set here stays on until `ProcessPendingStatements` clears it, spanning the
            // member's parameter list.
            this.tokenSource.SetReady(true);
            ReportSink declaration = new ReportSink(this.Owner, (CacheOptions)this.operandStack[this.stackTop], (ModifierFlags)this.operandStack[-4 + this.stackTop], (ItemCollection)this.operandStack[-5 + this.stackTop]);
            // A static member in `Legacy` mode is reported but still built and registered below,
            // so later steps always see the declaration.
            if ((declaration.GetModifiers() & ModifierFlags.STATIC) != 0 && this.accessMode == AccessMode.Legacy)
                this.ReportMessage(declaration.GetLocation(), StringTable.Get(56794));
            this.RegisterMember(declaration, this.operandStack[-3 + this.stackTop]);
            // Later actions rely on this state while the parameter list is read;
            // `ProcessPendingStatements` and `ResetAndDispatch` set it back to `None`.
            this.state = ExecutionState.ParameterList;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void ProcessPendingStatements()
        {
            this.state = ExecutionState.None;
            this.tokenSource.SetReady(false);
            // Either slot may be null when the grammar matched no signature or no entry list, and
            // then the owner keeps what it had.
            if (this.operandStack[-1 + this.stackTop] != null)
                this.TypeBuilderRef.SetSignature((MethodSignature)this.operandStack[-1 + this.stackTop]);
            if (this.operandStack[this.stackTop] != null)
                this.Owner.SetItems((List<MergeProcessor>)this.operandStack[this.stackTop]);
            if (this.isCached)
            {
                // The buffer is read before the scope is set to `None`, so the container gets the
                // text gathered while cached mode was on.
                this.Owner.GetContainer().SetText(this.GetLexer().ReadBuffer());
                this.GetLexer().SetScope(WriteMode.None);
            }
            this.tokenSource.IsString = true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void DecrementAndClose()
        {
            // When caching is on, the scope is closed at the same point the offset is lowered.
            this.tokenSource.Offset--;
            if (this.isCached)
                this.GetLexer().SetScope(WriteMode.None);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void ResolveDefaultValue() { this.result = this.GetDefaultValue(); }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void ClearPendingItems()
        {
            this.pendingItems = null;
            // Resets the pending entries and hands back the shared `StateLock` object as the
            // result, clearing the string flag set at the end of `ProcessPendingStatements`.
            this.result = StateLock;
            this.tokenSource.IsString = false;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void ValidateModifierCombination()
        {
            // `current` is the mask built so far and `added` is the single flag just read; the
            // merged mask is always returned, even after a report.
            ModifierFlags current = (ModifierFlags)this.operandStack[-1 + this.stackTop];
            ModifierFlags added = (ModifierFlags)this.operandStack[this.stackTop];
            if ((current & added) != 0)
            {
                // The location is pulled back by the modifier's text length to point at where the
                // word starts: if the location is 20 and the flag's text is 6 characters long, the
                // report lands at 14.
                this.diagnostics.ReportWithArgument(1004, this.tokenSource.GetLocation() - ModifierNames.ToText(added).Length, StringTable.Get(56826), ModifierNames.ToText(added));
            }
            else if ((added & ModifierFlags.AccessibilityMask) != 0 && (current & ModifierFlags.AccessibilityMask) != 0)
            {
                // `&` binds tighter than `|`, so this is `added | (current & AccessibilityMask)`:
                // only the access bits of the mask so far join the new flag.
                ModifierFlags combined = added | current & ModifierFlags.AccessibilityMask;
                // Example: `current` PROTECTED and `added` PRIVATE give PROTECTED|PRIVATE,
                // reported only below `Extended` mode; PROTECTED with INTERNAL passes silently;
                // PUBLIC with PRIVATE falls to the report below.
                if (combined == (ModifierFlags.PROTECTED | ModifierFlags.PRIVATE))
                {
                    if (this.accessMode < AccessMode.Extended)
                        this.ReportMessage(this.tokenSource.GetLocation(), StringTable.Get(56878));
                }
                else if (combined != (ModifierFlags.PROTECTED | ModifierFlags.INTERNAL))
                {
                    this.diagnostics.Report(107, this.tokenSource.GetLocation() - ModifierNames.ToText(added).Length, StringTable.Get(56916));
                }
            }
            this.result = current | added;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void SetNewModifierIfHidden()
        {
            this.result = ModifierFlags.NEW;
            // The NEW flag is still produced when the owner is a namespace, so the report does not
            // stop the declaration from being built.
            if (this.Owner.Kind == TypeKind.Namespace)
                this.diagnostics.Report(1530, this.ResolveTarget(this.operandStack[this.stackTop]), StringTable.Get(57006));
        }

        /// <summary>
        /// Each of these setters yields one flag for a single modifier keyword; combining and
        /// checking them happens only in `ValidateModifierCombination`.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void SetPublicModifier() { this.result = ModifierFlags.PUBLIC; }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void SetProtectedModifier() { this.result = ModifierFlags.PROTECTED; }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void SetInternalModifier() { this.result = ModifierFlags.INTERNAL; }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void SetPrivateModifier() { this.result = ModifierFlags.PRIVATE; }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void SetAbstractModifier() { this.result = ModifierFlags.ABSTRACT; }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void SetSealedModifier() { this.result = ModifierFlags.SEALED; }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void SetStaticModifier() { this.result = ModifierFlags.STATIC; }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void SetReadonlyModifier() { this.result = ModifierFlags.READONLY; }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void SetVirtualModifier() { this.result = ModifierFlags.VIRTUAL; }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void SetOverrideModifier() { this.result = ModifierFlags.OVERRIDE; }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void SetExternModifier() { this.result = ModifierFlags.EXTERN; }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void SetVolatileModifier() { this.result = ModifierFlags.VOLATILE; }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void SetUnsafeModifier()
        {
            this.result = ModifierFlags.UNSAFE;
            // UNSAFE is returned even when unsafe code is turned off, so the modifier stays in the
            // mask after the report.
            if (!this.Options2.UnsafeEnabled)
                this.ReportUnsafeNotAllowed(this.ResolveTarget(this.operandStack[this.stackTop]));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void SetAsyncModifier() { this.result = ModifierFlags.ASYNC; }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void FlushPendingList()
        {
            // `ReportError` is called with the current depth before the arguments are attached, as
            // in `CreateWrappedItemWithoutList`.
            this.ReportError(this.depth);
            this.TypeBuilderRef.SetArguments((List<ExpressionNode>)this.operandStack[-1 + this.stackTop]);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void CollectItemsIntoList()
        {
            // Starts an entry list with room for one; `CollectDistinctItems` extends it as more
            // entries follow.
            List<MergeProcessor> items = new List<MergeProcessor>(1);
            items.Add((MergeProcessor)this.operandStack[this.stackTop]);
            this.result = items;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void CollectDistinctItems()
        {
            List<MergeProcessor> items = (List<MergeProcessor>)this.operandStack[-1 + this.stackTop];
            MergeProcessor item = (MergeProcessor)this.operandStack[this.stackTop];
            // Every earlier entry with the same name raises its own report at the new entry's
            // location, so a name already seen twice is reported twice; the new entry is still
            // appended.
            foreach (MergeProcessor existing in items)
            {
                if (item.Context().Name == existing.Context().Name)
                    this.diagnostics.ReportWithArgument(409, item.Reporter(), StringTable.Get(57110), item.Context().Name);
            }
            items.Add(item);
            this.result = items;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void CreateWrappedItem()
        {
            ArgumentSpec spec = (ArgumentSpec)this.operandStack[-2 + this.stackTop];
            // The spec's value and location are copied into a `SourceSpan`, and the argument list
            // on top goes to the new `MergeProcessor`.
            this.result = new MergeProcessor(new SourceSpan(spec.Value, spec.GetLocation()), (List<ExpressionNode>)this.operandStack[this.stackTop], this.ResolveTarget(this.operandStack[-3 + this.stackTop]));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void CreateWrappedItemWithoutList()
        {
            this.ReportError(this.depth);
            ArgumentSpec spec = (ArgumentSpec)this.operandStack[-1 + this.stackTop];
            // Same as `CreateWrappedItem` but for an entry with no argument list, so the list
            // passed is null and each operand sits one slot nearer the top.
            this.result = new MergeProcessor(new SourceSpan(spec.Value, spec.GetLocation()), null, this.ResolveTarget(this.operandStack[-2 + this.stackTop]));
        }
    }
}
