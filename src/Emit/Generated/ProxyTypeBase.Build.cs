/*
 * The steps that take a declared type into the emitted module, which the compile command runs in
 * this order over every type of the module: CreateContainer defines the TypeBuilder (nested in the
 * declaring type's, or named after its namespace; the name escaped for reflection),
 * DefineContainer resolves the base class and interfaces, sets them on the builder and lets the
 * kind define what it adds before the members, Define defines the members once (CanEmitMembers,
 * then the methods' builders and PrepareRecords), Emit writes the methods and the type-level
 * attributes and runs the declaration's checks, and CloseContainer creates the runtime type.
 */
using System.Reflection.Emit;
using ModelTypes;

namespace Emit.Generated
{
	public abstract partial class ProxyTypeBase
	{
		private bool membersDefined;
		private bool membersDefinedResult;

		public void CreateContainer(ModuleBuilder moduleBuilder)
		{
			string typeName = TypeNameEscaping.CommandLineEscaper.EscapeArgument(GetName());
			// A generic type's metadata name carries the number of its type parameters.
			if (typeParameters != null && typeParameters.Count > 0)
			{
				typeName += "`" + typeParameters.Count;
			}
			// The container the parser declared the type in: a type, or a namespace part.
			TypeContainers.ArrayType container = EnclosingContainer;
			ProxyTypeBase outer = container as ProxyTypeBase;
			if (outer != null && outer.Builder != null)
			{
				Builder = outer.Builder.DefineNestedType(typeName, GetTypeAttributes());
			}
			else
			{
				// A type declared in a namespace takes the namespace's name in front of its own.
				Hosting.BindingScope scope = container as Hosting.BindingScope;
				if (scope != null && !string.IsNullOrEmpty(scope.GetName()))
				{
					typeName = scope.GetName() + "." + typeName;
				}
				Builder = moduleBuilder.DefineType(typeName, GetTypeAttributes());
			}
			// The kind of declaration follows from the attribute target it declares.
			if (Kind == 0)
			{
				Kind = KindOf(GetAttributeTargets());
			}
			if (Parent == null)
			{
				Parent = CreateTypeInfo(Builder);
			}
			else if (Parent.GetSystemType() == null)
			{
				// The type made with the declaration (which its members may hold already) now
				// stands for the builder.
				Parent.SetMetaInfo(Builder);
			}
			// A nested type is a member of the type it is declared in, found by its name there.
			if (outer != null && outer.Builder != null)
			{
				outer.nXfeu6NeXF().U4y4lqZM1tn(Parent);
			}
			// The type parameters it declares become the builder's generic parameters.
			if (typeParameters != null && typeParameters.Count > 0)
			{
				typeParameters.Create(Parent, 0, this);
				typeParameters.BindGenericParameters(Builder.DefineGenericParameters(typeParameters.GetNames()));
			}
			// Lookups on the type read the declaration's own member table, which its members
			// join as they are defined.
			if (Parent.Bindings == null)
			{
				Parent.Bindings = nXfeu6NeXF();
			}
		}

		/// <summary>
		/// The type of the declaration; an enum's holds its underlying type, which
		/// EmitDefinitions stores.
		/// </summary>
		private TypeInfo CreateTypeInfo(System.Type builder)
		{
			TypeInfo type = Kind == MemberKinds.TypeKind.Enum ? new Wrappers.TargetHolder(this, builder) : new TypeInfo(this, Kind, default(FieldDescriptor.FieldTypeCode), builder);
			// Named as declared, with the number of its type parameters.
			type.SetName(GetName());
			type.SetArity(typeParameters == null ? 0 : typeParameters.Count);
			return type;
		}

		private static MemberKinds.TypeKind KindOf(System.AttributeTargets target)
		{
			switch (target)
			{
			case System.AttributeTargets.Struct:
				return MemberKinds.TypeKind.Struct;
			case System.AttributeTargets.Interface:
				return MemberKinds.TypeKind.Interface;
			case System.AttributeTargets.Enum:
				return MemberKinds.TypeKind.Enum;
			case System.AttributeTargets.Delegate:
				return MemberKinds.TypeKind.Delegate;
			default:
				return MemberKinds.TypeKind.Class;
			}
		}

		/// <summary>
		/// The base class (when the base list names one) and the interfaces; a kind with a fixed
		/// base sets Owner itself.
		/// </summary>
		public void DefineContainer()
		{
			Syntax.ExpressionNode baseClass;
			TypeInfo[] interfaces = GetInterfaces(out baseClass);
			if (baseClass != null)
			{
				TypeInfo resolved = baseClass.Resolve(this, false);
				if (resolved != null)
				{
					Owner = resolved;
				}
			}
			if (Owner != null && Kind != MemberKinds.TypeKind.Interface)
			{
				Builder.SetParent(Owner.GetSystemType());
				// The type's base, for conversions and lookups on it.
				Parent.Attach(Owner);
			}
			if (interfaces != null)
			{
				// A kind that makes its base list itself keeps it as the base types, where the
				// interface methods to implement are gathered from.
				if (ChildTypes == null)
				{
					ChildTypes = interfaces;
				}
				foreach (TypeInfo face in interfaces)
				{
					if (face != null && face.IsInterface())
					{
						Builder.AddInterfaceImplementation(face.GetSystemType());
						Parent.JmHaqcaPcqO(face);
					}
				}
			}
			EmitDefinitions();
		}

		public override bool Define()
		{
			if (membersDefined)
			{
				return membersDefinedResult;
			}
			membersDefined = true;
			membersDefinedResult = CanEmitMembers();
			foreach (MemberModel.CacheBackend member in childNodes)
			{
				MethodDeclarations.DescriptorBase method = member as MethodDeclarations.DescriptorBase;
				if (method != null && method.GetMethodBuilder() == null && !method.DefineBuilder())
				{
					membersDefinedResult = false;
				}
			}
			return membersDefinedResult && PrepareRecords();
		}

		public void Emit()
		{
			foreach (MemberModel.CacheBackend member in childNodes)
			{
				MethodDeclarations.DescriptorBase method = member as MethodDeclarations.DescriptorBase;
				if (method != null && method.GetMethodBuilder() != null)
				{
					method.EmitMethodBody();
				}
				AttributeModel.BindingOptions constructor = member as AttributeModel.BindingOptions;
				if (constructor != null && constructor.ConstructorBuilder != null)
				{
					constructor.EmitMethodBody();
				}
				// A constant's value is resolved and written into its field.
				Checksums.ChecksumCalculator field = member as Checksums.ChecksumCalculator;
				if (field != null && field.GetField() != null)
				{
					field.AfterEmit();
					field.ApplyConstantValue();
				}
				// A property's accessor is written with the methods.
				PropertyDeclarationBases.CodeLengthSet property = member as PropertyDeclarationBases.CodeLengthSet;
				if (property != null && property.Get != null && property.Get.GetMethodBuilder() != null)
				{
					property.Get.EmitMethodBody();
				}
			}
			CompleteBuild();
			ApplyMethodSettings();
			ValidateMembers();
			VerifyMembers();
		}

		public void CloseContainer()
		{
			if (Builder != null && !Builder.IsCreated())
			{
				Builder.CreateType();
			}
		}
	}
}
