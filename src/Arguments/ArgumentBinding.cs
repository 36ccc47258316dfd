/*
 * A use of a declared local as a value: loading it reads the local's storage (its slot, or the
 * static field that holds it). Made where the compiler itself refers to a local (a foreach
 * variable, the exception of a generated catch).
 */
using BindingNodes;
using Context;
namespace Arguments
{
	public class ArgumentBinding : ExpressionModel.Expression2
	{
		public readonly BindingNode Target;

		public ArgumentBinding(BindingNode local, SourceLocation location)
		{
			Target = local;
			this.location = location;
			Type = local.Type;
		}

		public string Name()
		{
			return Target.GetName();
		}

		public override void Emit(ILWriting.ILWriter writer)
		{
			Target.EmitLoad(writer, false);
		}
	}
}
