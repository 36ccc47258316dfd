/*
 * Shared by the integer and char constant nodes: converts a constant's value to the type code
 * of a target type with C# cast semantics (checked casts throw OverflowException) and builds the
 * constant node of the target type through ValueNode.CreateTypedNode. Targets that are not
 * numeric or char give null.
 */
using System;
using Context;
using ModelTypes;
using Dynamic.Conversion;

namespace Constants
{
	internal static class NumericConversion
	{
		public static ValueNode FromInt64(long v, bool chk, TypeInfo target, SourceLocation location)
		{
			object converted;
			switch (target.TypeCode())
			{
				case FieldDescriptor.FieldTypeCode.SByte: converted = chk ? checked((sbyte)v) : unchecked((sbyte)v); break;
				case FieldDescriptor.FieldTypeCode.Byte: converted = chk ? checked((byte)v) : unchecked((byte)v); break;
				case FieldDescriptor.FieldTypeCode.Int16: converted = chk ? checked((short)v) : unchecked((short)v); break;
				case FieldDescriptor.FieldTypeCode.UInt16: converted = chk ? checked((ushort)v) : unchecked((ushort)v); break;
				case FieldDescriptor.FieldTypeCode.Int32: converted = chk ? checked((int)v) : unchecked((int)v); break;
				case FieldDescriptor.FieldTypeCode.UInt32: converted = chk ? checked((uint)v) : unchecked((uint)v); break;
				case FieldDescriptor.FieldTypeCode.Int64: converted = v; break;
				case FieldDescriptor.FieldTypeCode.UInt64: converted = chk ? checked((ulong)v) : unchecked((ulong)v); break;
				case FieldDescriptor.FieldTypeCode.Char: converted = chk ? checked((char)v) : unchecked((char)v); break;
				case FieldDescriptor.FieldTypeCode.Single: converted = (float)v; break;
				case FieldDescriptor.FieldTypeCode.Double: converted = (double)v; break;
				case FieldDescriptor.FieldTypeCode.Decimal: converted = (decimal)v; break;
				default: return null;
			}
			return ValueNode.CreateTypedNode(target, converted, location);
		}

		// A value that fits a long converts as one: the integer casts keep the same low bits.
		// Only a larger value differs: checked integer targets overflow, and the unsigned and
		// floating targets read it as unsigned.
		public static ValueNode FromUInt64(ulong v, bool chk, TypeInfo target, SourceLocation location)
		{
			object converted;
			switch (target.TypeCode())
			{
				case FieldDescriptor.FieldTypeCode.UInt64: converted = v; break;
				case FieldDescriptor.FieldTypeCode.Single: converted = (float)v; break;
				case FieldDescriptor.FieldTypeCode.Double: converted = (double)v; break;
				case FieldDescriptor.FieldTypeCode.Decimal: converted = (decimal)v; break;
				default:
					if (chk && v > long.MaxValue)
					{
						throw new OverflowException();
					}
					return FromInt64(unchecked((long)v), chk, target, location);
			}
			return ValueNode.CreateTypedNode(target, converted, location);
		}
	}
}
