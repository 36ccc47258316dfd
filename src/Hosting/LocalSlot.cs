/*
 * A compiler-made local of a body used as a value (a temporary that holds a state machine's
 * result, or the state machine itself): it declares its slot when first emitted and loads the
 * value or, for a call on a struct, its address.
 */
using System.Reflection.Emit;
using App.Tree;
using BindingNodes;
using Context;
using ILWriting;
using VarianceAndAddressFlags;
namespace Hosting
{
	public class LocalSlot : ExpressionModel.Expression2, AddressableValues.BoxingSite
	{
		private readonly BindingNode local;

		public LocalSlot(BindingNode local, SourceLocation location)
		{
			this.local = local;
			this.location = location;
			Type = local.Type;
		}

		public static LocalSlot Create(ModelTypes.TypeInfo type, LayoutNode block, SourceLocation location, bool writeToSymbols)
		{
			return new LocalSlot(BindingNode.FromType(type, block, location, writeToSymbols), location);
		}

		public BindingNode GetLocal()
		{
			return local;
		}

		public void EmitLoad(ILWriter writer, EmitFlags flags)
		{
			local.EmitLoad(writer, (flags & EmitFlags.Address) != 0);
		}

		public void EmitWithTarget(ILWriter writer, EmitFlags flags)
		{
			EmitLoad(writer, flags);
		}

		public override void Emit(ILWriter writer)
		{
			EmitLoad(writer, EmitFlags.None);
		}
	}
}
