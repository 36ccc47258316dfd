/*
 * Reduction actions for a stack-driven parser. Each method reads operands at fixed offsets below
 * stackTop, builds a node and stores it in result for the reduction to use. Several steps share
 * actionQueue, a BindingGroup that one step creates, later steps add BinaryNode children to, and a
 * closing step moves into result and clears. Version checks compare accessMode with a required
 * mode and call ReportFeatureUnavailable, but they never return early, so the node is still built
 * and parsing goes on.
 */
namespace Scripting.Runtime {
    internal partial class StackMachine {
        private void SendFrame()
        {
            // Offsets count down from the newest operand. The ArgumentSpec is at stackTop, the
            // expression is at -1, and the token at -2 is used only to locate the diagnostic.
            if (accessMode < AccessModes.AccessMode.CSharp7)
            {
                ReportFeatureUnavailable(ResolveTarget(operandStack[-2 + stackTop]), Messages.StringTable.Get(47888));
            }
            Hashing.ArgumentSpec spec = (Hashing.ArgumentSpec)operandStack[stackTop];
            // The binding carries InvocationFlags.Ref and goes to Scope.ReportError before the
            // group wraps it. The new BindingGroup replaces whatever actionQueue held before.
            BindingNodes.BindingNode binding = new BindingNodes.BindingNode(Scope, spec.Value, BindingNodes.BindingNode.InvocationFlags.Ref, spec.GetLocation());
            Scope.ReportError(binding);
            actionQueue = new App.Traversal.BindingGroup((Syntax.ExpressionNode)operandStack[-1 + stackTop], binding);
        }

        private void ClearCurrentQueue()
        {
            // Clearing actionQueue after handing it to result means the next binding step starts a
            // fresh group. A null at -2 marks an absent element. Here the diagnostic is located
            // four slots down, while ResetSource uses five slots for its longer production.
            result = actionQueue;
            actionQueue = null;
            if (operandStack[-2 + stackTop] == null)
            {
                diagnostics.Report(8174, ResolveTarget(operandStack[-4 + stackTop]), Messages.StringTable.Get(57912));
            }
        }

        private void WriteChunk()
        {
            if (accessMode < AccessModes.AccessMode.CSharp7_2)
            {
                ReportFeatureUnavailable(ResolveTarget(operandStack[-2 + stackTop]), Messages.StringTable.Get(47940));
            }
            Hashing.ArgumentSpec spec = (Hashing.ArgumentSpec)operandStack[stackTop];
            // This has the same shape as SendFrame, but it needs CSharp7_2 and combines Ref with
            // ReadOnly.
            BindingNodes.BindingNode binding = new BindingNodes.BindingNode(Scope, spec.Value, BindingNodes.BindingNode.InvocationFlags.Ref | BindingNodes.BindingNode.InvocationFlags.ReadOnly, spec.GetLocation());
            Scope.ReportError(binding);
            actionQueue = new App.Traversal.BindingGroup((Syntax.ExpressionNode)operandStack[-1 + stackTop], binding);
        }

        private void ResetSource()
        {
            result = actionQueue;
            actionQueue = null;
            if (operandStack[-2 + stackTop] == null)
            {
                diagnostics.Report(8174, ResolveTarget(operandStack[-5 + stackTop]), Messages.StringTable.Get(57912));
            }
        }

        private void AttachQueue()
        {
            // This expects actionQueue to have been set by an earlier step, because a null group
            // would throw here. The group becomes result, but actionQueue is not cleared.
            actionQueue.Binding((ExpressionModel.Expression2)operandStack[stackTop]);
            result = actionQueue;
        }

        private void ValidateStatus()
        {
            // Depth 429 gets its own diagnostic at the current token position. Every other depth
            // goes to the general ReportError.
            if (depth == 429)
            {
                diagnostics.Report(650, tokenSource.GetLocation(), Messages.StringTable.Get(58046));
            }
            else
            {
                ReportError(depth);
            }
        }

        private void ProcessSubscriptions()
        {
            // Only children with no right-hand expression are checked, such as those FlushRequests
            // adds. Entries with an initializer are skipped.
            foreach (Weaving.Trees.BinaryNode item in actionQueue.Children())
            {
                if (item.GetRight() == null)
                {
                    ValidateTarget(item.GetLeft().GetSymbol());
                }
            }
        }

        private void FlushRequests()
        {
            Hashing.ArgumentSpec spec = (Hashing.ArgumentSpec)operandStack[stackTop];
            // The binding uses actionQueue.Target2() rather than Scope, so every child shares the
            // group's target. The right side stays null.
            BindingNodes.BindingNode binding = new BindingNodes.BindingNode(actionQueue.Target2(), spec.Value, spec.GetLocation());
            Weaving.Trees.BinaryNode item = new Weaving.Trees.BinaryNode(binding, null);
            actionQueue.AddChild(item);
            Scope.ReportError(binding);
        }

        private void FlushPendingRequests()
        {
            // The spec sits two slots below the initializer expression on top, which becomes the
            // right side of the child.
            Hashing.ArgumentSpec spec = (Hashing.ArgumentSpec)operandStack[-2 + stackTop];
            BindingNodes.BindingNode binding = new BindingNodes.BindingNode(actionQueue.Target2(), spec.Value, spec.GetLocation());
            Weaving.Trees.BinaryNode item = new Weaving.Trees.BinaryNode(binding, (ExpressionModel.Expression2)operandStack[stackTop]);
            actionQueue.AddChild(item);
            Scope.ReportError(binding);
        }

        private void FlushBatch()
        {
            Hashing.ArgumentSpec spec = (Hashing.ArgumentSpec)operandStack[-2 + stackTop];
            // Unlike the other flush steps, this one binds in Scope with InvocationFlags.Out while
            // still adding to the current group.
            BindingNodes.BindingNode binding = new BindingNodes.BindingNode(Scope, spec.Value, BindingNodes.BindingNode.InvocationFlags.Out, spec.GetLocation());
            Weaving.Trees.BinaryNode item = new Weaving.Trees.BinaryNode(binding, (ExpressionModel.Expression2)operandStack[stackTop]);
            actionQueue.AddChild(item);
            Scope.ReportError(binding);
        }

        private void CreateBinding2()
        {
            // The two expressions are taken from -3 and -1, skipping the separator tokens between
            // them. The location comes from the leading token at -4.
            result = new CodeGen.Nodes.EmitNode((ExpressionModel.Expression2)operandStack[-3 + stackTop], (ExpressionModel.Expression2)operandStack[-1 + stackTop], ResolveTarget(operandStack[-4 + stackTop]));
        }

        private void LogAndBindSource()
        {
            // The diagnostic is reported at the token below the top, but an EmitNode with a null
            // second operand is still produced so later reductions always receive a node.
            diagnostics.Report(1575, ResolveTarget(operandStack[-1 + stackTop]), Messages.StringTable.Get(58448));
            result = new CodeGen.Nodes.EmitNode((ExpressionModel.Expression2)operandStack[stackTop], null, ResolveTarget(operandStack[-1 + stackTop]));
        }

        private void CreateLink()
        {
            if (accessMode < AccessModes.AccessMode.CSharp7_2)
            {
                ReportFeatureUnavailable(ResolveTarget(operandStack[-4 + stackTop]), Messages.StringTable.Get(47332));
            }
            // This mirrors CreateBinding2 but builds a ResolvedEmitNode and needs CSharp7_2.
            result = new CodeGen.ResolvedNodes.ResolvedEmitNode((ExpressionModel.Expression2)operandStack[-3 + stackTop], (ExpressionModel.Expression2)operandStack[-1 + stackTop], ResolveTarget(operandStack[-4 + stackTop]));
        }

        private void LogAndBindTarget()
        {
            diagnostics.Report(1575, ResolveTarget(operandStack[-1 + stackTop]), Messages.StringTable.Get(58448));
            // This is identical to LogAndBindSource: a report at -1, then a node with a null
            // second operand.
            result = new CodeGen.Nodes.EmitNode((ExpressionModel.Expression2)operandStack[stackTop], null, ResolveTarget(operandStack[-1 + stackTop]));
        }

        private void CreateWrapper()
        {
            if (accessMode < AccessModes.AccessMode.CSharp7)
            {
                ReportFeatureUnavailable(ResolveTarget(operandStack[-1 + stackTop]), Messages.StringTable.Get(47888));
            }
            // The type expression on top is wrapped, and the preceding token at -1 supplies both
            // the version-check location and the node location.
            result = new RefExpressions.ByRefType((ExpressionModel.Expression2)operandStack[stackTop], ResolveTarget(operandStack[-1 + stackTop]));
        }

        private void LoadLocal()
        {
            // The value one below the top passes through unchanged, which drops the token on top.
            result = operandStack[-1 + stackTop];
        }

        private void Dispatch()
        {
            // The value below the top is kept and the top token is used only to locate the report.
            // Character 125 is pushed back to the token source so it is read again.
            result = operandStack[-1 + stackTop];
            diagnostics.Report(1002, ResolveTarget(operandStack[stackTop]), Messages.StringTable.Get(58544));
            tokenSource.UnreadChar(125);
        }

        private void WrapValue()
        {
            // The top may be a BaseHandler or an expression. A handler is wrapped directly.
            // Otherwise the as-cast result, which is null if the top is neither, goes into a
            // DelegateBox.
            StatementExpressions.BaseHandler handler = operandStack[stackTop] as StatementExpressions.BaseHandler;
            if (handler != null)
            {
                result = new Wrappers.ValueWrapper(handler);
                return;
            }
            ExpressionModel.Expression2 expression = operandStack[stackTop] as ExpressionModel.Expression2;
            result = new Delegates.DelegateBox(expression);
        }

        private void WrapSource()
        {
            ExpressionModel.Expression2 expression = (ExpressionModel.Expression2)operandStack[stackTop];
            // The ValuePair joins the expression with the current token position. The cast lets it
            // use the same ValueWrapper constructor as WrapValue.
            result = new Wrappers.ValueWrapper((StatementExpressions.BaseHandler)new Pairs.ValuePair(expression, tokenSource.GetLocation()));
        }

        private void CreateHandle()
        {
            ReportError(depth);
            // A placeholder NoOpCodeNode stands in for the missing code so callers such as
            // CreateCall can detect it later.
            result = new NoOpNodes.NoOpCodeNode(ResolveTarget(operandStack[stackTop]));
        }

        private void CreateCall()
        {
            // A NoOpCodeNode in the body slot, such as the one CreateHandle produces, is reported
            // as a missing operand, but the node is built anyway.
            if (operandStack[stackTop] is NoOpNodes.NoOpCodeNode)
            {
                ReportMissingOperand(ResolveTarget(operandStack[stackTop]));
            }
            result = new BinaryNodes.BinaryCodeNode((ExpressionModel.Expression2)(CallTargets.CallTarget)operandStack[-2 + stackTop], (CodeModel.CodeNode)operandStack[stackTop], ResolveTarget(operandStack[-4 + stackTop]));
        }

        private void CreateCallChain()
        {
            // The node is built first. Then each of the two code slots is checked separately, so
            // two placeholders give two reports. The target is at -4, the bodies at -2 and top,
            // and the location at -6.
            result = new BinaryNodes.BinaryCodeNode((ExpressionModel.Expression2)(CallTargets.CallTarget)operandStack[-4 + stackTop], (CodeModel.CodeNode)operandStack[-2 + stackTop], (CodeModel.CodeNode)operandStack[stackTop], ResolveTarget(operandStack[-6 + stackTop]));
            if (operandStack[-2 + stackTop] is NoOpNodes.NoOpCodeNode)
            {
                ReportMissingOperand(ResolveTarget(operandStack[-2 + stackTop]));
            }
            if (operandStack[stackTop] is NoOpNodes.NoOpCodeNode)
            {
                ReportMissingOperand(ResolveTarget(operandStack[stackTop]));
            }
        }

        private void CreateNullableCall()
        {
            ReportError(depth);
            // This path has no code operand, so null is passed as the second child after the depth
            // error is reported.
            result = new BinaryNodes.BinaryCodeNode((ExpressionModel.Expression2)(CallTargets.CallTarget)operandStack[-1 + stackTop], (CodeModel.CodeNode)null, ResolveTarget(operandStack[-3 + stackTop]));
        }

        private void CreateInvocation()
        {
            // The expression at -5 is bound to Scope.Root and located at -7. The closing token on
            // top is then passed to DetachHandler.
            result = new Emitting.IEmitState((ExpressionModel.Expression2)operandStack[-5 + stackTop], Scope.Root, ResolveTarget(operandStack[-7 + stackTop]));
            DetachHandler(ResolveTarget(operandStack[stackTop]));
        }

        private void CreateDefaultInvocation()
        {
            ReportError(depth);
            // This path passes null instead of Scope.Root.
            result = new Emitting.IEmitState((ExpressionModel.Expression2)operandStack[-1 + stackTop], null, ResolveTarget(operandStack[-3 + stackTop]));
        }

        private void CommitAndRelease()
        {
            LabelRewriting.LabelStatement label = (LabelRewriting.LabelStatement)operandStack[stackTop];
            // The label is marked pinned before it is appended to Scope. No result is set by this
            // step.
            label.SetIsPinned(true);
            Scope.AppendChild(label);
        }
    }
}
