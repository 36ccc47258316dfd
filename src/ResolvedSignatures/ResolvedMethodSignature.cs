/*
 * A parameter list made from its parameters, their resolved types and whether it ends in an
 * arglist: an accessor's signature rebuilt from another (a setter's, with its value parameter
 * added).
 */
using ModelTypes;
using SignatureParameters;

namespace ResolvedSignatures
{
	public class ResolvedMethodSignature : Signatures.MethodSignature
	{
		public ResolvedMethodSignature(TypeReference[] parameters, TypeInfo[] types, bool hasArglist) : base(parameters, types)
		{
			this.hasArglist = hasArglist;
		}
	}
}
