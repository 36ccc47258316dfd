/*
 * Builds a byte image of annotation arguments in a growable array. Each Write method appends at
 * position, calling Grow first when the array would overflow. ToArray copies out exactly the
 * written bytes, together with the list of outside assemblies noted along the way. WriteField,
 * WriteProperty and WriteMembers combine the primitives: a 16-bit count, a one-byte member tag, a
 * type signature from WriteTypeSignature, a length-prefixed name, and then the value, which the
 * ValueNode writes back into this same writer. Enum and outside type names go through
 * WriteTypeReference, the only place assemblies are recorded.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using Dynamic.Conversion;
using ModelProperties;
using TypeAnalysis;
using FieldTypeCode = FieldDescriptor.FieldTypeCode;

namespace Serialization
{
	public sealed partial class BinaryBufferWriter
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		static BinaryBufferWriter()
		{
			ModuleStartup.Initializer.EnsureInitialized();
			// Prologue is four bytes: the first is 1 and the rest stay at zero from the array
			// allocation. Nothing in this class writes it into the buffer.
			BinaryBufferWriter.Prologue = new byte[4];
			BinaryBufferWriter.Prologue[0] = 1;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void WriteBoolean(bool value)
		{
			this.WriteByte(value ? (byte)1 : (byte)0);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void WriteByte(byte value)
		{
			// A single byte only needs room when position has reached the end, because position
			// never goes past the array length.
			if (this.position == this.buffer.Length)
			{
				this.Grow(1);
			}
			this.buffer[this.position++] = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void WriteSByte(sbyte value)
		{
			this.WriteByte((byte)value);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void WriteInt16(short value)
		{
			if (this.position + 2 > this.buffer.Length)
			{
				this.Grow(2);
			}
			// The low byte goes first (little-endian), so 0x1234 is stored as 34 12. Each cast to
			// byte keeps only the low eight bits of the shifted value.
			this.buffer[this.position++] = (byte)value;
			this.buffer[this.position++] = (byte)(value >> 8);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void WriteUInt16(ushort value)
		{
			this.WriteInt16((short)value);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void WriteInt32(int value)
		{
			if (this.position + 4 > this.buffer.Length)
			{
				this.Grow(4);
			}
			// Same little-endian order: 0x12345678 becomes 78 56 34 12.
			this.buffer[this.position++] = (byte)value;
			this.buffer[this.position++] = (byte)(value >> 8);
			this.buffer[this.position++] = (byte)(value >> 16);
			this.buffer[this.position++] = (byte)(value >> 24);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void WriteUInt32(uint value)
		{
			this.WriteInt32((int)value);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void WriteInt64(long value)
		{
			if (this.position + 8 > this.buffer.Length)
			{
				this.Grow(8);
			}
			this.buffer[this.position++] = (byte)value;
			this.buffer[this.position++] = (byte)(value >> 8);
			this.buffer[this.position++] = (byte)(value >> 16);
			this.buffer[this.position++] = (byte)(value >> 24);
			this.buffer[this.position++] = (byte)(value >> 32);
			this.buffer[this.position++] = (byte)(value >> 40);
			this.buffer[this.position++] = (byte)(value >> 48);
			this.buffer[this.position++] = (byte)(value >> 56);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void WriteUInt64(ulong value)
		{
			this.WriteInt64((long)value);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void WriteSingle(float value)
		{
			// The float's bits come from Numerics.FloatConverter and are then written like any
			// Int32.
			this.WriteInt32(Numerics.FloatConverter.ToInt32Bits(value));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void WriteDouble(double value)
		{
			this.WriteInt64(BitConverter.DoubleToInt64Bits(value));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void WriteString(string value)
		{
			// Null is encoded as the single byte 0xFF with no body. This differs from an empty
			// string, which is a single 0 length byte.
			if (value == null)
			{
				this.WriteByte(byte.MaxValue);
				return;
			}
			byte[] bytes = System.Text.Encoding.UTF8.GetBytes(value);
			// The prefix counts UTF-8 bytes, not characters, so "é" gives a length of 2.
			this.WriteCompressedLength(bytes.Length);
			if (this.position + bytes.Length > this.buffer.Length)
			{
				// Grow always makes room for at least position + count + 2 bytes, so the block
				// copy below fits.
				this.Grow(bytes.Length);
			}
			Buffer.BlockCopy(bytes, 0, this.buffer, this.position, bytes.Length);
			this.position += bytes.Length;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public BinaryBufferWriter.ElementType WriteTypeSignature(ModelTypes.TypeInfo type)
		{
			// Each known primitive code writes one tag byte and returns Direct. Only Boxed returns
			// Boxed, even though it shares Object's tag, so callers tell the two apart from the
			// result rather than from the bytes.
			FieldTypeCode typeCode = type.TypeCode();
			switch (typeCode)
			{
			case FieldTypeCode.Boolean:
				this.WriteByte(2);
				return BinaryBufferWriter.ElementType.Direct;
			case FieldTypeCode.Byte:
				this.WriteByte(5);
				return BinaryBufferWriter.ElementType.Direct;
			case FieldTypeCode.SByte:
				this.WriteByte(4);
				return BinaryBufferWriter.ElementType.Direct;
			case FieldTypeCode.Char:
				this.WriteByte(3);
				return BinaryBufferWriter.ElementType.Direct;
			case FieldTypeCode.Int16:
				this.WriteByte(6);
				return BinaryBufferWriter.ElementType.Direct;
			case FieldTypeCode.UInt16:
				this.WriteByte(7);
				return BinaryBufferWriter.ElementType.Direct;
			case FieldTypeCode.Int32:
				this.WriteByte(8);
				return BinaryBufferWriter.ElementType.Direct;
			case FieldTypeCode.UInt32:
				this.WriteByte(9);
				return BinaryBufferWriter.ElementType.Direct;
			case FieldTypeCode.Int64:
				this.WriteByte(10);
				return BinaryBufferWriter.ElementType.Direct;
			case FieldTypeCode.UInt64:
				this.WriteByte(11);
				return BinaryBufferWriter.ElementType.Direct;
			case FieldTypeCode.Single:
				this.WriteByte(12);
				return BinaryBufferWriter.ElementType.Direct;
			case FieldTypeCode.Double:
				this.WriteByte(13);
				return BinaryBufferWriter.ElementType.Direct;
			case FieldTypeCode.Object:
				this.WriteByte(81);
				return BinaryBufferWriter.ElementType.Direct;
			case FieldTypeCode.Boxed:
				this.WriteByte(81);
				return BinaryBufferWriter.ElementType.Boxed;
			case FieldTypeCode.String:
				this.WriteByte(14);
				return BinaryBufferWriter.ElementType.Direct;
			case FieldTypeCode.Type:
				this.WriteByte(80);
				return BinaryBufferWriter.ElementType.Direct;
			default:
				break;
			}
			// An array writes its tag and then recurses on the element type from
			// TypeHelpers.ResolveTarget. The returned kind is the element's, so an array of Boxed
			// reports Boxed.
			if (type.IsArray())
			{
				this.WriteByte(29);
				return this.WriteTypeSignature(TypeHelpers.ResolveTarget(type));
			}
			// An enum writes a tag followed by its type name. Any other type falls through, writes
			// nothing at all, and is reported as Direct.
			if (type.Kind == MemberKinds.TypeKind.Enum)
			{
				this.WriteByte(85);
				this.WriteTypeReference(type);
			}
			return BinaryBufferWriter.ElementType.Direct;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void WriteTypeReference(ModelTypes.TypeInfo typeInfo)
		{
			Type type = typeInfo.GetRuntimeType();
			// A type from an outside scope is written by assembly-qualified name and its assembly
			// is recorded for ToArray. The list is created on first use and may hold the same
			// assembly more than once. Other types are written by FullName only.
			if (typeInfo.GetScope().IsExternal())
			{
				if (this.assemblies == null)
				{
					this.assemblies = new List<Assembly>();
				}
				this.assemblies.Add(type.Assembly);
				this.WriteString(type.AssemblyQualifiedName);
				return;
			}
			this.WriteString(type.FullName);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void WriteAssemblyName(TypeContainers.ArrayType type)
		{
			this.WriteString(type.GetName());
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void WriteProperty(PropertyDefinition member, ValueNode value)
		{
			// The leading 16-bit 1 is a count of named entries, in the same slot where
			// WriteMembers writes its count. The value node then appends its own bytes to this
			// writer.
			this.WriteUInt16(1);
			this.WriteByte(84);
			this.WriteTypeSignature(member.GetOwner());
			this.WriteString(member.Suffix());
			value.WriteValue(null, this, member.GetOwner(), member.GetOwner());
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void WriteField(ModelFields.CallbackHandle handle, ValueNode value)
		{
			this.WriteUInt16(1);
			this.WriteByte(83);
			this.WriteTypeSignature(handle.GetOwner());
			this.WriteString(handle.Suffix());
			value.WriteValue(null, this, handle.GetOwner(), handle.GetOwner());
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void WriteMembers<TMember>(TMember[] members, ValueNode[] values) where TMember : ModelMembers.ArrayNode, CustomAttributeSources.ICustomAttributeSource
		{
			// members and values are parallel arrays: values[i] is written for members[i], so
			// values must be at least as long. A kind other than Field or Property throws partway
			// through, leaving that entry's earlier bytes in the buffer.
			this.WriteUInt16((ushort)members.Length);
			for (int i = 0; i < members.Length; i++)
			{
				TMember member = members[i];
				if (member.Kind == MemberKinds.TypeKind.Field)
				{
					this.WriteByte(83);
				}
				else
				{
					if (member.Kind != MemberKinds.TypeKind.Property)
					{
						throw new NotImplementedException(member.Kind.ToString());
					}
					this.WriteByte(84);
				}
				this.WriteTypeSignature(member.GetOwner());
				this.WriteString(member.Suffix());
				values[i].WriteValue(null, this, member.GetOwner(), member.GetOwner());
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void WriteNull()
		{
			// Writes a zero count in the slot WriteField and WriteMembers use, so no named entries
			// follow.
			this.WriteUInt16(0);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void Grow(int count)
		{
			// The new size is four times the written length, or the needed size plus two spare
			// bytes if that is larger. Position 10 with count 4 gives max(40, 16) = 40, and
			// position 0 with count 5 gives 7.
			int num = Math.Max(this.position * 4, this.position + count + 2);
			Array.Resize<byte>(ref this.buffer, num);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void WriteCompressedLength(int length)
		{
			// Below 128, the length fits in one byte with the top bit clear. Below 16384, it takes
			// two bytes, high part first with the top bit set: 300 gives 128 | 1 = 0x81, then 300
			// & 0xFF = 0x2C. Larger lengths take four bytes, high part first with the top two bits set.
			if (length < 128)
			{
				this.WriteByte((byte)length);
				return;
			}
			if (length < 16384)
			{
				this.WriteByte((byte)(128 | length >> 8));
				this.WriteByte((byte)length);
				return;
			}
			this.WriteByte((byte)(192 | length >> 24));
			this.WriteByte((byte)(length >> 16));
			this.WriteByte((byte)(length >> 8));
			this.WriteByte((byte)length);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public byte[] ToArray(out List<Assembly> referencedAssemblies)
		{
			// Only the first position bytes are copied, so spare capacity from Grow is dropped.
			// The assembly list is handed out as is and is null when no outside type was written.
			byte[] array = new byte[this.position];
			Array.Copy(this.buffer, array, this.position);
			referencedAssemblies = this.assemblies;
			return array;
		}

		private byte[] buffer;

		private int position;

		private List<Assembly> assemblies;

		public static readonly byte[] Prologue;
	}
}
