/*
 * Emits the exit of a try block for an operand bound in a void-returning context. TryEmitCatch
 * must run before EmitTryBody, because it sets the handler field that EmitTryBody reads. A null
 * handler falls back to the base body.
 */
namespace Rewriting3
{
	internal class TryBlockEmitter : WyMi2Ukgw0MiywQ9BiK.EmitterBlockBase
	{
		/// <summary>
		/// Stays null unless TryEmitCatch bound a handler; EmitTryBody reads it to choose its path.
		/// </summary>
		private Visitors2.BaseHandler handler;

		public TryBlockEmitter(Trees2.Expression2 operand) : base(operand, operand.GetLocation()) { }

		public override Trees2.Expression2 EmitInvoke(Data.Options.OptionSet options)
		{
			// By-ref operands are rejected with error 8155 instead of being evaluated.
			if (GetOperand() is h7ppBoK4K4SnpeCZQFp.ByRefType)
			{
				options.GetSiblingCursor().ReportError(8155, GetOperand().GetLocation(), Messages.StringTable.Get(137200));
				return null;
			}

			return GetOperand().VisitCallSite(options);
		}

		protected override void EmitTryBody(DQt3pIdq8jZQtE08W4t.ILWriter writer)
		{
			if (handler == null)
			{
				base.EmitTryBody(writer);
				return;
			}

			handler.VisitVoid(writer);
			if (InProtectedRegion)
			{
				// IL forbids ret inside a protected region, so the body leaves to the shared
				// return label instead.
				writer.EmitBranch(System.Reflection.Emit.OpCodes.Leave, writer.GetReturnLabel());
			}
			else
			{
				writer.EmitOpCode(System.Reflection.Emit.OpCodes.Ret);
			}
		}

		protected override bool TryEmitCatch(Visitation.EmitContext context)
		{
			// Non-void returns take the base path, so handler stays null and EmitTryBody also uses
			// the base.
			if (context.GetReturnInfo().Kind != deAGXGyztDnnCg6w7SE.TypeKind.Void)
			{
				return base.TryEmitCatch(context);
			}

			SetOperand(GetOperand().Bind(context));
			if (GetOperand() == null)
			{
				return false;
			}

			if (GetOperand() is h7ppBoK4K4SnpeCZQFp.ByRefType)
			{
				context.GetSiblingCursor().ReportError(8149, OperandLocation, Messages.StringTable.Get(137370));
				return false;
			}

			handler = GetOperand() as Visitors2.BaseHandler;
			if (handler != null)
			{
				return true;
			}

			// Exception handler info is replaced by the shared null operand, so the body still
			// emits a void visit and then exits.
			if (GetOperand() is P9WqeGWpjTGYQ5lZmYR.ExceptionHandlerInfo)
			{
				handler = Emit.Operands.Nulls.NullOperand.Shared;
				return true;
			}

			// Any other operand is only prepared; handler stays null, so the base body is emitted.
			GetOperand().Prepare(context);
			return true;
		}
	}
}
