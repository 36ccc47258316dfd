/*
 * Constructors of a signature from its parameters and their (possibly still unresolved) types.
 */
using Descriptors2;
using t2KvS81kgVPyGwF8pFO;

namespace Signatures
{
	public partial class MethodSignature
	{
		public MethodSignature(TypeReference[] parameters, TypeInfo[] types) : base(parameters, types)
		{
		}

		/// <summary>
		/// An empty list.
		/// </summary>
		public MethodSignature() : base(null, TypeInfo.EmptyArray)
		{
		}

		/// <summary>
		/// Parameters whose types are resolved later (TryBindModifiers).
		/// </summary>
		public MethodSignature(TypeReference[] parameters) : base(parameters, null)
		{
		}

		public MethodSignature(TypeReference[] parameters, bool hasArglist) : base(parameters, null)
		{
			this.hasArglist = hasArglist;
		}

		/// <summary>
		/// Defines the parameters (names, modifiers, attributes) on the method's builder.
		/// </summary>
		public void ApplyAttributes(Generated.Emit.IMethodData owner, System.Reflection.Emit.MethodBuilder builder)
		{
			for (int i = 0; i < GetCount(); i++)
			{
				this[i].DefineParameter(builder, null, i + 1, null);
			}
		}

		/// <summary>
		/// The same for a method or constructor builder of a generated type.
		/// </summary>
		public void DVH49PioloY(object owner, System.Reflection.MethodBase builder)
		{
			System.Reflection.Emit.MethodBuilder mb = builder as System.Reflection.Emit.MethodBuilder;
			System.Reflection.Emit.ConstructorBuilder cb = builder as System.Reflection.Emit.ConstructorBuilder;
			for (int i = 0; i < GetCount(); i++)
			{
				this[i].DefineParameter(mb, cb, i + 1, null);
			}
		}
	}
}
