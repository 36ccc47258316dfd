/*
 * Generates a replacement method body and always marks the emit context as overriding the original
 * body. For expression-emitter nodes it also captures a field cursor as the scope. The body builds
 * a binding, stores into a field, passes the binding to the target type emitter and leaves the
 * protected block. The epilogue lets the target emit its code, then returns.
 */
using System.Reflection.Emit;
using CodeEmit;
using Data.Options;
using ModelTypes;
using Emit.Generated;
using ILWeaving;
using App.Nodes;
using Emitters;
using Arguments;
using BindingNodes;
using Cursors;
using ILWriting;
using Hosting;
using Reachability;
using Visitation;

namespace MethodBodyRewriting {
    public class MethodBodyEmitter : EmitterBase {
        /// <summary>
        /// Set only when the context node is an ExpressionEmitter; otherwise it keeps its earlier
        /// value.
        /// </summary>
        private FieldCursor scope;
        private TypeInfo owner;
        private TraversalNode handlerTable;

        public MethodBodyEmitter(EmitterHost host, ProxyTypeBase proxyType, TypeInfo ownerType) : base(host, proxyType, ownerType) {
        }

        public override string GetDescription() {
            return "HijackVanillaCommands";
        }

        public TypeInfo GetOwner() {
            return owner;
        }

        public void SetOwner(TypeInfo value) {
            owner = value;
        }

        public TraversalNode GetHandlerTable() {
            return handlerTable;
        }

        public void SetHandlerTable(TraversalNode value) {
            handlerTable = value;
        }

        public override bool ShouldSkipBody() {
            return false;
        }

        public FieldCursor GetScope() {
            return scope;
        }

        protected override EmitContext ApplyOverrideFlags(EmitContext context) {
            EmitContext result = base.ApplyOverrideFlags(context);
            ExpressionEmitter emitter = context.Node as ExpressionEmitter;
            if (emitter != null) {
                scope = emitter.GetCursor();
            }
            // Set for every context, whatever the node type.
            result.Set(OptionSet.OptionFlags.OverridesBody);
            return result;
        }

        public void EmitBody(ILWriter writer) {
            BindingNode binding = BindingNode.eqK4FW5CtKA(writer.lSmFKBJ91s().FindModule().G7lnXCPPq9().avJ4KWbGwd5, Context, m7vyGV3LWM(), false);
            writer.ba6WeNMeoi(binding.Type);
            binding.EmitStore(writer);
            writer.W8fWkdmrPt();
            writer.lsMWEnLGYY(-1);
            // Stfld pops an object reference and a value left by the preceding writes and stores
            // the value in the field.
            writer.NQlW8PKqL2(OpCodes.Stfld, StateMachine.GetStateField().LuJkl1YVWf());
            ((TypeEmitter)GetTarget()).EmitSetException(writer, new ArgumentBinding(binding, m7vyGV3LWM()));
            // Leave exits the protected region and empties the evaluation stack.
            writer.u2OWRnvA47(OpCodes.Leave, ReturnLabel);
            writer.w2BWxHEPCH();
        }

        protected override void EmitBeforeBody(ILWriter writer) {
            ((TypeEmitter)GetTarget()).EmitStart(writer);
        }

        public override void EmitEpilogue(ILWriter writer) {
            ((TypeEmitter)GetTarget()).EmitSetResult(writer);
            // Ret comes after the target's epilogue, so that code runs before the method returns.
            writer.STYW2Gyr81(OpCodes.Ret);
        }

        public override ExpressionNode TransformOperand(ExpressionNode operand) {
            return operand;
        }
    }
}
