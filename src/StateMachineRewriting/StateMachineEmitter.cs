/*
 * Constructs one ILWriter per call from the given generator and tree, hands it the stored emitter,
 * and sets its body-emitter flag before returning it.
 */
using System.Reflection.Emit;
using System.Runtime.CompilerServices;

namespace StateMachineRewriting
{
	public class StateMachineEmitter : FJWQYbT1qJ2ZAB99GZ8.MethodBody
	{
		private readonly yum0YCy1sTchB142LZP.EmitterBase emitter;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override DQt3pIdq8jZQtE08W4t.ILWriter CreateStateMachine(ILGenerator generator, TreeBuilding.TreeBuilder tree)
		{
			DQt3pIdq8jZQtE08W4t.ILWriter writer = default(DQt3pIdq8jZQtE08W4t.ILWriter);
			writer = new DQt3pIdq8jZQtE08W4t.ILWriter(this, generator, GetBodyInfo(), tree);
			writer.Emitter = emitter;
			// A null emitter fails this type test, so neither a null nor any other emitter type
			// sets the flag.
			if (emitter is MethodBodyRewriting.MethodBodyEmitter)
			{
				writer.ApplyFlag(Flags.BitFlags.EmitFlag.UsesBodyEmitter, true);
			}
			return writer;
		}

		/// <summary>
		/// Takes no input and returns false on every call.
		/// </summary>
		internal static bool AlwaysFalse()
		{
			return false;
		}
	}
}
