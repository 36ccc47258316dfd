/*
 * Defines one member of an enumeration. Its constant value is converted to the enum's underlying
 * type and checked to be integral or an enum; when either step fails, the member gets a fallback
 * value, and a failed check also reports a diagnostic. The member is then emitted as a public
 * static literal field and registered in the container's member cache. The container is always
 * cast to ProxyType, whose underlying type must already be set before conversion or definition.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using ExpressionModel;
using App.Visitors;
using CodeWrapping;
using Data.Options;
using Dynamic.Conversion;
using DynamicEmit;
using Emission;
using MemberContexts;
using ConstantFields;
using Typing;
using EnumLiterals;
using TypeInfo = ModelTypes.TypeInfo;
using FieldTypeCode = FieldDescriptor.FieldTypeCode;

namespace EnumMemberDeclarations
{
	public class ProxyBuilder : ProxyTypeEmitter
	{
		public ProxyBuilder(ProxyType owner, MemberNames.CacheOptions name, ItemRegistry.ItemCollection attributes)
			: base(owner, new Rewriting.PassthroughNode(owner.Parent, name.GetLocation()), ModifierFlags.ModifierFlags.PUBLIC, name, attributes)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static bool IsSupportedType(object type)
		{
			switch (((TypeInfo)type).TypeCode())
			{
			default:
				return ((TypeInfo)type).IsEnum();
			case FieldTypeCode.Byte:
			case FieldTypeCode.SByte:
			case FieldTypeCode.Char:
			case FieldTypeCode.Short:
			case FieldTypeCode.UShort:
			case FieldTypeCode.Int:
			case FieldTypeCode.UInt:
			case FieldTypeCode.Long:
			case FieldTypeCode.ULong:
				return true;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override ValueNode ResolveMember(OptionSet options, ValueNode value)
		{
			// Unwraps an earlier CompositeNode so that conversion works on the bare value rather
			// than on the enum-typed wrapper.
			if ((object)value is CompositeNode)
			{
				value = ((CompositeNode)(object)value).Child;
			}
			ProxyType container = (ProxyType)(object)Container;
			TypeInfo wrapped = container.GetWrappedMember();
			if (value != null)
			{
				// A conversion that yields null falls through to the fallback below without this
				// method reporting anything.
				value = value.GetOrCreateConversion(options, wrapped);
				if (value != null && !IsSupportedType(value.Type))
				{
					container.ReportDiagnostic(GetLocation());
					value = null;
				}
			}
			if (value == null)
			{
				value = CallEmitter.WrapValue(wrapped, GetLocation());
			}
			// The result is always rewrapped with the member's enum type, so callers get an
			// enum-typed constant whichever path was taken.
			return new CompositeNode(value, GetMemberType());
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool DefineMembers()
		{
			if (!ResolveMemberType())
			{
				return false;
			}
			Type type = GetMemberType().GetSystemType();
			// The wrapper exposes the enum's underlying type through UnderlyingSystemType, so the
			// literal field is typed as the enum while pointing to the integral type.
			type = new UnderlyingTypeWrapper(type, ((ProxyType)(object)Container).GetWrappedMember().GetSystemType());
			fieldBuilder = Container.Builder.DefineField(GetMemberName(), type, FieldAttributes.Public | FieldAttributes.Static | FieldAttributes.Literal);
			spec = new ValueHolder(Container.GetCurrentType(), this, GetMemberType(), fieldBuilder, GetModifiers(), initialValue);
			Container.GetMemberCache().Register(spec);
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Accept(NodeVisitor visitor)
		{
			visitor.Visit(this);
		}

		private class UnderlyingTypeWrapper : TypeDelegator
		{
			private Type underlyingType;

			[MethodImpl(MethodImplOptions.NoInlining)]
			public UnderlyingTypeWrapper(Type type, Type underlyingType) : base(type)
			{
				this.underlyingType = underlyingType;
			}

			public override Type UnderlyingSystemType
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return underlyingType;
				}
			}
		}

		private class DefaultResolver : TypedNode
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			public override TypeInfo Resolve(VisitContext context, bool silent)
			{
				Type = context.GetDocumentRange();
				State = EmitState.Type;
				return Type;
			}
		}

		/// <summary>
		/// The member's value as written (= value), which resolves in the member's context.
		/// </summary>
		public void SetInitialValue(Naming.NamedReference value)
		{
			SetInitializer(value);
		}
	}
}
