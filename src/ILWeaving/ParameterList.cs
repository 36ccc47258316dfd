/*
 * A parameter list made by the compiler for a member it looks up (the builder methods a state
 * machine calls): the parameters' kinds and types, and whether the last takes a params array.
 */
using ModelTypes;
using SignatureParameters;
namespace ILWeaving
{
	internal class ParameterList : ParameterLists.ContextHandle
	{
		private readonly bool hasParams;

		public ParameterList(TypeReference[] parameters, TypeInfo[] types, bool hasParams) : base(parameters, types)
		{
			this.hasParams = hasParams;
		}
	}
}
