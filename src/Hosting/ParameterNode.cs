/*
 * A use of a parameter of a body as a value: slot Index of its host's signature. Loading reads
 * the argument, which sits one slot later when the method has an instance.
 */
using System.Reflection.Emit;
using Context;
using Data.Options;
using DQt3pIdq8jZQtE08W4t;
namespace Hosting
{
	public class ParameterNode : Trees2.Expression2
	{
		public readonly EmitterHost Host;

		public readonly int Index;

		public ParameterNode(EmitterHost host, int index, SourceLocation location)
		{
			Host = host;
			Index = index;
			this.location = location;
		}

		// A resolved reference to the same parameter at another place.
		public Trees2.Expression2 Bind(OptionSet options, SourceLocation location)
		{
			return new ParameterNode(Host, Index, location).Resolve(options);
		}

		public override Trees2.Expression2 Resolve(OptionSet options)
		{
			if (Type == null && Host.Signature != null)
			{
				Type = Host.Signature.GetTypes()[Index];
			}
			return this;
		}

		public override void Emit(ILWriter writer)
		{
			bool isStatic = (writer.GetMethod().GetModifiers() & ModifierFlags.ModifierFlags.STATIC) != 0;
			writer.GetGenerator().Emit(OpCodes.Ldarg, (short)(isStatic ? Index : Index + 1));
		}
	}
}
