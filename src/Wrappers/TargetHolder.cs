/*
 * Holds an enumeration's underlying type, which can be set only once, and decides which type codes
 * may serve as an underlying type.
 */
using System.Runtime.CompilerServices;
using Configuration;
using ModelTypes;
using Messages;
using FieldTypeCode = FieldDescriptor.FieldTypeCode;

namespace Wrappers
{
	internal class TargetHolder : TypeInfo
	{
		private TypeInfo target;

		public TargetHolder()
		{
		}

		/// <summary>
		/// The type of an enum declaration, over its builder.
		/// </summary>
		public TargetHolder(TypeDefinitions.FieldSource source, System.Type type)
			: base(source, MemberKinds.TypeKind.Enum, default(FieldTypeCode), type)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public TypeInfo GetTarget()
		{
			return target;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetTarget(TypeInfo value)
		{
			// A second call throws ConfigurationException, even if it passes the same value.
			if (target != null)
			{
				throw new ConfigurationException(StringTable.GetString(101074));
			}
			target = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static TypeInfo GetTargetOf(object type)
		{
			return ((TargetHolder)((TypeInfo)type).GetGenericDefinition()).GetTarget();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool IsIndirect(object type)
		{
			// Only the eight integral codes qualify; Char and every other code return false.
			switch (((TypeInfo)type).TypeCode())
			{
			case FieldTypeCode.Byte:
			case FieldTypeCode.SByte:
			case FieldTypeCode.Short:
			case FieldTypeCode.UShort:
			case FieldTypeCode.Int:
			case FieldTypeCode.UInt:
			case FieldTypeCode.Long:
			case FieldTypeCode.ULong:
				return true;
			default:
				return false;
			}
		}
	}
}
