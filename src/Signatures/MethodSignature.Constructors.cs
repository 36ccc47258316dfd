/*
 * Constructors of a signature from its parameters and their (possibly still unresolved) types.
 */
using ModelTypes;
using SignatureParameters;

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
		/// Defines the parameters (names, modifiers, attributes) on the method's builder
		/// (DefineParameters, under the name the method's emitter calls).
		/// </summary>
		public void ApplyAttributes(Generated.Emit.IMethodData owner, System.Reflection.Emit.MethodBuilder builder)
		{
			DefineParameters((MemberContexts.VisitContext)owner, builder);
		}

		/// <summary>
		/// The same for a method or constructor builder of a generated type.
		/// </summary>
		public void DefineParametersOnBuilder(object owner, System.Reflection.MethodBase builder)
		{
			DefineParameters((MemberContexts.VisitContext)owner, builder);
		}
	}
}
