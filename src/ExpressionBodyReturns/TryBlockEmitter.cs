/*
 * Emits the exit of a try block for an operand bound in a void-returning context. TryEmitCatch
 * must run before EmitTryBody, because it sets the handler field that EmitTryBody reads. A null
 * handler falls back to the base body.
 */
namespace ExpressionBodyReturns
{
	internal class TryBlockEmitter : ReturnStatements.EmitterBlockBase
	{
		/// <summary>
		/// Stays null unless TryEmitCatch bound a handler; EmitTryBody reads it to choose its path.
		/// </summary>
		private StatementExpressions.BaseHandler handler;

		public TryBlockEmitter(ExpressionModel.Expression2 operand) : base(operand, operand.GetLocation()) { }

		public override ExpressionModel.Expression2 EmitInvoke(Data.Options.OptionSet options)
		{
			// By-ref operands are rejected with error 8155 instead of being evaluated.
			if (GetOperand() is RefExpressions.ByRefType)
			{
				options.GetSiblingCursor().ReportError(8155, GetOperand().GetLocation(), Messages.StringTable.Get(137200));
				return null;
			}

			return GetOperand().VisitCallSite(options);
		}

		protected override void EmitTryBody(ILWriting.ILWriter writer)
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
			if (context.GetReturnInfo().Kind != MemberKinds.TypeKind.Void)
			{
				return base.TryEmitCatch(context);
			}

			SetOperand(GetOperand().Bind(context));
			if (GetOperand() == null)
			{
				return false;
			}

			if (GetOperand() is RefExpressions.ByRefType)
			{
				context.GetSiblingCursor().ReportError(8149, OperandLocation, Messages.StringTable.Get(137370));
				return false;
			}

			handler = GetOperand() as StatementExpressions.BaseHandler;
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
