/*
 * Overrides the group so that it is strict and never resolves its members. ResolveMembers reports
 * message 7003 at the stored location unless quiet is set, always returns true and never touches
 * slots.
 */
using TypeArgumentLists;
using Context;
using MemberContexts;
using Messages;

namespace ValidatingModel
{
	internal class ValidatingTypeGroup : TypeGroup
	{
		private SourceLocation location;

		public override bool IsStrict
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return true;
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override bool ResolveMembers(VisitContext context, bool quiet)
		{
			if (!quiet)
			{
				context.GetCompilationContext().FindModule().O2unWMou62()
					.t754Bqt9pBo(7003, this.location, StringTable.XXj41KveaYT(131032));
			}
			return true;
		}
	}
}
