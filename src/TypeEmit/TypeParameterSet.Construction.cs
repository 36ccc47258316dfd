/*
 * Constructors of a type parameter list: empty, or with room for a known number of parameters.
 */
using System.Collections.Generic;
using TypeParameterDeclarations;

namespace TypeEmit
{
	public partial class TypeParameterSet
	{
		public TypeParameterSet()
		{
			parameters = new List<CallNode>();
		}

		public TypeParameterSet(int capacity)
		{
			parameters = new List<CallNode>(capacity);
		}
	}
}
