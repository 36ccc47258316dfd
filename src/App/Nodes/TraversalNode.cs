/*
 * A temporary kept in a field of the generated state-machine type (a state machine's locals do
 * not survive a suspension); the field comes from the state machine's pool of hoisted fields.
 * Loading reads the field of the current instance, storing writes it. Releasing hands the field
 * back to the pool, unless reuse was switched off.
 */
using System.Reflection.Emit;
using ILWriting;
using VarianceAndAddressFlags;
namespace App.Nodes
{
	public class TraversalNode : ExpressionModel.Expression2, AddressableValues.BoxingSite
	{
		private readonly Checksums.ChecksumCalculator field;

		private bool reusable = true;

		public TraversalNode(Checksums.ChecksumCalculator field, ModelTypes.TypeInfo type)
		{
			this.field = field;
			Type = type;
		}

		public Checksums.ChecksumCalculator GetField()
		{
			return field;
		}

		// Whether the field goes back to the pool when the temporary is released.
		public void SetEnabled(bool value)
		{
			reusable = value;
		}

		// Loads the temporary's value.
		public void Traverse(ILWriter writer)
		{
			writer.Emit(OpCodes.Ldarg_0);
			writer.EmitField(OpCodes.Ldfld, field.GetFieldInfo());
		}

		public void TraverseBase(ILWriter writer)
		{
			Traverse(writer);
		}

		public void EmitWithTarget(ILWriter writer, EmitFlags flags)
		{
			writer.Emit(OpCodes.Ldarg_0);
			writer.EmitField((flags & EmitFlags.Address) != 0 ? OpCodes.Ldflda : OpCodes.Ldfld, field.GetFieldInfo());
		}

		// Stores the value on top of the stack (through a local that is given back afterwards).
		public void EmitStore(ILWriter writer)
		{
			LocalBuilder value = writer.DeclareLocal(Type);
			writer.EmitLocal(OpCodes.Stloc, value);
			writer.Emit(OpCodes.Ldarg_0);
			writer.EmitLocal(OpCodes.Ldloc, value);
			writer.EmitField(OpCodes.Stfld, field.GetFieldInfo());
			writer.ReleaseLocal(value, Type);
		}

		public void EmitAssign(ILWriter writer, ExpressionModel.Expression2 source, bool leaveCopy, bool isCompound)
		{
			writer.Emit(OpCodes.Ldarg_0);
			source.Emit(writer);
			writer.EmitField(OpCodes.Stfld, field.GetFieldInfo());
			if (leaveCopy)
			{
				Traverse(writer);
			}
		}

		// Releases the temporary.
		public void AcceptVisitor(ILWriter writer)
		{
			if (reusable)
			{
				field.SetAvailable(true);
			}
		}
	}
}
