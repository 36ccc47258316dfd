/*
 * The predefined types of the compilation as the expression pipeline reads them
 * (OptionSet.GetSelection()): the core types of ModuleCompilation.CoreTypes plus the built-in value types
 * the literal and conversion nodes are typed with, the null and pointer types, the release
 * (disposable) type, and the operator tables binary operators are bound against.
 */
using ModelTypes;

namespace Pipeline.Stages
{
	public class PipelineStage : ModuleCompilation.CoreTypes
	{
		public TypeInfo Boolean;
		public TypeInfo Char;
		public TypeInfo SByte;
		public TypeInfo Byte;
		public TypeInfo Short;
		public TypeInfo UShort;
		public TypeInfo UInt;
		public TypeInfo Long;
		public TypeInfo ULong;
		public TypeInfo Float;
		public TypeInfo Double;
		public TypeInfo Decimal;
		public TypeInfo String;
		public TypeInfo NullType;
		public TypeInfo DefaultPointerType;
		public TypeInfo Current;
		public TypeInfo StageNodeB;
		public TypeInfo StageNodeD;
		public TypeInfo StageNodeE;
		public TypeInfo StageNodeF;
		public TypeInfo StageNodeG;
		public TypeInfo StageNodeH;
		public TypeInfo StageNodeI;
		public TypeInfo StageNodeL;
		public TypeInfo StageNodeM;
		public TypeInfo StageNodeU;
		public TypeInfo StageNodeAe;
		public FieldDescriptor ReleaseType;
		public TypeInfo[] StageElementsA;
		public TypeInfo[] AllStageNodes;
		public ExpressionRewriting.BinaryExpression.MemberEntry[] UserDefinedOperators;
		public ExpressionRewriting.BinaryExpression.MemberEntry[] PredefinedOperators;

		/// <summary>
		/// The core types' Int32 and Object under the names the pipeline reads them by.
		/// </summary>
		public TypeInfo Int
		{
			get { return Int32; }
			set { Int32 = value; }
		}

		public TypeInfo ObjectType
		{
			get { return Object; }
			set { Object = value; }
		}
	}
}
