/*
 * TypeGroup's constructors: a group holding the given type expressions in order, unresolved, or
 * an empty one (for the kinds that derive from it); and
 * GetCount and qjc4Y3jOOPP, the Count property as a method.
 */
using System.Collections.Generic;
using Syntax;

namespace TypeArgumentLists
{
	public partial class TypeGroup
	{
		public TypeGroup(ExpressionNode[] types)
		{
			members = new List<ExpressionNode>(types);
		}

		protected TypeGroup() : this(new ExpressionNode[0])
		{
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
