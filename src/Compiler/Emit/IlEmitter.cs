/*
 * Emits an operator on a value whose type is recorded during resolution, and runs the arithmetic
 * on only one branch of a test. ResolveNode resolves the inner operation against a temporary
 * wrapper of the operand, then restores the operand and saves its type in gQSyyqMeb0. The emit
 * method later builds the binder, both member calls and the constructor from that saved type.
 */
using System.Reflection.Emit;
using CallEmission;
using Context;
using Data.Options;
using ILWriting;
using ExpressionWrappers;
using ReflectionHelpers;
using IncrementOperators;
using Binding;
using ExpressionModel;

namespace Compiler.Emit {

    internal class IlEmitter : NumericNode {

        public IlEmitter(NumericNode.NumericKind a, Expression2 b, SourceLocation c) : base(a, b, c) {
        }

        protected override Expression2 ResolveNode(OptionSet a) {
            // The operand is swapped for a wrapper only while ResolveOperation runs and is put back
            // afterwards, so emission still sees the original operand.
            Expression2 b = Operand;
            Operand = ExpressionWrapper.Create(Operand);
            Expression2 c = ResolveOperation(a);
            Operand = b;
            gQSyyqMeb0 = Operand.Type;
            return c;
        }

        protected override void EmitAddOrSubtractOne(ILWriter a) {
            Label b = a.uDvWhPOw7a();
            Label c = a.uDvWhPOw7a();

            Binder e = new Binder(gQSyyqMeb0);
            e.ITJrITZwGT(a);

            MethodCallEmitter i = new MethodCallEmitter();
            i.receiver = e;
            i.EmitCore(a, BindingHelpers.CastToBinding(Operand.Type), null, false, null);
            // A false result from the first member call jumps to b, which skips both the
            // arithmetic and the constructor.
            a.u2OWRnvA47(OpCodes.Brfalse, b);

            i = new MethodCallEmitter();
            i.receiver = e;
            i.EmitCore(a, BindingHelpers.CastToMember(Operand.Type), null, false, null);
            e.EmitAddress(a);

            base.EmitAddOrSubtractOne(a);

            // The value left by base emission is passed to the saved type's constructor, and then
            // control jumps past the other branch.
            a.RoPW0xsPgn(OpCodes.Newobj, BindingHelpers.CastToExpression(gQSyyqMeb0));
            a.u2OWRnvA47(OpCodes.Br_S, c);

            a.oS7WuI0jvh(b);
            // Reached only through the Brfalse above; this node emits the value for the saved type
            // on that branch.
            NodeFactory.Create(gQSyyqMeb0, fVQyfuNfgR).EmitTo(a);

            a.oS7WuI0jvh(c);
        }
    }
}
