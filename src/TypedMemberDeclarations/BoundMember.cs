/*
 * Checks a member declaration against the target its binder resolves to, reports coded
 * diagnostics, and can register the member with that target. Validate first checks the
 * declaration's sealed flag against this member's modifiers, then resolves the target once through
 * Binder. Only when resolution succeeds does it check the target's kind, choosing one warning or
 * error by the member's runtime type. CheckModifiers is a separate step that reports on readable
 * or writable targets. ResolvedTarget is shared state: TryResolve sets it, and Bind needs both it
 * and Binder to be set.
 */
using JrVrQUydXjRvuoBowYE = Scopes;

namespace TypedMemberDeclarations
{
	public abstract class BoundMember : MemberModel.CacheBackend
	{
		protected Syntax.ExpressionNode Binder;

		protected ModelTypes.TypeInfo ResolvedTarget;

		public Emit.Generated.ProxyTypeBase Declaration;

		[System.Runtime.CompilerServices.SpecialName]
		public ModelTypes.TypeInfo GetResolvedTarget()
		{
			return ResolvedTarget;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public Syntax.ExpressionNode GetBinder()
		{
			return Binder;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetBinder(Syntax.ExpressionNode a)
		{
			Binder = a;
		}

		public override bool Validate()
		{
			CheckOverridability();
			// With the base TryResolve, a second Validate call on the same instance throws,
			// because ResolvedTarget is already set.
			if (TryResolve())
			{
				CheckTypeKind();
				return true;
			}
			return false;
		}

		protected virtual void CheckOverridability()
		{
			// Error 549 is raised only when the declaration is sealed and this member is abstract
			// or virtual.
			if ((Declaration.GetModifiers() & ModifierFlags.ModifierFlags.SEALED) != 0
				&& (GetModifiers() & (ModifierFlags.ModifierFlags.ABSTRACT | ModifierFlags.ModifierFlags.VIRTUAL)) != 0)
			{
				GetDiagnostics().Error(549, GetLocation(), Messages.StringTable.Get(38440), FormatDetails(), Declaration.FormatDetails());
			}
		}

		protected virtual void CheckTypeKind()
		{
			// A complete target gets no diagnostic. Otherwise the target is tracked, and exactly
			// one diagnostic is chosen by the first matching type test below.
			if (IsComplete(GetResolvedTarget()))
			{
				return;
			}
			GetDiagnostics().Track(GetResolvedTarget());
			if (this is PropertyDeclarations.IdentifierNode)
			{
				GetDiagnostics().Warn(53, GetLocation(), Messages.StringTable.Get(38564) + GetResolvedTarget().FormatDetails() + Messages.StringTable.Get(38654) + FormatDetails() + Messages.StringTable.Get(29008));
			}
			else if (this is DSvpcJoWOVZRIasehkH.EmitHelper)
			{
				GetDiagnostics().Warn(54, GetLocation(), Messages.StringTable.Get(38730) + GetResolvedTarget().FormatDetails() + Messages.StringTable.Get(38832) + FormatDetails() + Messages.StringTable.Get(29008));
			}
			else if (this is Reflection.Descriptors.MemberDescriptor)
			{
				// ElementDescriptor is only tested for members that already matched
				// MemberDescriptor, so it gets warning 56 instead of 50.
				if (this is Metadata.Descriptors.ElementDescriptor)
				{
					GetDiagnostics().Warn(56, GetLocation(), Messages.StringTable.Get(38906) + GetResolvedTarget().FormatDetails() + Messages.StringTable.Get(38992) + FormatDetails() + Messages.StringTable.Get(29008));
				}
				else
				{
					GetDiagnostics().Warn(50, GetLocation(), Messages.StringTable.Get(38906) + GetResolvedTarget().FormatDetails() + Messages.StringTable.Get(39068) + FormatDetails() + Messages.StringTable.Get(29008));
				}
			}
			else if (this is EventDeclarations.AttributeMarker)
			{
				// AttributeMarker is the only case here that raises an error rather than a
				// warning.
				GetDiagnostics().Error(7025, GetLocation(), Messages.StringTable.Get(39140), GetResolvedTarget().FormatDetails(), FormatDetails());
			}
			else
			{
				GetDiagnostics().Warn(52, GetLocation(), Messages.StringTable.Get(39304) + GetResolvedTarget().FormatDetails() + Messages.StringTable.Get(39388) + FormatDetails() + Messages.StringTable.Get(29008));
			}
		}

		protected void CheckModifiers()
		{
			// A target that is neither writable nor readable gets no report.
			if (!GetResolvedTarget().IsWritable() && !GetResolvedTarget().IsReadable())
			{
				return;
			}
			// The declaration-kind tests come before the readability test, so 4012 or 4013 take
			// precedence over 610.
			if (Declaration is JrVrQUydXjRvuoBowYE.EmitScope)
			{
				GetDiagnostics().Report(4012, GetLocation(), Messages.StringTable.Get(39458), GetResolvedTarget().FormatDetails());
				return;
			}
			if (Declaration is Navigation.NodeView)
			{
				GetDiagnostics().Report(4013, GetLocation(), Messages.StringTable.Get(39646), GetResolvedTarget().FormatDetails());
				return;
			}
			if (!GetResolvedTarget().IsReadable())
			{
				GetDiagnostics().Report(610, GetLocation(), Messages.StringTable.Get(40086), GetResolvedTarget().FormatDetails());
				return;
			}
			// Abstract or extern members are exempt. So are identifier nodes without AutoProperty,
			// and non-static members of a ref declaration. Any other case reaching the end gets
			// 8345.
			if ((GetModifiers() & (ModifierFlags.ModifierFlags.ABSTRACT | ModifierFlags.ModifierFlags.EXTERN)) != 0)
			{
				return;
			}
			if ((GetModifiers() & ModifierFlags.ModifierFlags.AutoProperty) == 0 && this is PropertyDeclarations.IdentifierNode)
			{
				return;
			}
			if ((GetModifiers() & ModifierFlags.ModifierFlags.STATIC) == 0 && (Declaration.GetModifiers() & ModifierFlags.ModifierFlags.REF) != 0)
			{
				return;
			}
			GetDiagnostics().Report(8345, GetLocation(), Messages.StringTable.Get(39870), GetResolvedTarget().FormatDetails());
		}

		protected virtual bool RunChecks()
		{
			// Returns true whatever PerformChecks does.
			PerformChecks();
			return true;
		}

		public override string Describe()
		{
			// Joins the declaration's description, a fixed separator string and this member's
			// access.
			return Declaration.Describe() + Messages.StringTable.Get(25006) + GetAccess().ToDisplayString();
		}

		public virtual void Bind()
		{
			// Does nothing until resolution has succeeded and a binder has been set.
			if (ResolvedTarget != null && Binder != null)
			{
				ResolvedTarget.Attach(this, Binder.GetKey());
			}
		}

		protected virtual bool TryResolve()
		{
			if (ResolvedTarget != null)
			{
				throw new Configuration.ConfigurationException(Messages.StringTable.Get(40172));
			}
			// Binder must already be set here. A null result marks failure, so Validate returns
			// false and skips CheckTypeKind.
			ResolvedTarget = Binder.Resolve(this, false);
			return ResolvedTarget != null;
		}

		internal static bool AlwaysTrue()
		{
			return true;
		}

		internal static bool AlwaysFalse()
		{
			return false;
		}

		// The checks RunChecks runs: those on the member's resolved type (CheckModifiers).
		protected void PerformChecks()
		{
			CheckModifiers();
		}

		// The member's own name, as Describe puts it after its declaration's.
		protected MemberNames.CacheOptions GetAccess()
		{
			return new MemberNames.CacheOptions(name, location);
		}
	}
}
