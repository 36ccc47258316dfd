/*
 * Base of the method bodies the compiler moves into a generated state-machine type (the async
 * body of MethodBodyEmitter): keeps the generated type and the body's return label, names the
 * body (GetDescription, its ReadLabel), and gives subclasses hooks to adjust the emit context
 * (ApplyOverrideFlags), emit code before the body (EmitBeforeBody), skip the body
 * (ShouldSkipBody) and rewrite a returned operand (TransformOperand). EmitNode's return jumps
 * read GetReturnLabel(); GetTarget() is the generated type, and such a body is never complete.
 */
using System.Reflection.Emit;
using ModelTypes;
using ILWriting;
using Emit.Generated;
using Hosting;

namespace Emitters
{
	public abstract class EmitterBase : Expressions.Compilation.ExpressionRewriter
	{
		protected readonly ProxyTypeBase ProxyType;
		protected Label ReturnLabel;

		protected EmitterBase(EmitterHost host, ProxyTypeBase proxyType, TypeInfo returnType) : base(host, returnType, proxyType.GetLocation())
		{
			ProxyType = proxyType;
		}

		public abstract string GetDescription();

		public override string ReadLabel()
		{
			return GetDescription();
		}

		public abstract bool ShouldSkipBody();

		// A moved body is never complete on its own: its state-machine type finishes it.
		public override bool IsComplete()
		{
			return false;
		}

		// The generated state-machine type the body is emitted into.
		public override Targets.EmitTarget GetTarget()
		{
			return ProxyType as Targets.EmitTarget;
		}

		protected virtual Visitation.EmitContext ApplyOverrideFlags(Visitation.EmitContext context)
		{
			return context;
		}

		protected virtual void EmitBeforeBody(ILWriter writer)
		{
		}

		// The code after the moved body (the subclass ends it with its return).
		public virtual void EmitEpilogue(ILWriter writer)
		{
		}

		public virtual Reachability.ExpressionNode TransformOperand(Reachability.ExpressionNode operand)
		{
			return operand;
		}

		// The state machine the body is moved into (its state field is StateMachine.GetStateField()).
		protected Scopes.EmitScope StateMachine
		{
			get { return GetTarget() as Scopes.EmitScope; }
		}

		public Label GetReturnLabel()
		{
			return ReturnLabel;
		}
	}
}
