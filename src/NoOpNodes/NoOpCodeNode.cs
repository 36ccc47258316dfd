/*
 * A statement that emits nothing and has no state of its own. The base Match returns true for it
 * without calling TryMatch unless it was stopped.
 */
using CodeModel;
namespace NoOpNodes
{
	public sealed class NoOpCodeNode : CodeNode
	{
		public NoOpCodeNode(Context.SourceLocation location)
		{
			Target = location;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override bool CanApply(Visitation.EmitContext emitContext)
		{
			return true;
		}
		/// <summary>
		/// Overriding Generate itself skips the base writer calls around the body, so EmitBody is
		/// never reached through this path.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void Generate(ILWriting.ILWriter writer)
		{
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override void EmitBody(ILWriting.ILWriter writer)
		{
			throw new System.NotSupportedException();
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override bool TryMatch(FlowAnalysis.CanHandleContext matchContext)
		{
			return false;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override void CopyTo(TreeCloning.CloneContext cloneContext, CodeNode target)
		{
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override object Accept(App.Visitors.NodeVisitor visitor)
		{
			return visitor.Visit(this);
		}
	}
}
