/*
 * Constructs one ILWriter per call from the given generator and tree, hands it the stored emitter,
 * and sets its body-emitter flag before returning it.
 */
using System.Reflection.Emit;
using System.Runtime.CompilerServices;

namespace StateMachineRewriting
{
	public class StateMachineEmitter : GeneratedMethods.MethodBody
	{
		private readonly Emitters.EmitterBase emitter;

		/// <summary>
		/// A parameterless, compiler-generated method of the state machine class host, whose body
		/// is emitted for emitter (null when the body does not need one); the body block starts
		/// empty, with blockFlags.
		/// </summary>
		public StateMachineEmitter(Scopes.EmitScope host, Emitters.EmitterBase emitter, Syntax.ExpressionNode returnType, ModifierFlags.ModifierFlags modifiers, MemberNames.CacheOptions name, App.Tree.LayoutNode.NodeFlags blockFlags)
			: base(host, returnType, modifiers | ModifierFlags.ModifierFlags.COMPILER_GENERATED, name, Signatures.MethodSignature.Empty, null)
		{
			this.emitter = emitter;
			Body = new Targets.AttributeTarget(host, Signatures.MethodSignature.Empty, name.GetLocation(), blockFlags);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override ILWriting.ILWriter CreateBuilder(ILGenerator generator, TreeBuilding.TreeBuilder tree)
		{
			ILWriting.ILWriter writer = default(ILWriting.ILWriter);
			writer = new ILWriting.ILWriter(this, generator, GetParameters(), tree);
			writer.Emitter = emitter;
			// A null emitter fails this type test, so neither a null nor any other emitter type
			// sets the flag.
			if (emitter is MethodBodyRewriting.MethodBodyEmitter)
			{
				writer.ApplyFlag(global::Flags.BitFlags.EmitFlag.UsesBodyEmitter, true);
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
