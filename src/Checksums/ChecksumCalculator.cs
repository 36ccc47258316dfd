/*
 * Base of field declarations (source fields, constants, enum members and the fields the compiler
 * adds to generated types). It holds the declared type expression, the name, the attributes, the
 * initializer and, once defined, the FieldBuilder and the spec that member lookups find.
 * DefineMembers resolves the field's type; Define then defines the field on the declaring type
 * unless an override already did so.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;
using Context;
using ModelTypes;
using TypeInfo = ModelTypes.TypeInfo;
using MemberNames;
using Emit.Generated;
using ItemRegistry;
namespace Checksums
{
	public class ChecksumCalculator : MemberModel.CacheBackend
	{
		// The field spec member lookups find (a ValueHolder for constants).
		public ModelFields.CallbackHandle FieldSpec;

		public FieldBuilder uowkVyfRrC;

		// The initializer, null when the declaration has none.
		public ExpressionModel.Expression2 hPHkrQkWYt;

		// Further declarators of the same declaration (int a, b;), null when there is one.
		public List<KOXnEBKewMiGJULmyJa.Descriptor> ExtraDeclarators;

		protected readonly Syntax.ExpressionNode typeExpression;

		protected readonly CacheOptions memberName;

		protected readonly ItemCollection attributes;

		protected int state;

		private bool used;

		private bool available;

		public ChecksumCalculator(ProxyTypeBase owner, Syntax.ExpressionNode type, ModifierFlags.ModifierFlags modifiers, CacheOptions name, ItemCollection attributes)
		{
			ContainingType = owner;
			typeExpression = type;
			this.modifiers = modifiers;
			memberName = name;
			this.name = name.GetName();
			location = name.GetLocation();
			this.attributes = attributes;
		}

		protected FieldBuilder fieldBuilder
		{
			get { return uowkVyfRrC; }
			set { uowkVyfRrC = value; }
		}

		protected ModelFields.CallbackHandle spec
		{
			get { return FieldSpec; }
			set { FieldSpec = value; }
		}

		protected ExpressionModel.Expression2 initialValue
		{
			get { return hPHkrQkWYt; }
			set { hPHkrQkWYt = value; }
		}

		protected TypeInfo resolvedType
		{
			get { return LihWrgMHvn; }
			set { LihWrgMHvn = value; }
		}

		public ProxyTypeBase Container
		{
			get { return ContainingType; }
		}

		// The declared name as written.
		public string ynqkdDrjl4()
		{
			return name;
		}

		public CacheOptions GetDeclaredName()
		{
			return memberName;
		}

		public Syntax.ExpressionNode uNqWwtTFyI()
		{
			return typeExpression;
		}

		public ItemCollection YtjaM8i0P6B()
		{
			return attributes;
		}

		public string GetMemberName()
		{
			return name;
		}

		// The constant value converted to the field's type (ResolveMember, which constants and enum
		// members override); null when it does not convert.
		public Dynamic.Conversion.ValueNode E9iaqLqqj92(Data.Options.OptionSet options, Dynamic.Conversion.ValueNode value)
		{
			return ResolveMember(options, value);
		}

		// The constant value converted implicitly to the field's type; null when it does not convert.
		public virtual Dynamic.Conversion.ValueNode ResolveMember(Data.Options.OptionSet options, Dynamic.Conversion.ValueNode value)
		{
			return value.FindConversion(LihWrgMHvn);
		}

		public TypeInfo GetMemberType()
		{
			return LihWrgMHvn;
		}

		public TypeInfo GetReturnType()
		{
			return LihWrgMHvn;
		}

		public TypeInfo GetOwner()
		{
			return ContainingType.Parent;
		}

		public ModelFields.CallbackHandle GetSpec()
		{
			return FieldSpec;
		}

		public ExpressionModel.Expression2 GetInitializer()
		{
			return hPHkrQkWYt;
		}

		public void SetInitializer(ExpressionModel.Expression2 value)
		{
			hPHkrQkWYt = value;
		}

		public FieldInfo GetFieldInfo()
		{
			return uowkVyfRrC;
		}

		// The field's spec (what emitters and member lookups take), under the name generated code reads it by.
		public ModelFields.CallbackHandle LuJkl1YVWf()
		{
			return FieldSpec;
		}

		public FieldInfo GetField()
		{
			return uowkVyfRrC;
		}

		// The field spec member lookups and emitters use.
		public ModelFields.CallbackHandle GetFieldHandle()
		{
			return FieldSpec;
		}

		// A field has no accessor body of its own.
		public object GetImplementation()
		{
			return null;
		}

		public bool HasCustomAccessModifier()
		{
			return false;
		}

		public void MarkUsed()
		{
			used = true;
		}

		public void MarkUsed(Data.Options.OptionSet options, SourceLocation location)
		{
			used = true;
		}

		public bool IsStatic()
		{
			return (modifiers & ModifierFlags.ModifierFlags.STATIC) != 0;
		}

		// Static fields belong to no instance (the option set's closed state must match).
		public bool IsClosed()
		{
			return IsStatic();
		}

		public string MapName()
		{
			return name;
		}

		// A hoisted field of a state machine that may be handed out again.
		public bool IsAvailable()
		{
			return available;
		}

		public void SetAvailable(bool value)
		{
			available = value;
		}

		// Resolves the declared type once; false when the type expression does not name a type.
		public bool ResolveMemberType()
		{
			if (LihWrgMHvn == null && typeExpression != null)
			{
				LihWrgMHvn = typeExpression.Resolve(ContainingType, false);
			}
			return LihWrgMHvn != null;
		}

		// The type resolution a subclass may extend (a hoisted field maps its type through the
		// importer of its storey).
		protected virtual bool CanLoadHost()
		{
			return ResolveMemberType();
		}

		public virtual bool DefineMembers()
		{
			if (!CanLoadHost())
			{
				return false;
			}
			TypeInfo type = LihWrgMHvn;
			if (type.RequiresCheck())
			{
				Check(location, name, type, FindDiagnosticSink());
			}
			return true;
		}

		public override bool Define()
		{
			if (!DefineMembers())
			{
				return false;
			}
			if (uowkVyfRrC == null)
			{
				uowkVyfRrC = ContainingType.Builder.DefineField(name, LihWrgMHvn.TypeFromHandle(), GetFieldAttributes());
			}
			// The spec that accesses of the field emit and lookups find.
			if (FieldSpec == null)
			{
				FieldSpec = new ModelFields.CallbackHandle(ContainingType.kweelg6FpS(), this, LihWrgMHvn, uowkVyfRrC, modifiers);
				// Filed under the field's name, which lookups of the name find it by.
				FieldSpec.SetName(name);
				ContainingType.nXfeu6NeXF().U4y4lqZM1tn(FieldSpec);
			}
			return true;
		}

		protected FieldAttributes GetFieldAttributes()
		{
			FieldAttributes result = (modifiers & ModifierFlags.ModifierFlags.PUBLIC) != 0 ? FieldAttributes.Public : FieldAttributes.Private;
			ModifierFlags.ModifierFlags access = modifiers & ModifierFlags.ModifierFlags.AccessibilityMask;
			if (access == ModifierFlags.ModifierFlags.INTERNAL)
			{
				result = FieldAttributes.Assembly;
			}
			else if (access == ModifierFlags.ModifierFlags.PROTECTED)
			{
				result = FieldAttributes.Family;
			}
			else if (access == (ModifierFlags.ModifierFlags.PROTECTED | ModifierFlags.ModifierFlags.INTERNAL))
			{
				result = FieldAttributes.FamORAssem;
			}
			if ((modifiers & ModifierFlags.ModifierFlags.STATIC) != 0)
			{
				result |= FieldAttributes.Static;
			}
			if ((modifiers & ModifierFlags.ModifierFlags.READONLY) != 0)
			{
				result |= FieldAttributes.InitOnly;
			}
			return result;
		}

		// Writes a constant's value into the field; plain fields have none.
		public virtual void ApplyConstantValue()
		{
		}

		// Runs once the declaring type has been emitted.
		public virtual void AfterEmit()
		{
		}

		public override System.AttributeTargets GetAttributeTargets()
		{
			return System.AttributeTargets.Field;
		}

		public override void WriteDefinition(EmitSupport.EmitContext attribute, ModelMethods.AttributeBuilderSource constructor, byte[] data, AttributeEmission.AttributeRegistry registry)
		{
			uowkVyfRrC.SetCustomAttribute((ConstructorInfo)constructor.GetConstructor(), data);
		}

		// Reports a variable or field declared with a type that cannot hold values (a static
		// class); the message is the type's name.
		public static void Check(SourceLocation location, string name, TypeInfo type, Sinks.DiagnosticSink sink)
		{
			if (type.IsAbstract() && type.IsSealed())
			{
				sink.Report(723, location, "{0}", type.ToDisplayString());
			}
		}

		/// <summary>
		/// A further declarator of the declaration (int a, b = 1;).
		/// </summary>
		public void xPAAADhlRP(KOXnEBKewMiGJULmyJa.Descriptor declarator)
		{
			if (ExtraDeclarators == null)
			{
				ExtraDeclarators = new List<KOXnEBKewMiGJULmyJa.Descriptor>(2);
			}
			ExtraDeclarators.Add(declarator);
		}
	}
}
