/*
 * TypeGroup's constructor: a group holding the given type expressions in order, unresolved; and
 * GetCount and qjc4Y3jOOPP, the Count property as a method.
 */
using System.Collections.Generic;
using Syntax;

namespace CodeModel2
{
	public partial class TypeGroup
	{
		public TypeGroup(ExpressionNode[] types)
		{
			members = new List<ExpressionNode>(types);
		}

		public int GetCount()
		{
			return Count;
		}

		public int qjc4Y3jOOPP()
		{
			return Count;
		}
	}
}
