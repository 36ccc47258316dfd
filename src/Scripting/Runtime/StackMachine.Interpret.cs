/*
 * Runs a table-driven LR parse over the tokens from a lexer, keeping two parallel stacks: states
 * for parser states and operandStack for the semantic value of each stacked symbol. A shift pushes
 * the token's value from lexer.value(). A reduction pops the rule's symbols and runs the switch
 * case for that rule, which builds the new value in the result field or changes parser-wide state
 * such as Scope, tokenSource flags or diagnostics. A goto lookup then picks the next state.
 * result, depth, stackTop and operandStack are fields, so the helper methods called from the
 * switch see the same stack and lookahead. When the start symbol is reduced at the initial state
 * and the lexer has no more tokens, the last result is returned. Unrecoverable syntax errors end
 * the parse with an exception.
 */
using System;
using System.Collections.Generic;
using ArgumentLexing;
using System.Runtime.CompilerServices;
using CodeModel;
using Diagnostics.Reporting;
using Metadata.Descriptors;
using Rewriting;
using Signatures;
using Text.Chaining;
using Text.Rewriting;

namespace Scripting.Runtime
{
    internal partial class StackMachine
    {
        /// <summary>
        /// Returns the value built by the final reduction. Throws CompilationException when
        /// recovery runs out of stack or input, and EmptyCompilationException on a first error at
        /// token code 0 or IndentLevel. NoInlining keeps the JIT from inlining this very large
        /// method into its callers, so it always runs as its own frame.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal object Interpret(TokenSources.LexerBase lexer)
        {
            // limit is both the starting capacity of the two stacks and the step by which they
            // grow. A zero or negative value becomes 256, so the arrays are never empty and growth
            // always adds slots. For example, limit 0 gives arrays of 256 entries that grow to 512
            // on overflow.
            if (limit <= 0)
            {
                limit = 256;
            }
            // State 0 is where the tables start. The acceptance check after a reduction tests for
            // it again, together with symbol 0, to detect that all input has been reduced.
            int currentState = 0;
            int[] states;
            // result holds the value of the latest shift or reduction until the next outer
            // iteration pushes it. It is cleared here so a value left over from an earlier call
            // does not become the bottom stack entry.
            result = null;
            // depth holds the lookahead token code, and -1 means no token has been read yet. The
            // lookahead is only fetched while depth is negative and reset to -1 after a shift, so
            // each token is read exactly once and default reductions never force a read.
            depth = -1;
            // errorFlag counts down the shifts left before recovery ends: 0 is normal parsing and
            // 3 means an error was just handled. Each successful shift lowers it by one. For
            // example, error gives 3, then three shifts give 2, 1, 0, and only then is a new error
            // treated as fresh and recorded again.
            int errorFlag = 0;
            // When isOpen is set and a cached pair exists, both arrays are reused from earlier
            // calls instead of being reallocated. zBrcoFVMbA and offsets hold that pair.
            if (isOpen && offsets != null)
            {
                // operandStack is a field, not a local, because the switch cases and helper
                // methods index it directly through stackTop.
                operandStack = zBrcoFVMbA;
                states = offsets;
            }
            else
            {
                // A fresh pair sized by limit. The two arrays always start with the same length,
                // and the growth step keeps them equal.
                operandStack = new object[limit];
                states = new int[limit];
                // With isOpen set, the new arrays are stored for reuse, so the next call takes the
                // cached branch instead of allocating.
                if (isOpen)
                {
                    zBrcoFVMbA = operandStack;
                    offsets = states;
                }
            }
            // Each outer iteration pushes one stack entry. The inner loop ends by breaking back
            // here, and stackTop then moves up one slot. Invariant: states[i] and operandStack[i]
            // always describe the same stack position.
            for (stackTop = 0; ; stackTop++)
            {
                // Both arrays grow together by limit once stackTop reaches capacity, so a slot
                // exists in each. With limit 256, reaching stackTop 256 resizes both arrays to
                // 512.
                if (stackTop >= states.Length)
                {
                    Array.Resize(ref states, states.Length + limit);
                    Array.Resize(ref operandStack, operandStack.Length + limit);
                }
                // Pushes the current state together with its value: the token value after a shift,
                // or the rule's result after a reduction.
                states[stackTop] = currentState;
                operandStack[stackTop] = result;
                // Each pass of this loop does exactly one thing: it shifts and breaks, reduces and
                // breaks after the goto, or, during recovery, drops a lookahead and continues in
                // the same state.
                while (true)
                {
                    // A nonzero entry in literalTable is a rule that this state reduces without
                    // looking at the next token. Zero means the lookahead decides between shift,
                    // reduce and error.
                    int rule = literalTable[currentState];
                    if (rule == 0)
                    {
                        // The token is read only when none is pending. When HasMoreInput returns
                        // false, the code becomes 0, which the recovery and acceptance checks
                        // treat as the end of tokens.
                        if (depth < 0)
                        {
                            depth = lexer.HasMoreInput() ? lexer.NextToken() : 0;
                        }
                        // Shift lookup: ExtraBits gives this state's base offset into the packed
                        // ReverseMap and CheckTable arrays, and the token code is added to it.
                        rule = ExtraBits[currentState];
                        // A base of 0 means the state has no shift entries. The bounds test keeps
                        // the index inside the arrays. Because rows of different states overlap in
                        // the packed arrays, CheckTable must equal the token code for the slot to
                        // belong to it. Example: base 40 and token 5 give index 45, and if
                        // CheckTable[45] is 5 the parser shifts to state ReverseMap[45].
                        if (rule != 0 && (rule += depth) >= 0 && rule < ReverseMap.Length && CheckTable[rule] == depth)
                        {
                            currentState = ReverseMap[rule];
                            // The token's semantic value becomes result and is pushed together
                            // with the new state on the next outer iteration.
                            result = lexer.value();
                            // Marks the lookahead as used, so the new state reads a fresh token
                            // when it needs one.
                            depth = -1;
                            // During recovery every successful shift moves one step toward normal
                            // parsing. Once errorFlag is back to 0, the next error is recorded and
                            // checked as a new one.
                            if (errorFlag > 0)
                            {
                                errorFlag--;
                            }
                            // Leaves the inner loop so the outer loop advances stackTop and pushes
                            // the shifted state.
                            break;
                        }
                        // Reduce lookup, using the same packed scheme with DistanceBase as the
                        // base. On a hit, ReverseMap holds a rule number rather than a state.
                        rule = DistanceBase[currentState];
                        if (rule != 0 && (rule += depth) >= 0 && rule < ReverseMap.Length && CheckTable[rule] == depth)
                        {
                            // The rule number now selects the switch case and the rows of
                            // distanceTable and lengthTable used after the action.
                            rule = ReverseMap[rule];
                        }
                        else if (errorFlag == 3)
                        {
                            // Still recovering and the lookahead has no action: with token code 0
                            // there is nothing left to drop, so the parse fails. Otherwise the
                            // token is discarded.
                            if (depth == 0)
                            {
                                // The message text is fetched from the string table by index.
                                // Throwing here ends the parse without returning a partial result.
                                throw new Compilation.Errors.CompilationException(Messages.StringTable.XXj41KveaYT(44434));
                            }
                            // Drops the lookahead. continue repeats the lookup in the same state,
                            // which first reads the next token.
                            depth = -1;
                            continue;
                        }
                        else if (errorFlag >= 0 && errorFlag <= 2)
                        {
                            // This is reached with errorFlag 0, 1 or 2. Only a fresh error (0)
                            // records the failing state in errorState and may throw
                            // EmptyCompilationException for token code 0 or IndentLevel. A value
                            // of 1 or 2 means the error came soon after a previous one, so it goes
                            // straight to recovery.
                            if (errorFlag == 0)
                            {
                                errorState = currentState;
                                if (depth == 0 || depth == IndentLevel)
                                {
                                    throw new Compilation.Errors.Defaults.EmptyCompilationException();
                                }
                            }
                            // Setting 3 sends any later lookup failure to the token-dropping
                            // branch, until three shifts bring the count back down.
                            errorFlag = 3;
                            // Pops stack entries until a stacked state can shift symbol code 256.
                            // Entries above that state are abandoned simply by lowering stackTop.
                            while (true)
                            {
                                // Reads the state stored at the current top rather than
                                // currentState, so each pass after a pop examines the newly
                                // exposed state.
                                int recovery = ExtraBits[states[stackTop]];
                                // The same packed lookup and CheckTable test as a normal shift,
                                // but with the fixed code 256 in place of the lookahead.
                                if (recovery != 0 && (recovery += 256) >= 0 && recovery < ReverseMap.Length && CheckTable[recovery] == 256)
                                {
                                    // Shifts into the recovery state. depth is kept, so the
                                    // failing token is tried again from there, and it is dropped
                                    // only if it still has no action.
                                    currentState = ReverseMap[recovery];
                                    // The current token's value is what gets pushed for the
                                    // shifted 256 symbol.
                                    result = lexer.value();
                                    break;
                                }
                                // Decrements first, then tests. If even the bottom entry at index
                                // 0 cannot shift, the stack is exhausted and a
                                // CompilationException ends the parse.
                                if (--stackTop < 0)
                                {
                                    throw new Compilation.Errors.CompilationException(Messages.StringTable.XXj41KveaYT(44378));
                                }
                            }
                            // Leaves the inner loop so the outer loop pushes the recovery state
                            // one slot above the surviving entry.
                            break;
                        }
                    }

                    // distanceTable[rule] is the number of symbols the rule pops, and first
                    // indexes the leftmost of them. Example: stackTop 10 and length 3 give first
                    // 8, so slots 8, 9 and 10 hold the rule's values. Length 0 gives first 11,
                    // above the top.
                    int first = stackTop + 1 - distanceTable[rule];
                    // Default action: result takes the leftmost symbol's value, or null for an
                    // empty rule. In the cases below, operandStack[stackTop] is the rightmost
                    // symbol, and operandStack[stackTop - k] is k symbols further left.
                    result = first > stackTop ? null : operandStack[first];
                    // Dispatches on the rule number. A rule with no case keeps the default value.
                    // The casts in the cases throw InvalidCastException if a stacked value has
                    // another reference type.
                    switch (rule)
                    {
                        // A case that only calls a helper runs it for its side effects. result
                        // stays at the default leftmost value unless the helper writes the result
                        // field, which it can because result, operandStack and stackTop are
                        // fields.
                        case 1049:
                            ProcessPendingUpdate();
                            break;
                        // Builds a PassthroughNode from one member of the object returned by
                        // Resolver.G7lnXCPPq9(), placed at ResolveTarget of the rightmost value.
                        // Cases 403 and 429 through 443 have the same shape and differ only in the
                        // member passed.
                        case 444:
                            result = new PassthroughNode(Resolver.G7lnXCPPq9().mby4qojhlie, ResolveTarget(operandStack[stackTop]));
                            break;
                        case 913:
                            ValidateStatus();
                            break;
                        case 1062:
                            ProcessChainedCalls();
                            break;
                        // Builds a TypeParameterVariance.Resolver at the rightmost value's location. Case
                        // 834 is identical apart from the EmitFlags value it casts.
                        case 835:
                            result = new TypeParameterVariance.Resolver((VarianceAndAddressFlags.EmitFlags)(-1), ResolveTarget(operandStack[stackTop]));
                            break;
                        case 649:
                            BuildMultiplyPartial();
                            break;
                        case 253:
                            jktKfGOWWR();
                            break;
                        case 727:
                            EQcutUV1RU();
                            break;
                        // Cases 276 through 297 each yield a fixed ElementDescriptor.NodeKind. 276
                        // to 283 give kinds 0 to 7, and 284 to 297 give 10 to 23, so no rule here
                        // yields 8 or 9. Example: 280 gives 4 and 286 gives 12.
                        case 282:
                            result = (ElementDescriptor.NodeKind)6;
                            break;
                        // An explicit null replaces the default, so the reduced symbol carries no
                        // value even when the rule has symbols. Any later case that casts this
                        // slot receives null.
                        case 512:
                            result = null;
                            break;
                        case 805:
                            t3l2GUrfyT();
                            break;
                        case 416:
                            BuildKeyedList();
                            break;
                        // Passes the current lookahead code. It is -1 when this reduction came
                        // from a default action taken before any token was read.
                        case 956:
                            ReportError(depth);
                            break;
                        case 625:
                            BuildConditionalNode();
                            break;
                        case 903:
                            nSIPgudVIQ();
                            break;
                        case 1152:
                            XdWsRKu6hX();
                            break;
                        // Changes only the state field. result keeps the default. Cases 764, 618,
                        // 1140 and 1148 assign the same ExecutionState value.
                        case 767:
                            state = (ExecutionState)134;
                            break;
                        case 122:
                            oYCquDTpqL();
                            break;
                        case 392:
                            SetNullArgumentResult();
                            break;
                        case 1112:
                            EnterScope();
                            break;
                        // Clears Scope together with result. Later cases that call
                        // Scope.AppendChild or read Scope.Key dereference it, so an assigning case
                        // such as 1106 must reduce before them.
                        case 180:
                            Scope = null;
                            result = null;
                            break;
                        case 211:
                            NWUKggtYrx();
                            break;
                        case 768:
                            ResetAndDispatch();
                            break;
                        // Sets the rmMGxesa9I flag on tokenSource and leaves result at the
                        // default. Cases 162, 169, 386 and 404 perform the same assignment.
                        case 164:
                            tokenSource.rmMGxesa9I = true;
                            break;
                        case 115:
                            OUiqjgR7qb();
                            break;
                        case 174:
                            gGtqATHkv3();
                            break;
                        case 439:
                            result = new PassthroughNode(Resolver.G7lnXCPPq9().SiV4K3rNxfN, ResolveTarget(operandStack[stackTop]));
                            break;
                        case 426:
                            CollectValues();
                            break;
                        // Increments LBNGC6Rbkc on tokenSource. Cases 69, 82, 146, 153, 203, 311,
                        // 313 and 326 do the same, and no case in this method decrements it.
                        case 128:
                            tokenSource.LBNGC6Rbkc++;
                            break;
                        case 1012:
                            PushNameReference();
                            break;
                        case 559:
                            CreateNamedContinuation();
                            break;
                        // Wraps the rightmost value in a CallTarget. The cast to
                        // ExpressionModel.Expression2 fails for any other node type, while a null value
                        // passes the cast.
                        case 780:
                            result = new CallTargets.CallTarget((ExpressionModel.Expression2)operandStack[stackTop]);
                            break;
                        case 374:
                            CreateFromValues();
                            break;
                        case 59:
                            EmitNamedCall();
                            break;
                        case 646:
                            BuildMultiply();
                            break;
                        case 94:
                            w7TqWkbEtD();
                            break;
                        case 225:
                            pl5KhslIXG();
                            break;
                        case 318:
                            muBMwQWLTI();
                            break;
                        case 377:
                            CreateFromValue();
                            break;
                        case 215:
                            yY1KNlDq4q();
                            break;
                        // Assigns a different ExecutionState value than case 767. Case 301 assigns
                        // this same value.
                        case 299:
                            state = (ExecutionState)192;
                            break;
                        case 280:
                            result = (ElementDescriptor.NodeKind)4;
                            break;
                        case 17:
                            FlushIfDeferred();
                            break;
                        case 696:
                            FlushAndEmitEquality();
                            break;
                        case 298:
                            WritePrologue();
                            break;
                        case 1074:
                            LinkPending();
                            break;
                        case 691:
                            FlushAndEmitLessThanOrEqual();
                            break;
                        case 972:
                            PopAndPushIndexed();
                            break;
                        case 1143:
                            VIGssuXNtf();
                            break;
                        case 546:
                            ApplySegmentRecords();
                            break;
                        case 288:
                            result = (ElementDescriptor.NodeKind)14;
                            break;
                        case 602:
                            ReleaseAndClear();
                            break;
                        case 184:
                            aZYqzZFj64();
                            break;
                        case 382:
                            ReportMissing();
                            break;
                        case 800:
                            ValidateModifierCombination();
                            break;
                        case 640:
                            BuildNegation();
                            break;
                        case 169:
                            tokenSource.rmMGxesa9I = true;
                            break;
                        case 695:
                            EmitInequality();
                            break;
                        case 312:
                            PopScope2();
                            break;
                        case 823:
                            CollectDistinctItems();
                            break;
                        case 1023:
                            ResetFlagsAndAssign();
                            break;
                        case 659:
                            BuildConditional();
                            break;
                        case 997:
                            EmitCallSite();
                            break;
                        case 819:
                            FlushPendingList();
                            break;
                        case 1136:
                            RegisterAttributes();
                            break;
                        case 526:
                            BuildFrameFromOperands();
                            break;
                        case 384:
                            CollectItems();
                            break;
                        case 229:
                            uEsK2o5pcC();
                            break;
                        case 190:
                            jsLKdxCFwn();
                            break;
                        case 941:
                            WrapValue();
                            break;
                        case 930:
                            CreateBinding2();
                            break;
                        case 340:
                            C9ZMFet58F();
                            break;
                        // Builds a BoundSymbol from only the resolved location of the rightmost
                        // value. The value itself is not passed on.
                        case 558:
                            result = new App.Symbols.BoundSymbol(ResolveTarget(operandStack[stackTop]));
                            break;
                        case 998:
                            EmitScopedBlock();
                            break;
                        case 294:
                            result = (ElementDescriptor.NodeKind)20;
                            break;
                        case 510:
                            PushScopedOperationAfterCheck();
                            break;
                        case 740:
                            AppendBindings();
                            break;
                        case 307:
                            EmitElement();
                            break;
                        case 521:
                            PushIndexedOperation();
                            break;
                        case 428:
                            ReportUnexpectedType();
                            break;
                        case 64:
                            LdkqVE4so1();
                            break;
                        case 670:
                            BuildIndexedAccess();
                            break;
                        case 297:
                            result = (ElementDescriptor.NodeKind)23;
                            break;
                        case 112:
                            j9bq6chUwP();
                            break;
                        // Yields the shared MethodSignature.Empty value, and case 748 yields the
                        // same. Case 616 yields MethodSignature.Unset instead, so callers can
                        // distinguish the two results.
                        case 185:
                            result = MethodSignature.Empty;
                            break;
                        case 738:
                            CollectArguments2();
                            break;
                        // Wraps the rightmost expression in a PlaceholderNode and discards the
                        // default leftmost value.
                        case 485:
                            result = new Placeholders.PlaceholderNode((ExpressionModel.Expression2)operandStack[stackTop]);
                            break;
                        case 500:
                            PushTypedOperationPlain();
                            break;
                        // Picks the second-to-last value instead of the leftmost. For a two-symbol
                        // rule this is the same slot. For three symbols it is the middle one: with
                        // stackTop 10, slot 9.
                        case 581:
                            result = operandStack[-1 + stackTop];
                            break;
                        case 1126:
                            CloseScope();
                            break;
                        case 136:
                            DchqTuFGXd();
                            break;
                        case 488:
                            SetFormattedValue();
                            break;
                        // Passes the rightmost value, cast to KOXnEBKewMiGJULmyJa.Descriptor, to
                        // bitReader.xPAAADhlRP. Cases 125, 126, 143, 144 and 151 do the same, and
                        // result stays the default.
                        case 150:
                            bitReader.xPAAADhlRP((KOXnEBKewMiGJULmyJa.Descriptor)operandStack[stackTop]);
                            break;
                        case 276:
                            result = (ElementDescriptor.NodeKind)0;
                            break;
                        case 522:
                            PushIndexedOperationFromStack();
                            break;
                        case 519:
                            CollectItemsFromStack();
                            break;
                        case 886:
                            WD4PDlU0nO();
                            break;
                        case 506:
                            PushSimpleOperation();
                            break;
                        case 226:
                            tM8KaZd04U();
                            break;
                        case 545:
                            PushSingleWrappedValue();
                            break;
                        case 187:
                            p35KYGW8gi();
                            break;
                        case 259:
                            HSfKECbJVM();
                            break;
                        case 726:
                            EmitDivision();
                            break;
                        case 413:
                            ResolveMemberAccess();
                            break;
                        case 910:
                            ResetSource();
                            break;
                        case 687:
                            EmitLessThanOrEqual();
                            break;
                        // Combines the two rightmost values into a BlockRewriter: a
                        // NamedNode at stackTop - 1 and a Fragment at stackTop. Cases
                        // 412 and 424 pass a Syntax.ExpressionNode as the first argument instead.
                        case 414:
                            result = new BlockRewriter((Syntax.ExpressionNode)operandStack[-1 + stackTop], (Fragment)operandStack[stackTop]);
                            break;
                        case 214:
                            XOUKCbySHc();
                            break;
                        case 584:
                            BuildMemberAccess();
                            break;
                        // Builds a ListItem with ArgumentKind 2. Cases 79, 537 and 556 use the
                        // one-argument constructor, and case 90 yields ArgumentKind 1 as a bare
                        // value.
                        case 543:
                            result = new Ast.ListItem((ExpressionModel.Expression2)operandStack[stackTop], (Ast.ListItem.ArgumentKind)2);
                            break;
                        case 1053:
                            TransferResult();
                            break;
                        case 1095:
                            BuildLoop();
                            break;
                        case 1066:
                            ProcessEventSubscription();
                            break;
                        case 591:
                            BuildStringLiteral();
                            break;
                        // Reports diagnostic 1641 with a string-table message, located at the
                        // second-to-last value. Nothing is thrown, so parsing continues and result
                        // stays the default.
                        case 137:
                            diagnostics.t754Bqt9pBo(1641, ResolveTarget(operandStack[-1 + stackTop]), Messages.StringTable.XXj41KveaYT(44534));
                            break;
                        case 327:
                            kM0MHkerjO();
                            break;
                        case 920:
                            FlushRequests();
                            break;
                        case 109:
                            ohwqCGwRyL();
                            break;
                        case 551:
                            CreateUnguardedContinuation();
                            break;
                        case 303:
                            ResetBindings();
                            break;
                        case 1048:
                            NewValueWithNullArg();
                            break;
                        case 56:
                            Jx6jzGRemk();
                            break;
                        case 553:
                            AppendToValueList();
                            break;
                        case 610:
                            BuildCastNodeWithReport();
                            break;
                        case 1107:
                            PopScope();
                            break;
                        case 385:
                            CollectValues2();
                            break;
                        case 928:
                            FlushBatch();
                            break;
                        case 793:
                            DecrementAndClose();
                            break;
                        case 697:
                            FlushAndEmitInequality();
                            break;
                        case 1096:
                            PushFrame();
                            break;
                        case 968:
                            EmitCallExpression();
                            break;
                        case 683:
                            FlushAndEmitRightShift();
                            break;
                        // Calls SaveState with the signature at stackTop and the location from
                        // stackTop - 2. Case 612 passes false as the third argument and takes the
                        // location from stackTop - 1.
                        case 614:
                            SaveState(false, (MethodSignature)operandStack[stackTop], true, ResolveTarget(operandStack[-2 + stackTop]));
                            break;
                        case 422:
                            ApplyDirective();
                            break;
                        case 789:
                            EmitOperands();
                            break;
                        case 502:
                            PushMessageOperation();
                            break;
                        case 490:
                            PushFormattedWithFormat();
                            break;
                        case 379:
                            CreateWrapper2();
                            break;
                        case 542:
                            PushSecondArgument();
                            break;
                        // Builds CacheOptions from the values at stackTop - 2 and stackTop,
                        // skipping the slot between them. Case 1139 uses fixed values for the last
                        // two arguments.
                        case 1146:
                            result = new MemberNames.CacheOptions((MemberNames.CacheOptions)operandStack[-2 + stackTop], (MemberNames.CacheOptions)operandStack[stackTop]);
                            break;
                        case 183:
                            tXgqov51I7();
                            break;
                        case 313:
                            tokenSource.LBNGC6Rbkc++;
                            break;
                        case 760:
                            EmitInvocation();
                            break;
                        case 1051:
                            ProcessEntry();
                            break;
                        case 441:
                            result = new PassthroughNode(Resolver.G7lnXCPPq9().kBQ4qpukG9W, ResolveTarget(operandStack[stackTop]));
                            break;
                        case 759:
                            ConvertValue();
                            break;
                        case 905:
                            ct4PFddrvb();
                            break;
                        case 258:
                            XUOKON6oAN();
                            break;
                        case 762:
                            EmitDelegateInvocation();
                            break;
                        case 202:
                            zLWKHpvP91();
                            break;
                        case 569:
                            BuildNewObject();
                            break;
                        case 1073:
                            LinkNodes();
                            break;
                        case 807:
                            SetSealedModifier();
                            break;
                        case 518:
                            CollectSingleItems();
                            break;
                        // Hands the rightmost expression to actionQueue.wOW4FVcqarJ. result keeps
                        // the default.
                        case 923:
                            actionQueue.wOW4FVcqarJ((ExpressionModel.Expression2)operandStack[stackTop]);
                            break;
                        case 990:
                            result = null;
                            break;
                        case 841:
                            RflPdWAMfJ();
                            break;
                        case 1054:
                            ProcessCatchBlock();
                            break;
                        case 544:
                            PushWrappedValue();
                            break;
                        case 831:
                            result = new SpecialConstraints.PlaceholderVisitor((global::MemberFlags)16, ResolveTarget(operandStack[stackTop]));
                            break;
                        case 503:
                            zL4hasU3Df();
                            break;
                        case 228:
                            H27KuwDiOW();
                            break;
                        case 344:
                            acDMxrCkac();
                            break;
                        // Clears only the outputQueue field. result keeps the default.
                        case 224:
                            outputQueue = null;
                            break;
                        // Starts a list of EmitContext with capacity 4, holding the rightmost
                        // value as its only element.
                        case 67:
                            result = new List<EmitSupport.EmitContext>(4) { (EmitSupport.EmitContext)operandStack[stackTop] };
                            break;
                        case 761:
                            ConvertStackValue();
                            break;
                        case 1008:
                            PushNumberLiteral();
                            break;
                        case 883:
                            rT8Pwm2p5T();
                            break;
                        case 1076:
                            EmitInstruction();
                            break;
                        case 631:
                            BuildConstant();
                            break;
                        case 1065:
                            ProcessDelegateCreation();
                            break;
                        // Builds a two-element object array: the raw rightmost value at index 0
                        // and the resolved location of the slot before it at index 1. Readers must
                        // index it by position.
                        case 1083:
                            result = new object[] { operandStack[stackTop], ResolveTarget(operandStack[-1 + stackTop]) };
                            break;
                        case 181:
                            roeqkuvVnO();
                            break;
                        case 980:
                            ReportForCondition();
                            break;
                        case 1080:
                            PushScope2();
                            break;
                        // Builds a LabelStatement with a null first argument, placed at the
                        // rightmost value's location.
                        case 963:
                            result = new LabelRewriting.LabelStatement(null, ResolveTarget(operandStack[stackTop]));
                            break;
                        case 287:
                            result = (ElementDescriptor.NodeKind)13;
                            break;
                        case 76:
                            yC7qb9sUWy();
                            break;
                        case 1118:
                            CreateProperty();
                            break;
                        case 797:
                            ClearPendingItems();
                            break;
                        case 47:
                            EmitScopeExit();
                            break;
                        case 826:
                            Y162L8PeUB();
                            break;
                        case 661:
                            BuildCall2();
                            break;
                        case 200:
                            HGyKbAodl0();
                            break;
                        case 607:
                            BuildConversionNode();
                            break;
                        case 656:
                            BuildSubtractPartial();
                            break;
                        case 397:
                            ValidateOperands();
                            break;
                        case 732:
                            EmitBitwiseAnd();
                            break;
                        case 365:
                            BuildElements();
                            break;
                        case 146:
                            tokenSource.LBNGC6Rbkc++;
                            break;
                        case 1141:
                            WrapConstant();
                            break;
                        case 234:
                            nD4K1UQacA();
                            break;
                        case 921:
                            FlushPendingRequests();
                            break;
                        case 1010:
                            PushTypedValue();
                            break;
                        case 619:
                            ClearStateAndStore();
                            break;
                        case 443:
                            result = new PassthroughNode(Resolver.G7lnXCPPq9().OgT4qAG1AOe, ResolveTarget(operandStack[stackTop]));
                            break;
                        case 111:
                            result = null;
                            break;
                        case 241:
                            DZMKc8mNZc();
                            break;
                        case 279:
                            result = (ElementDescriptor.NodeKind)3;
                            break;
                        // Yields BindingKind.NONE. Case 218 passes BindingKind.PARAMS to
                        // U5msvLUTLi together with the location of the second-to-last value.
                        case 205:
                            result = ParameterDeclarations.Argument.BindingKind.NONE;
                            break;
                        // Calls BkYRos11o0 on tokenSource with a fixed argument of 125. result
                        // keeps the default.
                        case 984:
                            tokenSource.BkYRos11o0(125);
                            break;
                        case 590:
                            BuildIntegerLiteral();
                            break;
                        case 600:
                            BuildUnaryNode();
                            break;
                        case 827:
                            rvf2AD8pJF();
                            break;
                        case 58:
                            DisableContextFlag();
                            break;
                        case 334:
                            k4qMZnG0LO();
                            break;
                        case 372:
                            ReportError();
                            break;
                        case 612:
                            SaveState(false, (MethodSignature)operandStack[stackTop], false, ResolveTarget(operandStack[-1 + stackTop]));
                            break;
                        case 14:
                            ReportError(depth);
                            break;
                        case 316:
                            ClearResult2();
                            break;
                        case 29:
                            ClearResult();
                            break;
                        case 836:
                            KlL2z8geMV();
                            break;
                        case 514:
                            PushListValue();
                            break;
                        case 13:
                            EmitBinaryOperation();
                            break;
                        case 45:
                            uTijkNN6hM();
                            break;
                        case 7:
                            EmitForEachArguments();
                            break;
                        // Builds a DiagnosticWriter from only the resolved location of the
                        // rightmost value.
                        case 473:
                            result = new Diagnostics.DiagnosticWriter(ResolveTarget(operandStack[stackTop]));
                            break;
                        case 495:
                            PushNamedValue();
                            break;
                        // The operand is the rightmost value, and the location comes from the
                        // symbol just before it, so the node sits at that preceding symbol. Case
                        // 633 is identical. 667 and 634 build UnaryNegation, 624 OnesComplement,
                        // 623 LogicalNot and 638 AddressOf in the same way.
                        case 666:
                            result = new UnaryNodes.UnaryNode(UnaryNodes.UnaryNode.UnaryOperator.UnaryPlus, (ExpressionModel.Expression2)operandStack[stackTop], ResolveTarget(operandStack[-1 + stackTop]));
                            break;
                        case 828:
                            few2k8QYGR();
                            break;
                        case 1058:
                            ReleaseFrame();
                            break;
                        case 970:
                            PushTypedMember();
                            break;
                        case 221:
                            e4FKqTEKKO();
                            break;
                        case 909:
                            WriteChunk();
                            break;
                        case 113:
                            PnhqxuQEQi();
                            break;
                        case 32:
                            StoreDefaultResult();
                            break;
                        case 168:
                            iHxqip55nO();
                            break;
                        case 549:
                            CreateGuardedContinuation();
                            break;
                        case 401:
                            ParseSequence();
                            break;
                        case 606:
                            BuildTypedNodeWithReport();
                            break;
                        case 938:
                            Dispatch();
                            break;
                        case 736:
                            EmitInvokeList();
                            break;
                        case 564:
                            rDca5hyigH();
                            break;
                        case 108:
                            wBXqFsCYrZ();
                            break;
                        case 525:
                            PushItemOperationFromList();
                            break;
                        case 242:
                            KYfKRtFBIY();
                            break;
                        // Appends the rightmost node to Scope's children, which requires Scope to
                        // be non-null. Cases 846, 847, 852 and 959 run the same call, and result
                        // keeps the default.
                        case 853:
                            Scope.AppendChild((CodeNode)operandStack[stackTop]);
                            break;
                        case 578:
                            CollectListItems2();
                            break;
                        // Replaces the default with the rightmost value. For a one-symbol rule
                        // this changes nothing. For longer rules it drops everything to the left.
                        case 355:
                            result = operandStack[stackTop];
                            break;
                        case 977:
                            EmitGlobalValue();
                            break;
                        case 198:
                            wZqKDkC8V4();
                            break;
                        case 1144:
                            HNwscRKGa4();
                            break;
                        case 6:
                            EmitReleaseValue();
                            break;
                        case 644:
                            BuildAddressOf();
                            break;
                        // Sets the IjpG2xU129 flag on tokenSource. Case 487 does the same.
                        case 489:
                            tokenSource.IjpG2xU129 = true;
                            break;
                        case 621:
                            BuildNewArrayNode();
                            break;
                        case 764:
                            state = (ExecutionState)134;
                            break;
                        case 751:
                            EmitLabelBlock();
                            break;
                        case 315:
                            ReplaceWithRecord();
                            break;
                        case 769:
                            StoreTopValue();
                            break;
                        case 515:
                            PushListValueDirect();
                            break;
                        case 563:
                            CreateProcedureCalls();
                            break;
                        case 1007:
                            PushStringLiteral();
                            break;
                        case 912:
                            AttachQueue();
                            break;
                        case 791:
                            BuildMemberDeclaration();
                            break;
                        // Attaches a handler at the rightmost value's location. Case 750 passes
                        // the fixed Context.SourceLocation.gtw43pt4v0B instead.
                        case 949:
                            AttachHandler(ResolveTarget(operandStack[stackTop]));
                            break;
                        case 1037:
                            NewItemFromStack();
                            break;
                        case 757:
                            ResetLocal();
                            break;
                        case 244:
                            gBMKG5ig2W();
                            break;
                        case 498:
                            PushTypedOperationInt();
                            break;
                        case 567:
                            BuildAssignment();
                            break;
                        case 153:
                            tokenSource.LBNGC6Rbkc++;
                            break;
                        case 629:
                            BuildOnesComplement();
                            break;
                        // NumericNode of kind 1 with the operand at stackTop and the location from
                        // stackTop - 1. Case 635 uses kind 0. Cases 561 and 562 swap the two
                        // offsets, taking the operand from stackTop - 1 and the location from
                        // stackTop.
                        case 636:
                            result = new IncrementOperators.NumericNode((IncrementOperators.NumericNode.NumericKind)1, (ExpressionModel.Expression2)operandStack[stackTop], ResolveTarget(operandStack[-1 + stackTop]));
                            break;
                        // Builds a NoOpCodeNode at tokenSource.wKcTofT3h4() rather than at a
                        // stacked value. Case 992 is identical.
                        case 985:
                            result = new NoOpNodes.NoOpCodeNode(tokenSource.wKcTofT3h4());
                            break;
                        case 378:
                            CreateFromIntValue();
                            break;
                        case 399:
                            CollectItems2();
                            break;
                        case 974:
                            result = operandStack[stackTop];
                            break;
                        case 667:
                            result = new UnaryNodes.UnaryNode(UnaryNodes.UnaryNode.UnaryOperator.UnaryNegation, (ExpressionModel.Expression2)operandStack[stackTop], ResolveTarget(operandStack[-1 + stackTop]));
                            break;
                        case 69:
                            tokenSource.LBNGC6Rbkc++;
                            break;
                        case 308:
                            ResolveAttributes();
                            break;
                        case 283:
                            result = (ElementDescriptor.NodeKind)7;
                            break;
                        case 162:
                            tokenSource.rmMGxesa9I = true;
                            break;
                        case 788:
                            AdvanceAndWrite();
                            break;
                        case 135:
                            hu4qROuNvk();
                            break;
                        case 323:
                            b5qMbl5yHl();
                            break;
                        case 1015:
                            ojr1eisk6n();
                            break;
                        case 1149:
                            result = operandStack[-1 + stackTop];
                            break;
                        case 520:
                            kh8h0ELMSP();
                            break;
                        case 573:
                            result = new App.NullResolving.EmptyResolver();
                            break;
                        case 130:
                            Esoq1mxgiT();
                            break;
                        case 480:
                            PushArithmetic();
                            break;
                        case 1013:
                            PushIndexAccess();
                            break;
                        case 809:
                            SetReadonlyModifier();
                            break;
                        // Wraps the current Scope in a new ErrorReporter that keeps the previous
                        // one, placed at tokenSource.wKcTofT3h4(), so repeated reductions build a
                        // chain. Cases 1069, 1071, 1078, 1092 and 1094 do the same.
                        case 1106:
                            Scope = new ErrorReporter(Scope, tokenSource.wKcTofT3h4());
                            break;
                        case 947:
                            CreateCallChain();
                            break;
                        case 585:
                            tunaCnsMii();
                            break;
                        case 342:
                            qM9MNjJnn1();
                            break;
                        case 400:
                            CreateWrappedValue();
                            break;
                        case 1100:
                            OpenScope();
                            break;
                        case 199:
                            uf9Kr07p9N();
                            break;
                        case 630:
                            g68aO9Unsi();
                            break;
                        case 1084:
                            ResetFrame();
                            break;
                        case 889:
                            sYQPrGRgrQ();
                            break;
                        case 765:
                            EmitBlockReturn();
                            break;
                        case 1063:
                            ProcessScopeRestore();
                            break;
                        case 292:
                            result = (ElementDescriptor.NodeKind)18;
                            break;
                        case 745:
                            CreateDefaultBinding();
                            break;
                        case 973:
                            EmitFor();
                            break;
                        case 648:
                            aLqak3Ptvo();
                            break;
                        case 188:
                            mndK44mTHc();
                            break;
                        case 733:
                            EmitBitwiseOr2();
                            break;
                        case 550:
                            RestoreAndCreateContinuation();
                            break;
                        case 1042:
                            NewKeyedEntry();
                            break;
                        case 838:
                            bX6PYCfI4V();
                            break;
                        case 935:
                            CreateWrapper();
                            break;
                        case 1030:
                            BuildListFromStack();
                            break;
                        case 1142:
                            RegisterAttributeList();
                            break;
                        case 338:
                            COwMgnuo0Z();
                            break;
                        case 55:
                            WrapListResult();
                            break;
                        case 527:
                            ReportFaultAndWrap();
                            break;
                        case 343:
                            uFRM6skNVh();
                            break;
                        case 418:
                            AppendListItems();
                            break;
                        case 1078:
                            Scope = new ErrorReporter(Scope, tokenSource.wKcTofT3h4());
                            break;
                        case 78:
                            wxGqHIxTDe();
                            break;
                        case 410:
                            ReportUnknownName();
                            break;
                        case 220:
                            unsKjiqYRQ();
                            break;
                        // Casts Scope to ErrorReporter. This throws InvalidCastException if Scope
                        // holds another non-null type. A null Scope passes the cast.
                        case 1114:
                            result = new Syntax.Values.LiteralNode((ErrorReporter)Scope, (ExpressionModel.Expression2)operandStack[stackTop]);
                            break;
                        case 605:
                            Unia2PHbEZ();
                            break;
                        // Calls tYoTihGSN1 on tokenSource with false. Case 171 makes the same call
                        // with true.
                        case 369:
                            tokenSource.tYoTihGSN1(false);
                            break;
                        case 624:
                            result = new UnaryNodes.UnaryNode(UnaryNodes.UnaryNode.UnaryOperator.OnesComplement, (ExpressionModel.Expression2)operandStack[stackTop], ResolveTarget(operandStack[-1 + stackTop]));
                            break;
                        case 1055:
                            ProcessSwitchBlock();
                            break;
                        case 222:
                            HJrKKZbBr1();
                            break;
                        case 388:
                            LogFormatted();
                            break;
                        case 182:
                            e6iqSEE0lU();
                            break;
                        case 163:
                            Eu2qmaHnA1();
                            break;
                        case 476:
                            CreateGroupResult();
                            break;
                        case 305:
                            ProcessMembers();
                            break;
                        case 524:
                            YachyNIj9c();
                            break;
                        case 750:
                            AttachHandler(Context.SourceLocation.gtw43pt4v0B);
                            break;
                        case 595:
                            result = operandStack[stackTop];
                            break;
                        case 216:
                            bN3K6tYSyQ();
                            break;
                        case 1148:
                            state = (ExecutionState)134;
                            break;
                        case 633:
                            result = new UnaryNodes.UnaryNode(UnaryNodes.UnaryNode.UnaryOperator.UnaryPlus, (ExpressionModel.Expression2)operandStack[stackTop], ResolveTarget(operandStack[-1 + stackTop]));
                            break;
                        case 742:
                            CollectElements();
                            break;
                        case 1094:
                            Scope = new ErrorReporter(Scope, tokenSource.wKcTofT3h4());
                            break;
                        case 635:
                            result = new IncrementOperators.NumericNode((IncrementOperators.NumericNode.NumericKind)0, (ExpressionModel.Expression2)operandStack[stackTop], ResolveTarget(operandStack[-1 + stackTop]));
                            break;
                        case 383:
                            PushNewValue();
                            break;
                        case 728:
                            EmitAddition();
                            break;
                        case 815:
                            SetAsyncModifier();
                            break;
                        case 1028:
                            NewListBackedValue();
                            break;
                        // Builds a one-argument MethodSignature whose argument is a
                        // NullMethodEmitter at the rightmost value's location, with true as the
                        // second argument. Case 194 uses the stacked Argument itself and the
                        // one-argument constructor.
                        case 195:
                            result = new MethodSignature(new ParameterDeclarations.Argument[] { new Interception.Stubs.NullMethodEmitter(ResolveTarget(operandStack[stackTop])) }, true);
                            break;
                        case 583:
                            BuildKeyValueWithCopy();
                            break;
                        case 950:
                            CreateInvocation();
                            break;
                        case 317:
                            ResetState();
                            break;
                        case 364:
                            BuildChildren2();
                            break;
                        case 361:
                            LoadResult();
                            break;
                        case 940:
                            result = operandStack[-1 + stackTop];
                            break;
                        case 572:
                            BuildListInitializer();
                            break;
                        case 26:
                            EmitStoreLocal();
                            break;
                        case 1110:
                            LinkPair();
                            break;
                        case 219:
                            rbJKnMfkdf();
                            break;
                        case 129:
                            LOcqPqG6wK();
                            break;
                        // Takes the second-to-last value. Cases 787, 937, 939, 940, 1038 and 1149
                        // pick the same slot.
                        case 73:
                            result = operandStack[-1 + stackTop];
                            break;
                        case 487:
                            tokenSource.IjpG2xU129 = true;
                            break;
                        case 61:
                            llaq3FxvPb();
                            break;
                        case 1020:
                            sQB1N5And2();
                            break;
                        case 387:
                            CreateResult();
                            break;
                        case 1039:
                            ClearAndSetNull();
                            break;
                        case 734:
                            EmitExclusiveOr2();
                            break;
                        case 430:
                            result = new PassthroughNode(Resolver.G7lnXCPPq9().FUE4Kln6Co9, ResolveTarget(operandStack[stackTop]));
                            break;
                        case 144:
                            bitReader.xPAAADhlRP((KOXnEBKewMiGJULmyJa.Descriptor)operandStack[stackTop]);
                            break;
                        // Clears DdpGMpXj6G on tokenSource. Case 1040 does the same.
                        case 1041:
                            tokenSource.DdpGMpXj6G = false;
                            break;
                        case 737:
                            CreatePairList();
                            break;
                        case 571:
                            PopPendingReference();
                            break;
                        case 393:
                            CreateWrapperResult();
                            break;
                        case 133:
                            HQkqskTIsg();
                            break;
                        case 152:
                            zg0qIgm4Ng();
                            break;
                        case 1093:
                            BuildAssignment2();
                            break;
                        case 743:
                            bWi2leGuat();
                            break;
                        case 781:
                            result = null;
                            break;
                        // Builds a ConstantSource from only the rightmost value's location.
                        case 671:
                            result = new EmptyInitializers.ConstantSource(ResolveTarget(operandStack[stackTop]));
                            break;
                        case 158:
                            N6jq7CpopX();
                            break;
                        case 499:
                            PushTypedAssignment();
                            break;
                        case 1103:
                            EmitBlock2();
                            break;
                        case 475:
                            result = new Nodes.BoolLiteralNode(Resolver.G7lnXCPPq9(), false, ResolveTarget(operandStack[stackTop]));
                            break;
                        case 682:
                            uSrueryTAZ();
                            break;
                        // Clears the p1LGK6ukxe flag on tokenSource. result keeps the default.
                        case 798:
                            tokenSource.p1LGK6ukxe = false;
                            break;
                        // Reads three slots out of order: target at stackTop - 3, symbol list at
                        // stackTop - 1 and location from stackTop - 2. Example: with stackTop 20
                        // these are slots 17, 19 and 18, and slot 20 is unused.
                        case 673:
                            result = new Emitters.ListIndexEmitter((Syntax.ExpressionNode)operandStack[-3 + stackTop], (List<Symbols.SymbolEntry>)operandStack[-1 + stackTop], ResolveTarget(operandStack[-2 + stackTop]));
                            break;
                        case 517:
                            result = operandStack[stackTop];
                            break;
                        case 1052:
                            BindHandler();
                            break;
                        case 432:
                            result = new PassthroughNode(Resolver.G7lnXCPPq9().Bsy4KYVXMSH, ResolveTarget(operandStack[stackTop]));
                            break;
                        // Passes the rightmost list of PageLoaderBinding to AQ0v2DWMT1 on the
                        // object from MetadataBuilder.irX45q8JHbY(). Case 1134 passes a
                        // CacheOptions to ej8vhF2t0v on the same object.
                        case 1135:
                            MetadataBuilder.irX45q8JHbY().AQ0v2DWMT1((List<CrossReferenceParameters.PageLoaderBinding>)operandStack[stackTop]);
                            break;
                        case 210:
                            JJGKetVZOR();
                            break;
                        case 278:
                            result = (ElementDescriptor.NodeKind)2;
                            break;
                        case 1097:
                            ProcessBlock();
                            break;
                        case 931:
                            LogAndBindSource();
                            break;
                        case 370:
                            WriteItems();
                            break;
                        case 134:
                            ilZqcQLq1Z();
                            break;
                        case 660:
                            BuildArrayAccess();
                            break;
                        case 937:
                            result = operandStack[-1 + stackTop];
                            break;
                        case 90:
                            result = (Ast.ListItem.ArgumentKind)1;
                            break;
                        case 801:
                            SetNewModifierIfHidden();
                            break;
                        case 423:
                            WrapIfPresent();
                            break;
                        case 412:
                            result = new BlockRewriter((Syntax.ExpressionNode)operandStack[-1 + stackTop], (Fragment)operandStack[stackTop]);
                            break;
                        case 568:
                            ReportAndBuildNode();
                            break;
                        case 802:
                            SetPublicModifier();
                            break;
                        case 121:
                            yWfqax4B7C();
                            break;
                        // Builds an IntegerLiteralNode with Scope cast to ErrorReporter, under the
                        // same cast rule as case 1114.
                        case 1117:
                            result = new Syntax.Integers.IntegerLiteralNode((ErrorReporter)Scope, (ExpressionModel.Expression2)operandStack[stackTop]);
                            break;
                        case 504:
                            PushPairOperationInt();
                            break;
                        case 272:
                            fNCKteEC5v();
                            break;
                        case 642:
                            BuildOneLiteral();
                            break;
                        case 351:
                            EmitInvocation3();
                            break;
                        case 139:
                            lFlqGYun18();
                            break;
                        case 289:
                            result = (ElementDescriptor.NodeKind)15;
                            break;
                        case 690:
                            FlushAndEmitGreaterThan();
                            break;
                        case 291:
                            result = (ElementDescriptor.NodeKind)17;
                            break;
                        // Takes expressions from stackTop - 2 and stackTop, and the location from
                        // the middle slot, so the node sits at the symbol between its two
                        // operands.
                        case 657:
                            result = new Expressions.Boxing.BoxingRewriter((ExpressionModel.Expression2)operandStack[-2 + stackTop], (ExpressionModel.Expression2)operandStack[stackTop], ResolveTarget(operandStack[-1 + stackTop]));
                            break;
                        case 686:
                            EmitGreaterThan();
                            break;
                        case 208:
                            QMXKBv7AmL();
                            break;
                        case 478:
                            AddToList();
                            break;
                        case 437:
                            result = new PassthroughNode(Resolver.G7lnXCPPq9().LUS4KdcQtlO, ResolveTarget(operandStack[stackTop]));
                            break;
                        // Replaces the default with whatever RestoreState returns for the
                        // rightmost EmitterHost. Case 615 is identical.
                        case 613:
                            result = RestoreState((Hosting.EmitterHost)operandStack[stackTop]);
                            break;
                        case 167:
                            nMiqULCvb8();
                            break;
                        case 274:
                            RenderPage();
                            break;
                        // Reports diagnostic 524 with a string-table message at the rightmost
                        // value's location. Cases 260, 261, 266 and 267 report other codes in the
                        // same way, and none of them stops the parse.
                        case 268:
                            diagnostics.t754Bqt9pBo(524, ResolveTarget(operandStack[stackTop]), Messages.StringTable.XXj41KveaYT(44946));
                            break;
                        case 84:
                            pWvqZ2dxgX();
                            break;
                        case 988:
                            RestoreCurrentValue();
                            break;
                        case 885:
                            XS1P5rVoMA();
                            break;
                        case 118:
                            q6QqMoQegn();
                            break;
                        case 976:
                            EmitStatements();
                            break;
                        case 140:
                            Nxmq8oDGOG();
                            break;
                        case 1115:
                            CreateBinding();
                            break;
                        case 83:
                            XIBqBX0LAZ();
                            break;
                        // Passes the rightmost Descriptor to codeLengths.AddDeclarator. Case 330 is
                        // identical.
                        case 331:
                            codeLengths.AddDeclarator((KOXnEBKewMiGJULmyJa.Descriptor)operandStack[stackTop]);
                            break;
                        case 534:
                            MatchBindingsInSegments();
                            break;
                        case 501:
                            PushTypedOperationFromText();
                            break;
                        case 116:
                            JcFqqtqZ3q();
                            break;
                        case 712:
                            FlushAndEmitLogicalOr();
                            break;
                        case 852:
                            Scope.AppendChild((CodeNode)operandStack[stackTop]);
                            break;
                        case 917:
                            ProcessSubscriptions();
                            break;
                        // Builds a MemberListResolver with a null first argument, placed at the
                        // rightmost value's location.
                        case 523:
                            result = new App.MemberSearch.MemberListResolver(null, ResolveTarget(operandStack[stackTop]));
                            break;
                        case 847:
                            Scope.AppendChild((CodeNode)operandStack[stackTop]);
                            break;
                        case 509:
                            PushScopedOperation();
                            break;
                        case 1072:
                            ProcessPendingCall();
                            break;
                        case 663:
                            BuildConvertedArrayAccess();
                            break;
                        case 811:
                            SetOverrideModifier();
                            break;
                        case 127:
                            nI9q2a3FA9();
                            break;
                        case 1064:
                            AGy1iHmiec();
                            break;
                        case 204:
                            KerKXa5JoX();
                            break;
                        case 708:
                            EmitLogicalAnd();
                            break;
                        case 391:
                            SetLiteralResult();
                            break;
                        // Builds a true BoolLiteralNode from Resolver.G7lnXCPPq9() at the
                        // rightmost value's location. Case 475 builds the false one.
                        case 474:
                            result = new Nodes.BoolLiteralNode(Resolver.G7lnXCPPq9(), true, ResolveTarget(operandStack[stackTop]));
                            break;
                        case 643:
                            BuildVariable();
                            break;
                        // Wraps the rightmost expression in a Binding4. The leftmost default is
                        // replaced.
                        case 479:
                            result = new TupleLiteralElements.Binding4((ExpressionModel.Expression2)operandStack[stackTop]);
                            break;
                        case 776:
                            CreateNamedNode();
                            break;
                        case 785:
                            result = null;
                            break;
                        case 339:
                            o0QMWR1amx();
                            break;
                        case 608:
                            oKRasr6mb6();
                            break;
                        case 638:
                            result = new UnaryNodes.UnaryNode(UnaryNodes.UnaryNode.UnaryOperator.AddressOf, (ExpressionModel.Expression2)operandStack[stackTop], ResolveTarget(operandStack[-1 + stackTop]));
                            break;
                        case 554:
                            BuildSegmentList();
                            break;
                        case 786:
                            result = operandStack[stackTop];
                            break;
                        case 943:
                            CreateHandle();
                            break;
                        case 170:
                            UIlqQcNNDR();
                            break;
                        case 709:
                            FlushAndEmitLogicalAnd();
                            break;
                        case 245:
                            oLMK8m7kE9();
                            break;
                        case 345:
                            RN4MntnRqU();
                            break;
                        case 783:
                            ReportErrorAndSkip();
                            break;
                        case 314:
                            PopScopeWithRef();
                            break;
                        case 171:
                            tokenSource.tYoTihGSN1(true);
                            break;
                        case 1050:
                            o3A18HATNS();
                            break;
                        case 403:
                            result = new PassthroughNode(Resolver.G7lnXCPPq9().HkO4KD7DopU, ResolveTarget(operandStack[stackTop]));
                            break;
                        case 1098:
                            Jejs9Xu3jC();
                            break;
                        case 804:
                            SetInternalModifier();
                            break;
                        case 68:
                            M9Kq5bnVMr();
                            break;
                        case 79:
                            result = new Ast.ListItem((ExpressionModel.Expression2)operandStack[stackTop]);
                            break;
                        case 236:
                            pktKslHacC();
                            break;
                        case 70:
                            yDUqDpOExZ();
                            break;
                        // Yields a string fetched from the string table by index. Case 65 fetches
                        // a different index.
                        case 66:
                            result = Messages.StringTable.XXj41KveaYT(19036);
                            break;
                        case 651:
                            BuildModuloPartial();
                            break;
                        case 431:
                            result = new PassthroughNode(Resolver.G7lnXCPPq9().TkN4K4He9Ca, ResolveTarget(operandStack[stackTop]));
                            break;
                        case 266:
                            diagnostics.t754Bqt9pBo(567, ResolveTarget(operandStack[stackTop]), Messages.StringTable.XXj41KveaYT(44794));
                            break;
                        case 685:
                            EmitLessThan();
                            break;
                        case 1138:
                            CreateConstant();
                            break;
                        case 739:
                            CreateBindingList();
                            break;
                        case 306:
                            FlushOutput();
                            break;
                        case 982:
                            SetIteratorAndReport();
                            break;
                        case 834:
                            result = new TypeParameterVariance.Resolver((VarianceAndAddressFlags.EmitFlags)1, ResolveTarget(operandStack[stackTop]));
                            break;
                        case 243:
                            cogKTN7puC();
                            break;
                        case 1011:
                            PushUnary();
                            break;
                        case 694:
                            EmitEquality();
                            break;
                        case 674:
                            BuildArgumentList2();
                            break;
                        // Yields the boxed integer 2.
                        case 592:
                            result = 2;
                            break;
                        case 833:
                            fO22owMgBc();
                            break;
                        case 120:
                            rFPqhcIqKk();
                            break;
                        case 641:
                            BuildZeroLiteral();
                            break;
                        // Calls iUQT0b66eJ on the object returned by Wlwcbp0TAf(). Case 2 clears
                        // Xk7GtPHDNy on the object returned by the same call.
                        case 1:
                            Wlwcbp0TAf().iUQT0b66eJ();
                            break;
                        case 212:
                            hO9KWHH16x();
                            break;
                        case 796:
                            result = operandStack[stackTop];
                            break;
                        case 57:
                            EnableContextFlag();
                            break;
                        case 89:
                            result = null;
                            break;
                        case 497:
                            PushTypedOperation();
                            break;
                        case 398:
                            CollectArguments3();
                            break;
                        case 147:
                            OEgqvpDYxX();
                            break;
                        case 311:
                            tokenSource.LBNGC6Rbkc++;
                            break;
                        // Passes the rightmost list of Syntax.ExpressionNode to
                        // TypeBuilderRef.ursaoWikHEO.
                        case 818:
                            TypeBuilderRef.ursaoWikHEO((List<Syntax.ExpressionNode>)operandStack[stackTop]);
                            break;
                        case 548:
                            CreateContinuationFromOperands();
                            break;
                        // Adds one to the integer at stackTop - 1. Example: a stored 2 yields 3.
                        // The unboxing cast throws if the slot holds anything but a boxed int,
                        // including null.
                        case 593:
                            result = (int)operandStack[-1 + stackTop] + 1;
                            break;
                        case 1035:
                            BuildTrackedItem();
                            break;
                        case 196:
                            fXSKV5Hb9H();
                            break;
                        case 562:
                            result = new IncrementOperators.NumericNode((IncrementOperators.NumericNode.NumericKind)3, (ExpressionModel.Expression2)operandStack[-1 + stackTop], ResolveTarget(operandStack[stackTop]));
                            break;
                        case 300:
                            BuildChildren();
                            break;
                        case 846:
                            Scope.AppendChild((CodeNode)operandStack[stackTop]);
                            break;
                        case 784:
                            result = null;
                            break;
                        case 824:
                            CreateWrappedItem();
                            break;
                        case 969:
                            PopAndEmitCall();
                            break;
                        case 333:
                            mMoMBmetDW();
                            break;
                        case 662:
                            BuildConvertedCall();
                            break;
                        case 533:
                            CollectUntilSentinel();
                            break;
                        case 720:
                            EmitInvocationDirect();
                            break;
                        case 1071:
                            Scope = new ErrorReporter(Scope, tokenSource.wKcTofT3h4());
                            break;
                        case 680:
                            BuildLeftShift();
                            break;
                        case 703:
                            FlushAndEmitExclusiveOr();
                            break;
                        case 837:
                            result = operandStack[stackTop];
                            break;
                        case 735:
                            EmitCallWithArguments();
                            break;
                        case 899:
                            TJpPeipcXU();
                            break;
                        case 516:
                            result = null;
                            break;
                        case 962:
                            ThrowUnsupported();
                            break;
                        case 1061:
                            ProcessAssignment();
                            break;
                        case 620:
                            BuildIndexerNode();
                            break;
                        case 1034:
                            BuildItemWithArgument();
                            break;
                        case 1081:
                            VisitScopes();
                            break;
                        case 803:
                            SetProtectedModifier();
                            break;
                        case 1029:
                            NewNullableWrapper();
                            break;
                        case 1038:
                            result = operandStack[-1 + stackTop];
                            break;
                        case 217:
                            i87KxH2uJn();
                            break;
                        case 814:
                            SetUnsafeModifier();
                            break;
                        case 829:
                            eJU2SyDsTE();
                            break;
                        case 1154:
                            l0tsGwJNAn();
                            break;
                        case 908:
                            ClearCurrentQueue();
                            break;
                        case 353:
                            CloseWriter();
                            break;
                        case 678:
                            BuildMemberBinding();
                            break;
                        case 936:
                            LoadLocal();
                            break;
                        case 722:
                            FlushAndEmitInvocation();
                            break;
                        case 580:
                            result = new App.NullResolving.EmptyResolver();
                            break;
                        case 1069:
                            Scope = new ErrorReporter(Scope, tokenSource.wKcTofT3h4());
                            break;
                        case 746:
                            CreateConstant2();
                            break;
                        case 821:
                            result = operandStack[stackTop];
                            break;
                        case 260:
                            diagnostics.t754Bqt9pBo(525, ResolveTarget(operandStack[stackTop]), Messages.StringTable.XXj41KveaYT(44700));
                            break;
                        // Builds a PathResolver from the expression at stackTop - 2 and a null
                        // string, placed at the rightmost value's location. Case 507 uses
                        // tokenSource.wKcTofT3h4() for the location instead.
                        case 505:
                            result = new App.Resolving.PathResolver((ExpressionModel.Expression2)operandStack[-2 + stackTop], (string)null, ResolveTarget(operandStack[stackTop]));
                            break;
                        case 1070:
                            ProcessResultWrap();
                            break;
                        case 330:
                            codeLengths.AddDeclarator((KOXnEBKewMiGJULmyJa.Descriptor)operandStack[stackTop]);
                            break;
                        case 477:
                            CreateListResult();
                            break;
                        case 609:
                            BuildCastNode();
                            break;
                        case 530:
                            result = null;
                            break;
                        case 1067:
                            ProcessWrapperLoop();
                            break;
                        case 822:
                            CollectItemsIntoList();
                            break;
                        case 348:
                            fu8MjMpHXW();
                            break;
                        case 468:
                            CreateNamedResult();
                            break;
                        case 218:
                            U5msvLUTLi(ResolveTarget(operandStack[-1 + stackTop]), ParameterDeclarations.Argument.BindingKind.PARAMS);
                            break;
                        case 753:
                            ReleaseLocal();
                            break;
                        // Increments KReG6ujIP0 on tokenSource. It is a separate counter from
                        // LBNGC6Rbkc.
                        case 570:
                            tokenSource.KReG6ujIP0++;
                            break;
                        case 618:
                            state = (ExecutionState)134;
                            break;
                        case 350:
                            XTmMKE2uuH();
                            break;
                        case 1017:
                            NewWrappedRef();
                            break;
                        case 1153:
                            NufsT9S82F();
                            break;
                        case 1016:
                            NewValueWithoutType();
                            break;
                        case 1134:
                            MetadataBuilder.irX45q8JHbY().ej8vhF2t0v((MemberNames.CacheOptions)operandStack[stackTop]);
                            break;
                        case 895:
                            zI3PXErxQv();
                            break;
                        case 1116:
                            CreateEvent();
                            break;
                        case 1113:
                            LinkPairDeferred();
                            break;
                        case 749:
                            CreateArrayFromList();
                            break;
                        case 277:
                            result = (ElementDescriptor.NodeKind)1;
                            break;
                        case 654:
                            BuildSubtract();
                            break;
                        case 689:
                            FlushAndEmitLessThan();
                            break;
                        case 189:
                            Jx3KJwj62k();
                            break;
                        case 996:
                            BuildArrayLiteral();
                            break;
                        case 203:
                            tokenSource.LBNGC6Rbkc++;
                            break;
                        case 839:
                            N7DP45b4SJ();
                            break;
                        case 332:
                            aMtMXlnVyP();
                            break;
                        case 273:
                            Qt9KULj5kW();
                            break;
                        case 192:
                            f9mKlqNY6C();
                            break;
                        case 1086:
                            h3asVPeclu();
                            break;
                        case 125:
                            bitReader.xPAAADhlRP((KOXnEBKewMiGJULmyJa.Descriptor)operandStack[stackTop]);
                            break;
                        case 552:
                            BuildValueList();
                            break;
                        case 849:
                            cWjP3tjD4b();
                            break;
                        case 681:
                            EmitRightShift2();
                            break;
                        case 1109:
                            PushScope();
                            break;
                        // Builds a RetryingScopedDelegate from the LayoutNode at stackTop, with
                        // the location from stackTop - 2. Cases 1043 and 1044 take their location
                        // from stackTop - 1 instead.
                        case 1046:
                            result = new App.Retrying.RetryingScopedDelegate((App.Tree.LayoutNode)operandStack[stackTop], ResolveTarget(operandStack[-2 + stackTop]));
                            break;
                        case 719:
                            EmitScopedExpression();
                            break;
                        case 319:
                            WDUMVrUyv9();
                            break;
                        // Sets the jaE4rORVess flag on currentScope, which must be non-null when
                        // this rule reduces.
                        case 46:
                            currentScope.jaE4rORVess = true;
                            break;
                        case 787:
                            result = operandStack[-1 + stackTop];
                            break;
                        case 281:
                            result = (ElementDescriptor.NodeKind)5;
                            break;
                        case 1092:
                            Scope = new ErrorReporter(Scope, tokenSource.wKcTofT3h4());
                            break;
                        // Assigns yet another ExecutionState value. Cases 166 and 232 assign
                        // further distinct values.
                        case 367:
                            state = (ExecutionState)214;
                            break;
                        case 18:
                            EmitNewObject();
                            break;
                        case 427:
                            CollectValueList();
                            break;
                        // Uses only the CacheOptions at stackTop - 2. The other two arguments are
                        // fixed members, not stack values.
                        case 1139:
                            result = new MemberNames.CacheOptions((MemberNames.CacheOptions)operandStack[-2 + stackTop], MemberTables.BindingContext.Default, Context.SourceLocation.gtw43pt4v0B);
                            break;
                        case 906:
                            JJmPCstDI1();
                            break;
                        case 975:
                            PushForStatement();
                            break;
                        case 1079:
                            BuildScopeBinding();
                            break;
                        case 1121:
                            EmitNestedScopes();
                            break;
                        case 1119:
                            CreateField();
                            break;
                        case 85:
                            HAdqeIgGsv();
                            break;
                        case 1000:
                            PushCallSite();
                            break;
                        case 1056:
                            ProcessNewObject();
                            break;
                        case 356:
                            PopResult();
                            break;
                        case 433:
                            result = new PassthroughNode(Resolver.G7lnXCPPq9().ihe4qkBJdTu, ResolveTarget(operandStack[stackTop]));
                            break;
                        case 1022:
                            ProcessStatusCheckAlternate();
                            break;
                        case 1027:
                            NewTripleArgValue();
                            break;
                        case 1101:
                            DrainScopes();
                            break;
                        case 486:
                            PushFormattedValue();
                            break;
                        case 532:
                            CollectArguments();
                            break;
                        case 1040:
                            tokenSource.DdpGMpXj6G = false;
                            break;
                        case 155:
                            BKMqfPw4Te();
                            break;
                        case 992:
                            result = new NoOpNodes.NoOpCodeNode(tokenSource.wKcTofT3h4());
                            break;
                        case 349:
                            bU2Mq1UfYo();
                            break;
                        case 232:
                            state = (ExecutionState)208;
                            break;
                        case 110:
                            HH4qN31eVB();
                            break;
                        case 286:
                            result = (ElementDescriptor.NodeKind)12;
                            break;
                        case 840:
                            sBuPJYG1wR();
                            break;
                        case 731:
                            EmitRightShift();
                            break;
                        case 744:
                            yqa2w1CLEB();
                            break;
                        case 201:
                            adWK96H0GA();
                            break;
                        case 326:
                            tokenSource.LBNGC6Rbkc++;
                            break;
                        case 417:
                            PPehlE7Bii();
                            break;
                        case 747:
                            CreateConstantFromStack();
                            break;
                        case 442:
                            result = new PassthroughNode(Resolver.G7lnXCPPq9().SkL4qL18Unc, ResolveTarget(operandStack[stackTop]));
                            break;
                        case 711:
                            EmitLogicalOr();
                            break;
                        case 1044:
                            result = new UncheckedStatements.UncheckedStatement((App.Tree.LayoutNode)operandStack[stackTop], ResolveTarget(operandStack[-1 + stackTop]));
                            break;
                        case 978:
                            SetForCondition();
                            break;
                        case 714:
                            EmitCallSequence();
                            break;
                        case 1045:
                            ReportIfNotEnabled();
                            break;
                        case 481:
                            PushListOperation();
                            break;
                        case 692:
                            FlushAndEmitGreaterThanOrEqual();
                            break;
                        case 233:
                            iicKPHOJBv();
                            break;
                        case 933:
                            CreateLink();
                            break;
                        case 611:
                            BuildBinaryNode();
                            break;
                        case 267:
                            diagnostics.t754Bqt9pBo(526, ResolveTarget(operandStack[stackTop]), Messages.StringTable.XXj41KveaYT(44868));
                            break;
                        case 117:
                            TQPqKlxicR();
                            break;
                        case 72:
                            result = null;
                            break;
                        case 987:
                            EmitScopeBinding();
                            break;
                        case 143:
                            bitReader.xPAAADhlRP((KOXnEBKewMiGJULmyJa.Descriptor)operandStack[stackTop]);
                            break;
                        case 725:
                            EmitMultiply();
                            break;
                        case 324:
                            uLKM94nl4i();
                            break;
                        case 597:
                            BuildBlockNode();
                            break;
                        case 213:
                            Y9LKFQg8xr();
                            break;
                        case 675:
                            BuildArgumentListFromStack();
                            break;
                        case 1019:
                            NewWrappedRefAfterSync();
                            break;
                        case 2:
                            Wlwcbp0TAf().Xk7GtPHDNy = false;
                            break;
                        case 191:
                            RvrK3g853x();
                            break;
                        case 810:
                            SetVirtualModifier();
                            break;
                        case 729:
                            QCluin86fL();
                            break;
                        case 599:
                            AppendArguments();
                            break;
                        case 394:
                            CreatePairResult();
                            break;
                        case 302:
                            ApplyTemplate();
                            break;
                        case 484:
                            BuildItemList();
                            break;
                        case 566:
                            BuildCallExpression();
                            break;
                        case 939:
                            result = operandStack[-1 + stackTop];
                            break;
                        case 604:
                            ProcessTokenSequence();
                            break;
                        case 541:
                            PushFirstArgument();
                            break;
                        // Builds an ArgumentNode with the expression at stackTop and the location
                        // from the symbol before it.
                        case 637:
                            result = new ArgumentNodes.ArgumentNode((ExpressionModel.Expression2)operandStack[stackTop], ResolveTarget(operandStack[-1 + stackTop]));
                            break;
                        case 296:
                            result = (ElementDescriptor.NodeKind)22;
                            break;
                        case 1140:
                            state = (ExecutionState)134;
                            break;
                        case 535:
                            DrainReader();
                            break;
                        case 438:
                            result = new PassthroughNode(Resolver.G7lnXCPPq9().Pyc4qzLrQc5, ResolveTarget(operandStack[stackTop]));
                            break;
                        case 390:
                            BuildCallExpression2();
                            break;
                        case 603:
                            ReportUnknownSymbol();
                            break;
                        case 482:
                            PushReferenceOnly();
                            break;
                        case 647:
                            BuildDivide();
                            break;
                        case 537:
                            result = new Ast.ListItem((ExpressionModel.Expression2)operandStack[stackTop]);
                            break;
                        case 248:
                            keqK05npOK();
                            break;
                        case 207:
                            result = operandStack[stackTop];
                            break;
                        case 82:
                            tokenSource.LBNGC6Rbkc++;
                            break;
                        case 77:
                            gx7q9k4HUc();
                            break;
                        case 436:
                            result = new PassthroughNode(Resolver.G7lnXCPPq9().UM74KJEnduU, ResolveTarget(operandStack[stackTop]));
                            break;
                        case 293:
                            result = (ElementDescriptor.NodeKind)19;
                            break;
                        case 832:
                            result = null;
                            break;
                        case 114:
                            guKqnxvfhL();
                            break;
                        case 555:
                            ProcessSegments();
                            break;
                        case 556:
                            result = new Ast.ListItem((ExpressionModel.Expression2)operandStack[stackTop]);
                            break;
                        case 301:
                            state = (ExecutionState)192;
                            break;
                        case 254:
                            qSYK77LCk7();
                            break;
                        case 74:
                            result = null;
                            break;
                        case 404:
                            tokenSource.rmMGxesa9I = true;
                            break;
                        case 884:
                            oX0PVFhYU5();
                            break;
                        case 897:
                            qVjPZg6YiB();
                            break;
                        case 748:
                            result = MethodSignature.Empty;
                            break;
                        case 335:
                            BARMeWeIfW();
                            break;
                        case 830:
                            result = new SpecialConstraints.PlaceholderVisitor((global::MemberFlags)8, ResolveTarget(operandStack[stackTop]));
                            break;
                        case 1014:
                            NewValueFromStack();
                            break;
                        case 295:
                            result = (ElementDescriptor.NodeKind)21;
                            break;
                        // The result of kqksEHk5qq on the rightmost value replaces the default.
                        case 902:
                            result = kqksEHk5qq(operandStack[stackTop]);
                            break;
                        case 1125:
                            DefineTypeMembers();
                            break;
                        case 1009:
                            PopAndPushNumber();
                            break;
                        case 126:
                            bitReader.xPAAADhlRP((KOXnEBKewMiGJULmyJa.Descriptor)operandStack[stackTop]);
                            break;
                        case 1077:
                            ClearSlot();
                            break;
                        case 730:
                            EmitLeftShift();
                            break;
                        case 813:
                            SetVolatileModifier();
                            break;
                        case 676:
                            BuildElementInit();
                            break;
                        case 75:
                            cySqrIfsIo();
                            break;
                        case 352:
                            ApplyFlagState();
                            break;
                        case 62:
                            gHQqlEiOfy();
                            break;
                        case 161:
                            result = operandStack[stackTop];
                            break;
                        case 284:
                            result = (ElementDescriptor.NodeKind)10;
                            break;
                        case 172:
                            wfFqpsmySL();
                            break;
                        case 766:
                            LoadTopAsResult();
                            break;
                        case 1047:
                            CreateTypedCast();
                            break;
                        case 321:
                            XEhMDincTX();
                            break;
                        case 934:
                            LogAndBindTarget();
                            break;
                        case 699:
                            EmitBitwiseAnd2();
                            break;
                        case 24:
                            FlushDeferredWrites();
                            break;
                        case 576:
                            result = null;
                            break;
                        case 8:
                            EmitCallCheck();
                            break;
                        case 999:
                            EmitScopedLoop();
                            break;
                        case 778:
                            CreateExpressionNode();
                            break;
                        case 1059:
                            // Calls g1ssOen6yY with the position from tokenSource.wKcTofT3h4(),
                            // not with a stacked value.
                            g1ssOen6yY(tokenSource.wKcTofT3h4());
                            break;
                        case 890:
                            a9bPbtDFxp();
                            break;
                        case 589:
                            AssignIndexedValue();
                            break;
                        case 255:
                            ReportError(depth);
                            break;
                        case 579:
                            AppendListItems2();
                            break;
                        case 904:
                            wFlPWJS6wq();
                            break;
                        case 951:
                            CreateDefaultInvocation();
                            break;
                        case 320:
                            cqUM5iwNTv();
                            break;
                        case 741:
                            M5I2dFPovg();
                            break;
                        case 706:
                            FlushAndEmitBitwiseOr();
                            break;
                        case 434:
                            result = new PassthroughNode(Resolver.G7lnXCPPq9().db14qSx8iKE, ResolveTarget(operandStack[stackTop]));
                            break;
                        case 1031:
                            CollectLastListItems();
                            break;
                        case 718:
                            EmitInvocation2();
                            break;
                        case 160:
                            YyqqEHlwWn();
                            break;
                        case 159:
                            SX3qOrlpI9();
                            break;
                        case 960:
                            PushBinary();
                            break;
                        case 65:
                            result = Messages.StringTable.XXj41KveaYT(44520);
                            break;
                        case 154:
                            SAaqy6NvB5();
                            break;
                        case 650:
                            BuildDividePartial();
                            break;
                        case 1060:
                            InvokeAndStore();
                            break;
                        case 81:
                            TGTqXJNdn7();
                            break;
                        case 561:
                            result = new IncrementOperators.NumericNode((IncrementOperators.NumericNode.NumericKind)2, (ExpressionModel.Expression2)operandStack[-1 + stackTop], ResolveTarget(operandStack[stackTop]));
                            break;
                        case 1043:
                            result = new App.Scoping.ScopedDelegate((App.Tree.LayoutNode)operandStack[stackTop], ResolveTarget(operandStack[-1 + stackTop]));
                            break;
                        case 971:
                            PopAndPushTypedMember();
                            break;
                        case 582:
                            BuildKeyValueNode();
                            break;
                        case 702:
                            EmitExclusiveOr();
                            break;
                        case 627:
                            BuildConversion();
                            break;
                        case 792:
                            ProcessPendingStatements();
                            break;
                        case 19:
                            EmitObjectInitializer();
                            break;
                        case 507:
                            result = new App.Resolving.PathResolver((ExpressionModel.Expression2)operandStack[-2 + stackTop], (string)null, tokenSource.wKcTofT3h4());
                            break;
                        case 891:
                            gRuP9MKPNa();
                            break;
                        case 700:
                            FlushAndEmitBitwiseAnd();
                            break;
                        case 628:
                            BuildLogicalNot();
                            break;
                        case 981:
                            SetForIterator();
                            break;
                        case 380:
                            CreateWrapperFromInt();
                            break;
                        case 1068:
                            ProcessCallSiteBinding();
                            break;
                        case 252:
                            KqvKyMfXoh();
                            break;
                        case 1122:
                            CreateMethodDefinition();
                            break;
                        case 1021:
                            ProcessStatusCheck();
                            break;
                        case 763:
                            ConvertOperand();
                            break;
                        case 508:
                            PushSimpleOperationUnchecked();
                            break;
                        case 1099:
                            ResolveBindings();
                            break;
                        // Builds a TypeResolver from the expression at stackTop - 1, with the
                        // location from stackTop - 2. The rightmost slot is unused.
                        case 496:
                            result = new App.Dynamic.Reducers.TypeResolver((ExpressionModel.Expression2)operandStack[-1 + stackTop], ResolveTarget(operandStack[-2 + stackTop]));
                            break;
                        case 724:
                            EmitArrayIndex();
                            break;
                        case 511:
                            PushScopedOperationNull();
                            break;
                        case 173:
                            eLXqL8NiKk();
                            break;
                        case 223:
                            htkKMm47nI();
                            break;
                        case 794:
                            ResolveDefaultValue();
                            break;
                        case 341:
                            SrLMClSZLX();
                            break;
                        case 961:
                            PopAndPushBinary();
                            break;
                        case 166:
                            state = (ExecutionState)254;
                            break;
                        case 1137:
                            RegisterAttributeValue();
                            break;
                        case 368:
                            EmitBlock();
                            break;
                        case 958:
                            CommitAndRelease();
                            break;
                        case 616:
                            result = MethodSignature.Unset;
                            break;
                        case 795:
                            result = null;
                            break;
                        case 25:
                            AdvanceScope();
                            break;
                        // Reports diagnostic 1522 keyed by Scope.Key, so Scope must be non-null
                        // here. result keeps the default.
                        case 952:
                            diagnostics.ct44BWC4fBr(1522, 1, Scope.Key, Messages.StringTable.XXj41KveaYT(45208));
                            break;
                        // Reports diagnostic 145 at the current token-source position rather than
                        // at a stacked value.
                        case 922:
                            diagnostics.t754Bqt9pBo(145, tokenSource.wKcTofT3h4(), Messages.StringTable.XXj41KveaYT(45114));
                            break;
                        case 882:
                            PiFPlA5TTV();
                            break;
                        // Nests a PassthroughNode for member HkO4KD7DopU, at the second-to-last
                        // value's location, inside a BlockRewriter with the rightmost Fragment.
                        case 425:
                            result = new BlockRewriter(new PassthroughNode(Resolver.G7lnXCPPq9().HkO4KD7DopU, ResolveTarget(operandStack[-1 + stackTop])), (Fragment)operandStack[stackTop]);
                            break;
                        case 440:
                            result = new PassthroughNode(Resolver.G7lnXCPPq9().VNT4qQLZ6ef, ResolveTarget(operandStack[stackTop]));
                            break;
                        // Yields a new empty list of PageLoaderBinding with capacity 0.
                        case 1150:
                            result = new List<CrossReferenceParameters.PageLoaderBinding>(0);
                            break;
                        case 1036:
                            InvokeItemMethodOnStack();
                            break;
                        case 596:
                            c2nanom4EO();
                            break;
                        case 31:
                            StoreIndexedResult();
                            break;
                        case 536:
                            ReportFaultAndClear();
                            break;
                        case 290:
                            result = (ElementDescriptor.NodeKind)16;
                            break;
                        case 261:
                            diagnostics.t754Bqt9pBo(525, ResolveTarget(operandStack[stackTop]), Messages.StringTable.XXj41KveaYT(44700));
                            break;
                        case 424:
                            result = new BlockRewriter((Syntax.ExpressionNode)operandStack[-1 + stackTop], (Fragment)operandStack[stackTop]);
                            break;
                        case 395:
                            CreateConditionalResult();
                            break;
                        case 362:
                            BuildNode();
                            break;
                        case 151:
                            bitReader.xPAAADhlRP((KOXnEBKewMiGJULmyJa.Descriptor)operandStack[stackTop]);
                            break;
                        case 893:
                            gOCPH7biKC();
                            break;
                        case 63:
                            jB8qwqAIUJ();
                            break;
                        case 623:
                            result = new UnaryNodes.UnaryNode(UnaryNodes.UnaryNode.UnaryOperator.LogicalNot, (ExpressionModel.Expression2)operandStack[stackTop], ResolveTarget(operandStack[-1 + stackTop]));
                            break;
                        case 251:
                            pHoKIqmo25();
                            break;
                        case 363:
                            ReadTitle();
                            break;
                        case 483:
                            CollectListItems();
                            break;
                        case 812:
                            SetExternModifier();
                            break;
                        case 386:
                            tokenSource.rmMGxesa9I = true;
                            break;
                        case 429:
                            result = new PassthroughNode(Resolver.G7lnXCPPq9().NiO4qtMor7T, ResolveTarget(operandStack[stackTop]));
                            break;
                        case 758:
                            EmitCallToCompiled();
                            break;
                        case 119:
                            ReportError(depth);
                            break;
                        case 594:
                            result = null;
                            break;
                        case 658:
                            BuildAssignmentChain();
                            break;
                        case 959:
                            Scope.AppendChild((CodeNode)operandStack[stackTop]);
                            break;
                        case 1018:
                            NewWrappedRefWithoutType();
                            break;
                        case 723:
                            EmitStatementSequence();
                            break;
                        case 565:
                            StartExecution();
                            break;
                        case 721:
                            FlushAndEmitParameter();
                            break;
                        case 907:
                            SendFrame();
                            break;
                        case 639:
                            BuildUnaryPlus();
                            break;
                        case 896:
                            g89PBZAgx7();
                            break;
                        // Yields the value of Fragment.CreateSealed for the rightmost value's
                        // location.
                        case 900:
                            result = Fragment.CreateSealed(ResolveTarget(operandStack[stackTop]));
                            break;
                        case 948:
                            CreateNullableCall();
                            break;
                        case 93:
                            pfyqgj7sd1();
                            break;
                        case 60:
                            a2AqdRJcCE();
                            break;
                        // Builds a DefaultLabelStatement from only the rightmost value's location.
                        case 775:
                            result = new DefaultLabels.DefaultLabelStatement(ResolveTarget(operandStack[stackTop]));
                            break;
                        case 30:
                            StoreValueResult();
                            break;
                        case 23:
                            EmitMemberAccess();
                            break;
                        case 20:
                            ResetResult();
                            break;
                        case 322:
                            qLVMrhOx9p();
                            break;
                        case 285:
                            result = (ElementDescriptor.NodeKind)11;
                            break;
                        case 808:
                            SetStaticModifier();
                            break;
                        case 1082:
                            BuildCall();
                            break;
                        case 626:
                            BuildExpression();
                            break;
                        case 560:
                            Brsaw44T5Q();
                            break;
                        case 1102:
                            EmitArguments();
                            break;
                        case 653:
                            BuildAdd();
                            break;
                        case 194:
                            result = new MethodSignature(new ParameterDeclarations.Argument[] { (ParameterDeclarations.Argument)operandStack[stackTop] });
                            break;
                        // Builds a Pair whose first item is resolved from stackTop - 2 and whose
                        // second is cast directly from stackTop, so the rightmost slot must
                        // already hold a Context.SourceLocation.
                        case 979:
                            result = new Tuples.Pair<Context.SourceLocation, Context.SourceLocation>(ResolveTarget(operandStack[-2 + stackTop]), (Context.SourceLocation)operandStack[stackTop]);
                            break;
                        case 655:
                            BuildAddPartial();
                            break;
                        case 806:
                            SetAbstractModifier();
                            break;
                        case 177:
                            result = null;
                            break;
                        case 165:
                            Cmqqt0cvuk();
                            break;
                        case 375:
                            CreateWithIndex();
                            break;
                        case 946:
                            CreateCall();
                            break;
                        case 249:
                            f49KvF6mY6();
                            break;
                        case 145:
                            HFtq0cJylm();
                            break;
                        case 209:
                            HHmKZmLmrh();
                            break;
                        case 1105:
                            result = operandStack[stackTop];
                            break;
                        case 634:
                            result = new UnaryNodes.UnaryNode(UnaryNodes.UnaryNode.UnaryOperator.UnaryNegation, (ExpressionModel.Expression2)operandStack[stackTop], ResolveTarget(operandStack[-1 + stackTop]));
                            break;
                        case 825:
                            CreateWrappedItemWithoutList();
                            break;
                        case 193:
                            rDfKw530SO();
                            break;
                        case 197:
                            VcaK58RffR();
                            break;
                        case 615:
                            result = RestoreState((Hosting.EmitterHost)operandStack[stackTop]);
                            break;
                        case 688:
                            EmitGreaterThanOrEqual();
                            break;
                        case 777:
                            CreateTypedNode();
                            break;
                        // Builds a MethodRewriter from the LayoutNode at stackTop - 1, the
                        // instruction list at stackTop and the location from stackTop - 2, with
                        // false as the last argument.
                        case 1026:
                            result = new CodeRewriting.MethodRewriter((App.Tree.LayoutNode)operandStack[-1 + stackTop], (List<Instructions.Instruction>)operandStack[stackTop], ResolveTarget(operandStack[-2 + stackTop]), false);
                            break;
                        case 942:
                            WrapSource();
                            break;
                        case 304:
                            ValidateInput();
                            break;
                        case 270:
                            I0iKmTyESr();
                            break;
                        case 598:
                            BuildArgumentList();
                            break;
                        case 705:
                            EmitBitwiseOr();
                            break;
                    }

                    // Pops the rule's symbols. stackTop now points at the entry below them, whose
                    // state drives the goto. Example: stackTop 10 and length 3 give 7, and the
                    // outer loop then writes the new state and result into slot 8, over the old
                    // leftmost value.
                    stackTop -= distanceTable[rule];
                    // The exposed state. The goto target depends on it and on the symbol the rule
                    // produces.
                    currentState = states[stackTop];
                    // lengthTable maps the rule to the symbol index that keys the goto lookup and
                    // the acceptance test.
                    int symbol = lengthTable[rule];
                    // Back at the initial state with symbol 0 means all input so far has been
                    // reduced to the top symbol.
                    if (currentState == 0 && symbol == 0)
                    {
                        // Moves to state 7 directly instead of using the goto tables. If tokens
                        // remain, that state is pushed with result and parsing continues from it.
                        currentState = 7;
                        // The lookahead may still be unread if the last steps were default
                        // reductions. It is read here so the end test has a real token code.
                        if (depth < 0)
                        {
                            depth = lexer.HasMoreInput() ? lexer.NextToken() : 0;
                        }
                        // Returns only once the lexer reports no further token (code 0). Otherwise
                        // the break pushes state 7 and parsing goes on.
                        if (depth == 0)
                        {
                            return result;
                        }
                    }
                    else
                    {
                        // Goto lookup: CodeOrder gives the symbol's base offset, and the exposed
                        // state is added to it. The packed scheme is the same as for shifts, but
                        // CheckTable must match the state, not a token code.
                        int target = CodeOrder[symbol];
                        // Example: base 100 and state 12 give index 112, and the parser moves to
                        // ReverseMap[112] if CheckTable[112] is 12.
                        if (target != 0 && (target += currentState) >= 0 && target < ReverseMap.Length && CheckTable[target] == currentState)
                        {
                            currentState = ReverseMap[target];
                        }
                        else
                        {
                            // No specific entry for this state, so the symbol's default goto from
                            // BaseLengths is used.
                            currentState = BaseLengths[symbol];
                        }
                    }
                    // Returns to the outer loop, which moves stackTop up one and pushes the goto
                    // state with the rule's result.
                    break;
                }
            }
        }
    }
}
