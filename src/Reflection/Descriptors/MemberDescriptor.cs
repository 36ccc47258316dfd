/*
 * Describes a member backed by a method signature and an attribute target. The signature object
 * held in resolver does most of the work: it supplies the entries, the base calling convention,
 * the signature text, attribute application and validation visits. It is also handed out as the
 * context handle. Overrides call the base implementation and then add signature-specific steps.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using MemberDeclarations;
using VarianceAndAddressFlags;
using ParameterLists;
using Targets;
using CustomAttributeSources;

namespace Reflection.Descriptors;

public abstract class MemberDescriptor : AttributeSpec, IAttributeSource, ICustomAttributeSource
{
	/// <summary>
	/// Read by nearly every method here, so it must be set before any of them is called.
	/// </summary>
	protected Signatures.MethodSignature resolver;

	protected AttributeTarget binder;

	protected ModelMethods.AttributeBuilderSource info;

	[MethodImpl(MethodImplOptions.NoInlining)]
	[SpecialName]
	public override EmitFlags GetMemberKind()
	{
		return EmitFlags.Rename;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	[SpecialName]
	public ModelTypes.TypeInfo[] ResolveEntries()
	{
		return resolver.GetEntries();
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	[SpecialName]
	public Signatures.MethodSignature GetResolver()
	{
		return resolver;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	[SpecialName]
	ContextHandle IAttributeSource.GetContext()
	{
		return resolver;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	[SpecialName]
	public AttributeTarget GetBinder()
	{
		return binder;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	[SpecialName]
	public void SetBinder(AttributeTarget value)
	{
		binder = value;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	[SpecialName]
	public CallingConventions GetCallingConvention()
	{
		CallingConventions value = resolver.GetCallingConvention();
		// An instance member that is not global gets HasThis added to the signature's convention;
		// a static or global member keeps the convention unchanged.
		if (!isGlobal && (GetModifiers() & ModifierFlags.ModifierFlags.STATIC) == 0)
		{
			value |= CallingConventions.HasThis;
		}
		return value;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	protected override bool IsMatch(ModelMembers.ArrayNode returnType)
	{
		bool flag = base.IsMatch(returnType);
		// The base check always runs first, but its result counts only when the types are
		// compatible; otherwise the mismatch is reported and false is returned.
		if (IsCompatible(this, returnType))
		{
			return flag;
		}
		ReportMismatch(this, returnType);
		return false;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	protected override bool CanAccess()
	{
		// Signature accessibility is checked before the base rules, so an inaccessible signature
		// fails without consulting the base.
		if (!IsAccessible(resolver))
		{
			return false;
		}
		return base.CanAccess();
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	[SpecialName]
	public override string GetDisplayName()
	{
		return Messages.StringTable.Get(77686);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public override void Detach()
	{
		// Compiler-generated members skip emitting parameter types, but base Detach runs in both
		// cases.
		if ((GetModifiers() & ModifierFlags.ModifierFlags.COMPILER_GENERATED) == 0)
		{
			resolver.EmitParameterTypes(this);
		}
		base.Detach();
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public override bool IsSameKind(MemberModel.CacheBackend kind)
	{
		// Matching another MemberDescriptor also sets the Merged flag as a side effect; a
		// SignatureDescriptor matches without setting it.
		if (kind is MemberDescriptor)
		{
			kindFlags |= MemberModel.CacheBackend.KindFlags.Merged;
			return true;
		}
		if (kind is SignatureDescriptor)
		{
			return true;
		}
		return base.IsSameKind(kind);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public override string Describe()
	{
		string text = base.Describe();
		// For example, with two generic arguments a separator and "2" are appended before the
		// signature text.
		if (GetGenericArguments().Count > 0)
		{
			text = text + Messages.StringTable.Get(130752) + GetGenericArguments().Count.ToString();
		}
		return text + resolver.ToSignatureString();
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public override void Register()
	{
		base.Register();
		resolver.ApplyAttributes(this);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	[SpecialName]
	public ModelMethods.AttributeBuilderSource GetInfo()
	{
		return info;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	protected override bool Validate()
	{
		if (!base.Validate())
		{
			return false;
		}
		// The error and warning are logged without stopping validation; only a base failure makes
		// this return false.
		if (resolver.IsInvalid())
		{
			GetLog().Error(3000, 1, GetSourceLocation(), Messages.StringTable.Get(141074));
		}
		if (declaringType != null && !declaringType.IsResolved())
		{
			GetLog().Warning(3002, 1, GetSourceLocation(), Messages.StringTable.Get(73760), GetFullName());
		}
		resolver.VisitAll(this);
		return true;
	}
}
