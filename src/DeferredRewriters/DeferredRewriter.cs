/*
 * A deferred rewrite whose resolved type is narrowed to its first type argument, and whose
 * emission calls a member of the node's type on the node returned by GetWrappedExpression.
 */
using System.Runtime.CompilerServices;

#pragma warning disable 109
namespace DeferredRewriters
{
	internal class DeferredRewriter : ForwardingExpressions.ForwardingExpression
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public DeferredRewriter(ExpressionModel.Expression2 a) : base(a)
		{
			ModuleStartup.Initializer.EnsureInitialized();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override ExpressionModel.Expression2 ResolveDeferred(Data.Options.OptionSet a)
		{
			base.ResolveDeferred(a);
			// After base resolution, a non-null gQSyyqMeb0 is replaced by its first type argument,
			// so it must be a constructed type for this step to succeed.
			if (gQSyyqMeb0 != null)
			{
				gQSyyqMeb0 = ReflectionHelpers.BindingHelpers.GetFirstArgument(gQSyyqMeb0);
			}
			return this;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void EmitDeferred(ILWriting.ILWriter a)
		{
			CallEmission.MethodCallEmitter emitter = default(CallEmission.MethodCallEmitter);
			emitter.receiver = GetWrappedExpression();
			emitter.EmitCore(a, ReflectionHelpers.BindingHelpers.CastToCall(GetWrappedExpression().Type), null, false, default(Context.SourceLocation?));
		}
	}
}
