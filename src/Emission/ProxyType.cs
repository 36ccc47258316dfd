/*
 * Builds an enumeration type. It resolves the declared underlying type, falls back to Int32 when
 * none is given or the given one is not integral, records it once on the parent TargetHolder, and
 * emits the special instance field typed to it. Members are checked against the reserved field
 * name and then receive implicit values in declaration order, each derived from its predecessor,
 * before being defined. Unsigned 16-, 32- and 64-bit underlying types draw a warning.
 * EmitDefinitions must run before anything calls GetWrappedMember, since the target is only set
 * there.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using App.Visitors;
using CodeWrapping;
using Context;
using Data.Options;
using ILWriting;
using Emit.Generated;
using Messages;
using EnumMemberDeclarations;
using ConstantFields;
using Syntax;
using ExpressionModel;
using Wrappers;
using EnumLiterals;
using TypeInfo = ModelTypes.TypeInfo;
using FieldTypeCode = FieldDescriptor.FieldTypeCode;

namespace Emission
{
	public class ProxyType : ProxyTypeBase
	{
		/// <summary>
		/// Loaded once in the static constructor and used both as the emitted special field's name
		/// and as a member name that is rejected.
		/// </summary>
		public static readonly string ProxyFieldName;

		private readonly ExpressionNode resolver;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override AttributeTargets GetAttributeTargets()
		{
			return AttributeTargets.Enum;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ExpressionNode GetMemberResolver()
		{
			return resolver;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override TypeAttributes GetTypeAttributes()
		{
			return base.GetTypeAttributes() | TypeAttributes.Class | TypeAttributes.Sealed;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public TypeInfo GetWrappedMember()
		{
			return ((TargetHolder)(object)Parent).GetTarget();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Accept(NodeVisitor visitor)
		{
			visitor.Visit(this);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ValidateField(ProxyBuilder field)
		{
			if (field.GetMemberName() == ProxyFieldName)
			{
				// A member that clashes with the reserved name is reported and never added, so it
				// gets no value and no field.
				Report().ErrorFormat(76, field.GetLocation(), StringTable.GetString(100632), ProxyFieldName);
				return;
			}
			AddMember(field);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ReportDiagnostic(SourceLocation location)
		{
			Report().Error(1008, location, StringTable.GetString(100750));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void EmitDefinitions()
		{
			TypeInfo target;
			if (resolver != null)
			{
				target = resolver.Resolve(this, false);
				// A resolved type outside the eight integral codes is reported at the expression's
				// location and replaced by Int32 below.
				if (!TargetHolder.IsIndirect(target))
				{
					ReportDiagnostic(resolver.GetExpressionLocation());
					target = null;
				}
			}
			else
			{
				target = null;
			}
			if (target == null)
			{
				target = GetModule().GetBuiltinTypes().Int32Type;
			}
			((TargetHolder)(object)Parent).SetTarget(target);
			// Must follow SetTarget, because GetWrappedMember reads the target just stored and
			// SetTarget throws if called a second time.
			Builder.DefineField(ProxyFieldName, GetWrappedMember().GetSystemType(), FieldAttributes.Public | FieldAttributes.SpecialName | FieldAttributes.RTSpecialName);
			UpdateBaseType();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override bool CanEmitMembers()
		{
			// Members are walked in declaration order so each implicit value can read its already
			// defined predecessor. For example, with A, B = 5, C: A gets the fallback value, B
			// keeps 5, and C gets Increment applied to B's resolved value.
			for (int i = 0; i < GetMembers().Count; i++)
			{
				ProxyBuilder member = (ProxyBuilder)(object)GetMembers()[i];
				if (member.GetInitializer() == null)
				{
					member.SetInitializer(new ProxyEnumerator(member, i == 0 ? null : (ProxyBuilder)(object)GetMembers()[i - 1]));
				}
				// The result of DefineMembers is not checked, so one member's failure does not
				// stop the rest from being defined.
				member.DefineMembers();
			}
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool CanOverride()
		{
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override TypeInfo[] GetInterfaces(out ExpressionNode baseResolver)
		{
			// Sets the base type to the built-in Enum type and requests no other base types.
			Owner = GetModule().GetBuiltinTypes().EnumType;
			baseResolver = null;
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override bool ValidateMembers()
		{
			if (!base.ValidateMembers())
			{
				return false;
			}
			// Byte is not listed, so only the wider unsigned underlying types draw the warning.
			switch (GetWrappedMember().TypeCode())
			{
			case FieldTypeCode.UShort:
			case FieldTypeCode.UInt:
			case FieldTypeCode.ULong:
				Report().Warning(3009, 1, GetLocation(), StringTable.GetString(30624), GetName(), GetWrappedMember().MapName());
				break;
			}
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static ProxyType()
		{
			ProxyFieldName = StringTable.GetString(100886);
		}

		/// <summary>
		/// Initializer for members declared without one. It only computes a value, so the iteration
		/// and emit overrides throw NotSupportedException.
		/// </summary>
		private sealed class ProxyEnumerator : Expression2
		{
			private readonly ProxyBuilder previous;

			private readonly ProxyBuilder current;

			[MethodImpl(MethodImplOptions.NoInlining)]
			public ProxyEnumerator(ProxyBuilder current, ProxyBuilder previous)
			{
				this.current = current;
				this.previous = previous;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public override bool HasNext()
			{
				return false;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public override Expression2 VisitCallSite(OptionSet options)
			{
				throw new NotSupportedException(StringTable.GetString(86532));
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			protected override Expression2 ComputeNext(OptionSet options)
			{
				// The first member has no predecessor and takes the fallback value for the enum
				// type.
				if (previous == null)
				{
					return CallEmitter.WrapValue(current.Container.GetCurrentType(), GetExpressionLocation());
				}
				CompositeNode value = (object)((ValueHolder)(object)previous.GetSpec()).Resolve(options) as CompositeNode;
				Expression2 result;
				try
				{
					result = value.Increment();
				}
				catch (OverflowException)
				{
					// If Increment throws OverflowException, the error names the member and the
					// underlying type, and the member still gets the fallback value so compilation
					// continues.
					options.GetSiblingCursor().ErrorWithArgs(543, current.GetLocation(), StringTable.GetString(100904), current.GetName(), ((ProxyType)(object)current.Container).GetWrappedMember().MapName());
					result = CallEmitter.WrapValue(current.Container.GetCurrentType(), current.GetLocation());
				}
				return result;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public override void SetCurrent(ILWriter writer)
			{
				throw new NotSupportedException(StringTable.GetString(86532));
			}
		}

		/// <summary>
		/// An enum declared in owner: the underlying type as written (null when none was), modifiers,
		/// name and attributes.
		/// </summary>
		public ProxyType(TypeContainers.ArrayType owner, ExpressionNode underlyingType, ModifierFlags.ModifierFlags modifiers, MemberNames.CacheOptions name, ItemRegistry.ItemCollection attributes)
			: base(owner, modifiers, name, attributes)
		{
			resolver = underlyingType;
		}
	}
}
