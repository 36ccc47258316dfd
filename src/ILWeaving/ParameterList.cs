/*
 * A parameter list made by the compiler for a member it looks up (the builder methods a state
 * machine calls): the parameters' kinds and types, and whether the last takes a params array.
 */
using Descriptors2;
using t2KvS81kgVPyGwF8pFO;
namespace ILWeaving
{
	internal class ParameterList : QaTqLB1EvvyuDneDeVP.ContextHandle
	{
		private readonly bool hasParams;

		public ParameterList(TypeReference[] parameters, TypeInfo[] types, bool hasParams) : base(parameters, types)
		{
			this.hasParams = hasParams;
		}
	}
}
