/*
 * Turns one reflected Type into an indented, C#-like declaration: a header with attributes,
 * visibility, kind, name, base list and constraints, then a body grouped into constructors,
 * methods, operators, properties, fields, events and nested types. WriteType drives the whole
 * pass. The Write* helpers each emit one member. FormatType and its naming helpers turn types into
 * display names relative to the type being written, and IsVisible decides which members appear.
 * All output goes through one shared IndentedTextWriter, so nested types are written by new
 * instances over the same stream at the current indent. Every literal piece of text comes from
 * Messages.StringTable.
 */
using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Collections;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using Microsoft.CSharp;
using ReflectionComparers;
using TypeDump;

namespace TypeDump
{
	internal partial class TypeDeclarationWriter
	{
		/// <summary>
		/// When set, reflection queries add BindingFlags.DeclaredOnly and interface lists drop
		/// those the base type already implements, so inherited members are left out.
		/// </summary>
		private bool declaredOnly;

		/// <summary>
		/// When set, IsVisible accepts every member except static constructors, and hideObsolete is
		/// no longer consulted.
		/// </summary>
		private bool showPrivate;

		/// <summary>
		/// Takes effect only while showPrivate is false; members marked Obsolete are then filtered
		/// out.
		/// </summary>
		private bool hideObsolete;

		/// <summary>
		/// Shared with every nested-type writer created in WriteType, so its Indent level carries
		/// the nesting depth; each WriteType call must leave Indent as it found it.
		/// </summary>
		private IndentedTextWriter writer;

		/// <summary>
		/// The type being written; FormatType also compares other types' namespaces against this
		/// one to decide how much of a name to print.
		/// </summary>
		private Type type;

		/// <summary>
		/// Writes the declaration in one pass: the header, the opening entry and Indent++, each
		/// member group, then Indent-- and the closing entry. Delegates and enums return early with
		/// shorter forms: the enum path undoes the indent it raised, and the delegate path never
		/// raises it. Each member group resets firstInGroup, so a blank line comes before a group
		/// only if at least one of its members is visible; empty groups print nothing.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void WriteType()
		{
			this.WriteTypeAttributes();
			this.writer.Write(GetTypeVisibility(this.type));
			// Delegates are classes too, so they are excluded here and get no sealed or abstract
			// entry, even though delegate types are sealed.
			if (this.type.IsClass && !this.type.IsSubclassOf(typeof(MulticastDelegate)))
			{
				if (this.type.IsSealed)
				{
					// A type that is both sealed and abstract is how a static class appears in
					// metadata, so that combination gets its own entry instead of the sealed one.
					this.writer.Write(this.type.IsAbstract ? Messages.StringTable.Get(40226) : Messages.StringTable.Get(40208));
				}
				else if (this.type.IsAbstract)
				{
					this.writer.Write(Messages.StringTable.Get(40244));
				}
			}
			this.writer.Write(Messages.StringTable.Get(514));
			this.writer.Write(GetTypeKind(this.type));
			this.writer.Write(Messages.StringTable.Get(514));
			// Interfaces are sorted once here and used only for the base list; with declaredOnly,
			// ones the base type already implements are removed.
			Type[] interfaces = (Type[])MemberComparer.SortMemberInfos(GetOwnInterfaces(this.type, this.declaredOnly));
			Type baseType = this.type.BaseType;
			// A delegate is printed as one signature line, built from the return type and
			// parameters of the method looked up by a string-table name, followed by its generic
			// constraints and no body.
			if (this.type.IsSubclassOf(typeof(MulticastDelegate)))
			{
				MethodInfo invokeMethod = this.type.GetMethod(Messages.StringTable.Get(40266));
				this.writer.Write(this.FormatType(invokeMethod.ReturnType));
				this.writer.Write(Messages.StringTable.Get(514));
				this.writer.Write(this.GetTypeName(this.type));
				this.writer.Write(Messages.StringTable.Get(40282));
				this.WriteParameters(invokeMethod.GetParameters());
				this.writer.Write(Messages.StringTable.Get(560));
				this.WriteGenericConstraints(this.type.GetGenericArguments());
				this.writer.WriteLine(Messages.StringTable.Get(40290));
				return;
			}
			this.writer.Write(this.GetTypeName(this.type));
			// Object and ValueType are implicit bases, so they are never listed; an enum's base is
			// Enum, which the enum check below excludes separately.
			bool hasBaseType = baseType != null && baseType != typeof(object) && baseType != typeof(ValueType);
			// Enums skip the base list entirely. The base type always comes before interfaces, and
			// the first flag keeps the separator from leading the list.
			if ((hasBaseType || interfaces.Length != 0) && !this.type.IsEnum)
			{
				bool first = true;
				this.writer.Write(Messages.StringTable.Get(40296));
				if (hasBaseType)
				{
					this.writer.Write(this.FormatType(baseType));
					first = false;
				}
				foreach (Type interfaceType in interfaces)
				{
					if (!first)
					{
						this.writer.Write(Messages.StringTable.Get(526));
					}
					first = false;
					this.writer.Write(this.FormatType(interfaceType));
				}
			}
			if (this.type.IsEnum)
			{
				Type underlyingType = Enum.GetUnderlyingType(this.type);
				// The underlying type is shown only when it differs from int, the default for an
				// enum.
				if (underlyingType != typeof(int))
				{
					this.writer.Write(Messages.StringTable.Get(40306), this.FormatType(underlyingType));
				}
			}
			this.WriteGenericConstraints(this.type.GetGenericArguments());
			this.writer.WriteLine(Messages.StringTable.Get(40322));
			this.writer.Indent++;
			if (this.type.IsEnum)
			{
				bool first = true;
				// Only static public fields are taken; these are the enum's named values, and the
				// instance field that holds the value is excluded. Each separator is written with
				// WriteLine before the next value, so values land one per line and no separator
				// follows the last one.
				FieldInfo[] values = this.type.GetFields(BindingFlags.Static | BindingFlags.Public);
				for (int i = 0; i < values.Length; i++)
				{
					if (!first)
					{
						this.writer.WriteLine(Messages.StringTable.Get(40330));
					}
					first = false;
					this.writer.Write(values[i].Name);
				}
				// Ends the last value's line, then lowers the indent before the closing entry to
				// match the Indent++ above.
				this.writer.WriteLine();
				this.writer.Indent--;
				this.writer.WriteLine(Messages.StringTable.Get(40336));
				return;
			}
			bool firstInGroup = true;
			ConstructorInfo[] constructors = this.type.GetConstructors(this.GetBindingFlags());
			for (int j = 0; j < constructors.Length; j++)
			{
				ConstructorInfo constructor = constructors[j];
				if (!this.IsVisible(constructor))
				{
					continue;
				}
				if (firstInGroup)
				{
					this.writer.WriteLine();
				}
				firstInGroup = false;
				this.WriteConstructor(constructor);
				this.writer.WriteLine();
			}
			firstInGroup = true;
			// Ordinary methods are sorted by MemberComparer. Special-name methods, such as
			// property and event accessors and operators, are skipped here and handled by their
			// own groups.
			MethodBase[] sortedMethods = MemberComparer.SortMethods(this.type.GetMethods(this.GetBindingFlags()));
			for (int k = 0; k < sortedMethods.Length; k++)
			{
				MethodInfo method = (MethodInfo)sortedMethods[k];
				if (!this.IsVisible(method) || (method.Attributes & MethodAttributes.SpecialName) != 0)
				{
					continue;
				}
				if (firstInGroup)
				{
					this.writer.WriteLine();
				}
				firstInGroup = false;
				this.WriteMethod(method);
				this.writer.WriteLine();
			}
			firstInGroup = true;
			// Operators come from a second, unsorted GetMethods call. They need both the
			// SpecialName flag and the string-table name prefix, which keeps out accessors that
			// are also special-name.
			MethodInfo[] methods = this.type.GetMethods(this.GetBindingFlags());
			for (int l = 0; l < methods.Length; l++)
			{
				MethodInfo method = methods[l];
				if (!this.IsVisible(method) || (method.Attributes & MethodAttributes.SpecialName) == 0 || !method.Name.StartsWith(Messages.StringTable.Get(40342)))
				{
					continue;
				}
				if (firstInGroup)
				{
					this.writer.WriteLine();
				}
				firstInGroup = false;
				this.WriteOperator(method);
				this.writer.WriteLine();
			}
			firstInGroup = true;
			PropertyInfo[] properties = MemberComparer.SortProperties(this.type.GetProperties(this.GetBindingFlags()));
			for (int m = 0; m < properties.Length; m++)
			{
				PropertyInfo property = properties[m];
				// A property is shown if either accessor would be shown on its own, so a public
				// getter with a private setter still appears.
				bool visible = (property.CanRead && this.IsVisible(property.GetGetMethod(true))) || (property.CanWrite && this.IsVisible(property.GetSetMethod(true)));
				if (!visible)
				{
					continue;
				}
				if (firstInGroup)
				{
					this.writer.WriteLine();
				}
				firstInGroup = false;
				this.WriteProperty(property);
				this.writer.WriteLine();
			}
			firstInGroup = true;
			FieldInfo[] fields = this.type.GetFields(this.GetBindingFlags());
			for (int n = 0; n < fields.Length; n++)
			{
				FieldInfo field = fields[n];
				if (!this.IsVisible(field))
				{
					continue;
				}
				if (firstInGroup)
				{
					this.writer.WriteLine();
				}
				firstInGroup = false;
				this.WriteField(field);
				this.writer.WriteLine();
			}
			firstInGroup = true;
			EventInfo[] events = MemberComparer.SortEvents(this.type.GetEvents(this.GetBindingFlags()));
			for (int p = 0; p < events.Length; p++)
			{
				EventInfo eventInfo = events[p];
				// An event's visibility is decided by its add accessor alone.
				if (!this.IsVisible(eventInfo.GetAddMethod(true)))
				{
					continue;
				}
				if (firstInGroup)
				{
					this.writer.WriteLine();
				}
				firstInGroup = false;
				this.WriteEvent(eventInfo);
				this.writer.WriteLine();
			}
			firstInGroup = true;
			MemberInfo[] nestedTypes = MemberComparer.SortMemberInfos(this.type.GetNestedTypes(this.GetBindingFlags()));
			for (int q = 0; q < nestedTypes.Length; q++)
			{
				Type nestedType = (Type)nestedTypes[q];
				if (!this.IsVisible(nestedType))
				{
					continue;
				}
				if (firstInGroup)
				{
					this.writer.WriteLine();
				}
				firstInGroup = false;
				// Nested types are written by a fresh instance with the same settings over the
				// same writer. No WriteLine follows, because the nested WriteType ends its own
				// closing line.
				new TypeDeclarationWriter(nestedType, this.writer, this.declaredOnly, this.showPrivate, this.hideObsolete).WriteType();
			}
			// Restores the indent raised after the header, so the caller's next output lines up
			// with this declaration.
			this.writer.Indent--;
			this.writer.WriteLine(Messages.StringTable.Get(40336));
		}

		/// <summary>
		/// Combines public and non-public, instance and static lookups. Even without DeclaredOnly,
		/// reflection omits inherited private members and inherited statics, since FlattenHierarchy
		/// is not set.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private BindingFlags GetBindingFlags()
		{
			BindingFlags bindingFlags = BindingFlags.Public | BindingFlags.NonPublic;
			if (this.declaredOnly)
			{
				bindingFlags |= BindingFlags.DeclaredOnly;
			}
			return bindingFlags | BindingFlags.Instance | BindingFlags.Static;
		}

		/// <summary>
		/// Emits one line per recognised attribute before the declaration. Flags and Obsolete are
		/// looked up with inheritance enabled, and no other attributes are ever shown.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void WriteTypeAttributes()
		{
			if (this.type.IsSerializable)
			{
				this.writer.WriteLine(Messages.StringTable.Get(40352));
			}
			if (this.type.IsDefined(typeof(FlagsAttribute), true))
			{
				this.writer.WriteLine(Messages.StringTable.Get(40384));
			}
			if (this.type.IsDefined(typeof(ObsoleteAttribute), true))
			{
				this.writer.WriteLine(Messages.StringTable.Get(40402));
			}
		}

		/// <summary>
		/// Writes a one-line event declaration whose access modifier comes from the add accessor,
		/// the same accessor WriteType uses to decide visibility.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void WriteEvent(EventInfo eventInfo)
		{
			MethodInfo addMethod = eventInfo.GetAddMethod(true);
			this.writer.Write(GetAccessModifier(addMethod));
			this.writer.Write(Messages.StringTable.Get(40426));
			this.writer.Write(this.FormatType(eventInfo.EventHandlerType));
			this.writer.Write(Messages.StringTable.Get(514));
			this.writer.Write(eventInfo.Name);
			this.writer.Write(Messages.StringTable.Get(40290));
		}

		/// <summary>
		/// The constructor is named after the declaring type with its generic arity suffix removed.
		/// Only an access modifier is written; static constructors never reach here because
		/// IsVisible rejects them.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void WriteConstructor(ConstructorInfo constructor)
		{
			this.writer.Write(GetAccessModifier(constructor));
			this.writer.Write(StripGenericArity(this.type.Name));
			this.writer.Write(Messages.StringTable.Get(40282));
			this.WriteParameters(constructor.GetParameters());
			this.writer.Write(Messages.StringTable.Get(40442));
		}

		/// <summary>
		/// Writes a property with a body that lists each accessor passing IsVisible. Indexers print
		/// their index parameters between string-table entries in place of the property name.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void WriteProperty(PropertyInfo property)
		{
			ParameterInfo[] indexParameters = property.GetIndexParameters();
			MethodBase getter = property.GetGetMethod(true);
			MethodBase setter = property.GetSetMethod(true);
			// Starts from the getter, or from the setter when there is no getter; this accessor
			// supplies the access and method modifiers for the whole property.
			MethodBase accessor = getter != null ? getter : setter;
			// When the two accessors differ in access, the more accessible one drives the header,
			// tested in the order public, family-or-assembly, then assembly or family. Example: a
			// public getter with a private setter picks the getter, and the setter line below gets
			// its own private entry. If no test matches, the getter chosen above stays.
			if (property.CanRead && property.CanWrite && (getter.Attributes & MethodAttributes.MemberAccessMask) != (setter.Attributes & MethodAttributes.MemberAccessMask))
			{
				if (getter.IsPublic)
				{
					accessor = getter;
				}
				else if (setter.IsPublic)
				{
					accessor = setter;
				}
				else if (getter.IsFamilyOrAssembly)
				{
					accessor = getter;
				}
				else if (setter.IsFamilyOrAssembly)
				{
					accessor = setter;
				}
				else if (getter.IsAssembly || getter.IsFamily)
				{
					accessor = getter;
				}
				else if (setter.IsAssembly || setter.IsFamily)
				{
					accessor = setter;
				}
			}
			this.writer.Write(GetAccessModifier(accessor));
			this.writer.Write(GetMethodModifiers(accessor));
			this.writer.Write(this.FormatType(property.PropertyType));
			this.writer.Write(Messages.StringTable.Get(514));
			if (indexParameters.Length != 0)
			{
				this.writer.Write(Messages.StringTable.Get(40450));
				this.WriteParameters(indexParameters);
				this.writer.Write(Messages.StringTable.Get(40466));
			}
			else
			{
				this.writer.Write(property.Name);
			}
			this.writer.WriteLine(Messages.StringTable.Get(40322));
			this.writer.Indent++;
			if (getter != null && this.IsVisible(getter))
			{
				// An accessor repeats an access modifier only when it differs from the one already
				// written in the header.
				if ((getter.Attributes & MethodAttributes.MemberAccessMask) != (accessor.Attributes & MethodAttributes.MemberAccessMask))
				{
					this.writer.Write(GetAccessModifier(getter));
				}
				this.writer.WriteLine(Messages.StringTable.Get(40472));
			}
			if (setter != null && this.IsVisible(setter))
			{
				if ((setter.Attributes & MethodAttributes.MemberAccessMask) != (accessor.Attributes & MethodAttributes.MemberAccessMask))
				{
					this.writer.Write(GetAccessModifier(setter));
				}
				this.writer.WriteLine(Messages.StringTable.Get(40484));
			}
			this.writer.Indent--;
			// Uses Write rather than WriteLine so the caller's WriteLine ends the closing line, as
			// with every other member writer.
			this.writer.Write(Messages.StringTable.Get(40336));
		}

		/// <summary>
		/// Explicit interface implementations are written without access or method modifiers; every
		/// other method gets both. Method-level generic arguments follow the name, and their
		/// constraints follow the parameter list.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void WriteMethod(MethodInfo method)
		{
			if (!this.IsExplicitImplementation(method))
			{
				this.writer.Write(GetAccessModifier(method));
				this.writer.Write(GetMethodModifiers(method));
			}
			this.writer.Write(this.FormatType(method.ReturnType));
			this.writer.Write(Messages.StringTable.Get(514));
			this.writer.Write(method.Name);
			this.writer.Write(this.FormatGenericArguments(method.GetGenericArguments()));
			this.writer.Write(Messages.StringTable.Get(40282));
			this.WriteParameters(method.GetParameters());
			this.writer.Write(Messages.StringTable.Get(560));
			this.WriteGenericConstraints(method.GetGenericArguments());
			this.writer.Write(Messages.StringTable.Get(40290));
		}

		/// <summary>
		/// The two conversion-operator names from the table are written with the first three
		/// characters of the method name dropped and the rest lowercased, placed before the return
		/// type. All other operators put the return type first and map the name to a symbol through
		/// GetOperatorSymbol.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void WriteOperator(MethodInfo method)
		{
			this.writer.Write(GetAccessModifier(method));
			this.writer.Write(GetMethodModifiers(method));
			if (method.Name == Messages.StringTable.Get(40496) || method.Name == Messages.StringTable.Get(40522))
			{
				this.writer.Write(method.Name.Substring(3).ToLower());
				this.writer.Write(Messages.StringTable.Get(40548));
				this.writer.Write(this.FormatType(method.ReturnType));
			}
			else
			{
				this.writer.Write(this.FormatType(method.ReturnType));
				this.writer.Write(Messages.StringTable.Get(40548));
				this.writer.Write(this.GetOperatorSymbol(method.Name));
			}
			this.writer.Write(Messages.StringTable.Get(40282));
			this.WriteParameters(method.GetParameters());
			this.writer.Write(Messages.StringTable.Get(40442));
		}

		/// <summary>
		/// Writes parameters in declaration order, with the 526 separator entry between them and
		/// none after the last; an empty array writes nothing.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void WriteParameters(ParameterInfo[] parameters)
		{
			for (int i = 0; i < parameters.Length; i++)
			{
				ParameterInfo parameterInfo = parameters[i];
				// By-ref parameters get one prefix when IsOut is set and another otherwise. The
				// element type is printed, so FormatType does not add a by-ref prefix a second
				// time.
				if (parameterInfo.ParameterType.IsByRef)
				{
					this.writer.Write(parameterInfo.IsOut ? Messages.StringTable.Get(40584) : Messages.StringTable.Get(40572));
					this.writer.Write(this.FormatType(parameterInfo.ParameterType.GetElementType()));
				}
				else
				{
					// Only non-by-ref parameters are checked for ParamArrayAttribute, which marks
					// a params array.
					if (parameterInfo.IsDefined(typeof(ParamArrayAttribute), false))
					{
						this.writer.Write(Messages.StringTable.Get(40596));
					}
					this.writer.Write(this.FormatType(parameterInfo.ParameterType));
				}
				this.writer.Write(Messages.StringTable.Get(514));
				this.writer.Write(parameterInfo.Name);
				if (i + 1 < parameters.Length)
				{
					this.writer.Write(Messages.StringTable.Get(526));
				}
			}
		}

		/// <summary>
		/// Writes field access from separate exact checks for public, family, private and assembly,
		/// so a field with family-and-assembly or family-or-assembly access gets no access entry.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void WriteField(FieldInfo field)
		{
			if (field.IsPublic)
			{
				this.writer.Write(Messages.StringTable.Get(40614));
			}
			if (field.IsFamily)
			{
				this.writer.Write(Messages.StringTable.Get(40632));
			}
			if (field.IsPrivate)
			{
				this.writer.Write(Messages.StringTable.Get(40656));
			}
			if (field.IsAssembly)
			{
				this.writer.Write(Messages.StringTable.Get(40676));
			}
			// Constants are also static in metadata, so the else-if keeps the static entry from
			// being written alongside the constant one.
			if (field.IsLiteral)
			{
				this.writer.Write(Messages.StringTable.Get(40698));
			}
			else if (field.IsStatic)
			{
				this.writer.Write(Messages.StringTable.Get(40714));
			}
			if (field.IsInitOnly)
			{
				this.writer.Write(Messages.StringTable.Get(40732));
			}
			this.writer.Write(this.FormatType(field.FieldType));
			this.writer.Write(Messages.StringTable.Get(514));
			this.writer.Write(field.Name);
			if (field.IsLiteral)
			{
				// A constant's value is read with GetValue, and the instance argument is ignored
				// for static fields. Chars and strings are written through their own format
				// entries; other values use their default string form.
				object value = field.GetValue(this);
				this.writer.Write(Messages.StringTable.Get(2462));
				if (value is char)
				{
					this.writer.Write(Messages.StringTable.Get(40754), value);
				}
				else if (value is string)
				{
					this.writer.Write(Messages.StringTable.Get(40768), value);
				}
				else
				{
					this.writer.Write(field.GetValue(this));
				}
			}
			this.writer.Write(Messages.StringTable.Get(40290));
		}

		/// <summary>
		/// Takes object but casts it to MethodBase, so any other argument throws
		/// InvalidCastException. Interface members get an empty string; an access level not matched
		/// here yields null, which TextWriter.Write prints as nothing.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static string GetAccessModifier(object member)
		{
			MethodBase method = (MethodBase)member;
			if (method.DeclaringType.IsInterface)
			{
				return "";
			}
			if (method.IsPublic)
			{
				return Messages.StringTable.Get(40614);
			}
			if (method.IsFamily)
			{
				return Messages.StringTable.Get(40632);
			}
			if (method.IsPrivate)
			{
				return Messages.StringTable.Get(40656);
			}
			if (method.IsAssembly)
			{
				return Messages.StringTable.Get(40676);
			}
			return null;
		}

		/// <summary>
		/// Returns at most one modifier. Static wins over everything. Virtual-and-final methods,
		/// such as sealed overrides and implicit interface implementations, get none, as do
		/// non-virtual instance methods and interface members. Final without virtual gets entry
		/// 40782. Abstract, new-slot virtual and reused-slot virtual methods each get their own
		/// entry.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static string GetMethodModifiers(object member)
		{
			MethodBase method = (MethodBase)member;
			if (method.IsStatic)
			{
				return Messages.StringTable.Get(40714);
			}
			if (method.IsFinal)
			{
				if (method.IsVirtual)
				{
					return null;
				}
				return Messages.StringTable.Get(40782);
			}
			if (!method.IsVirtual)
			{
				return null;
			}
			if (method.DeclaringType.IsInterface)
			{
				return null;
			}
			if (method.IsAbstract)
			{
				return Messages.StringTable.Get(40800);
			}
			if ((method.Attributes & MethodAttributes.NewSlot) != 0)
			{
				return Messages.StringTable.Get(40844);
			}
			return Messages.StringTable.Get(40822);
		}

		/// <summary>
		/// Order matters: enums are tested before IsValueType and delegates before plain classes,
		/// because each would otherwise match the broader test. Anything unmatched falls back to
		/// the class entry.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static string GetTypeKind(Type t)
		{
			if (t.IsEnum)
			{
				return Messages.StringTable.Get(40864);
			}
			if (t.IsClass)
			{
				if (t.IsSubclassOf(typeof(MulticastDelegate)))
				{
					return Messages.StringTable.Get(40876);
				}
				return Messages.StringTable.Get(40896);
			}
			if (t.IsInterface)
			{
				return Messages.StringTable.Get(40910);
			}
			if (t.IsValueType)
			{
				return Messages.StringTable.Get(40932);
			}
			return Messages.StringTable.Get(40896);
		}

		/// <summary>
		/// Maps the visibility bits to one of three entries. Public and nested public share one,
		/// the nested family variants share another, and every other level, including top-level
		/// non-public and nested private or assembly, gets the third.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static string GetTypeVisibility(Type t)
		{
			switch (t.Attributes & TypeAttributes.VisibilityMask)
			{
			case TypeAttributes.Public:
			case TypeAttributes.NestedPublic:
				return Messages.StringTable.Get(498);
			case TypeAttributes.NestedFamily:
			case TypeAttributes.NestedFamANDAssem:
			case TypeAttributes.NestedFamORAssem:
				return Messages.StringTable.Get(40948);
			default:
				return Messages.StringTable.Get(40970);
			}
		}

		/// <summary>
		/// Returns an empty string when there are no arguments, so non-generic names pass through
		/// unchanged. Otherwise it formats each argument with FormatType between opening and
		/// closing entries, separated by the same entry used between enum values.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string FormatGenericArguments(Type[] arguments)
		{
			if (arguments.Length == 0)
			{
				return "";
			}
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append(Messages.StringTable.Get(520));
			for (int i = 0; i < arguments.Length; i++)
			{
				if (i > 0)
				{
					stringBuilder.Append(Messages.StringTable.Get(40330));
				}
				stringBuilder.Append(this.FormatType(arguments[i]));
			}
			stringBuilder.Append(Messages.StringTable.Get(534));
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Builds a display name for t. Null gives an empty string. Array, pointer and by-ref types
		/// recurse on their element type and add a suffix or prefix. A fixed list of sixteen full
		/// names is swapped for table entries, and other names are shortened by namespace relative
		/// to this.type.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string FormatType(Type t)
		{
			if (t == null)
			{
				return "";
			}
			string text = this.GetFullName(t);
			if (text == null)
			{
				return t.ToString();
			}
			// Names that do not start with string-table prefix 40990 skip all the mapping below. A
			// type in the same namespace as this.type prints its Name; any other type prints its
			// full name.
			if (!text.StartsWith(Messages.StringTable.Get(40990)))
			{
				if (t.Namespace == this.type.Namespace)
				{
					return this.GetTypeName(t);
				}
				return text;
			}
			if (t.HasElementType)
			{
				Type elementType = t.GetElementType();
				if (t.IsArray)
				{
					return this.FormatType(elementType) + Messages.StringTable.Get(41008);
				}
				if (t.IsPointer)
				{
					return this.FormatType(elementType) + Messages.StringTable.Get(41018);
				}
				if (t.IsByRef)
				{
					return Messages.StringTable.Get(40572) + this.FormatType(elementType);
				}
			}
			// These are exact full-name matches only. Generic arguments inside a name were already
			// formatted by their own recursive FormatType calls while the name was built.
			if (text == Messages.StringTable.Get(41026))
			{
				return Messages.StringTable.Get(41490);
			}
			if (text == Messages.StringTable.Get(41052))
			{
				return Messages.StringTable.Get(41502);
			}
			if (text == Messages.StringTable.Get(41080))
			{
				return Messages.StringTable.Get(41516);
			}
			if (text == Messages.StringTable.Get(41108))
			{
				return Messages.StringTable.Get(41530);
			}
			if (text == Messages.StringTable.Get(41136))
			{
				return Messages.StringTable.Get(41540);
			}
			if (text == Messages.StringTable.Get(41164))
			{
				return Messages.StringTable.Get(41552);
			}
			if (text == Messages.StringTable.Get(41194))
			{
				return Messages.StringTable.Get(41568);
			}
			if (text == Messages.StringTable.Get(41224))
			{
				return Messages.StringTable.Get(41580);
			}
			if (text == Messages.StringTable.Get(41254))
			{
				return Messages.StringTable.Get(41594);
			}
			if (text == Messages.StringTable.Get(41284))
			{
				return Messages.StringTable.Get(41608);
			}
			if (text == Messages.StringTable.Get(41314))
			{
				return Messages.StringTable.Get(41624);
			}
			if (text == Messages.StringTable.Get(41346))
			{
				return Messages.StringTable.Get(41642);
			}
			if (text == Messages.StringTable.Get(41378))
			{
				return Messages.StringTable.Get(41654);
			}
			if (text == Messages.StringTable.Get(41404))
			{
				return Messages.StringTable.Get(41666);
			}
			if (text == Messages.StringTable.Get(41434))
			{
				return Messages.StringTable.Get(41682);
			}
			if (text == Messages.StringTable.Get(41464))
			{
				return Messages.StringTable.Get(41698);
			}
			// When the last separator entry sits at index 6, the first seven characters, meaning
			// the prefix and that separator, are dropped.
			if (text.LastIndexOf(Messages.StringTable.Get(25006)) == 6)
			{
				return text.Substring(7);
			}
			// A type whose namespace equals this.type's namespace, or encloses it, loses that
			// namespace and the separator after it; types from unrelated namespaces keep the full
			// name.
			if ((this.type.Namespace != null && this.type.Namespace.StartsWith(t.Namespace + Messages.StringTable.Get(25006))) || t.Namespace == this.type.Namespace)
			{
				return text.Substring(t.Namespace.Length + 1);
			}
			return text;
		}

		/// <summary>
		/// Removes every backtick together with the digits after it, wherever it occurs. Example:
		/// "Dictionary`2" finds the tick at index 10, appends "Dictionary", skips the "2", sets
		/// start to 12, and the loop ends. A null name throws when Length is read, and a non-string
		/// throws InvalidCastException.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string StripGenericArity(object name)
		{
			string text = (string)name;
			StringBuilder stringBuilder = new StringBuilder();
			int start = 0;
			while (start < text.Length)
			{
				int tick = text.IndexOf('`', start);
				if (tick < 0)
				{
					stringBuilder.Append(text.Substring(start));
					break;
				}
				stringBuilder.Append(text.Substring(start, tick - start));
				tick++;
				while (tick < text.Length && char.IsNumber(text[tick]))
				{
					tick++;
				}
				start = tick;
			}
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Short name: the arity-free Name plus formatted generic arguments, with no namespace or
		/// declaring type.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetTypeName(Type t)
		{
			StringBuilder stringBuilder = new StringBuilder();
			this.AppendTypeName(stringBuilder, t);
			return stringBuilder.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendTypeName(StringBuilder builder, Type t)
		{
			builder.Append(StripGenericArity(t.Name));
			builder.Append(this.FormatGenericArguments(t.GetGenericArguments()));
		}

		/// <summary>
		/// Builds the qualified name of t in a fresh builder through AppendFullName, starting with
		/// recursed false so the namespace is considered.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetFullName(Type t)
		{
			StringBuilder stringBuilder = new StringBuilder();
			this.AppendFullName(stringBuilder, t, false);
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Generic parameters print only their name. Declaring types are appended through recursive
		/// calls with recursed true, which keeps their namespace out, and each is followed by
		/// separator entry 25006. The namespace is added only by the outermost call and only when
		/// it is non-empty.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendFullName(StringBuilder builder, Type t, bool recursed)
		{
			if (t.IsGenericParameter)
			{
				builder.Append(t.Name);
				return;
			}
			if (!recursed)
			{
				string text = t.Namespace;
				if (text != null && text != "")
				{
					builder.Append(text);
					builder.Append(Messages.StringTable.Get(25006));
				}
			}
			if (t.DeclaringType != null)
			{
				this.AppendFullName(builder, t.DeclaringType, true);
				builder.Append(Messages.StringTable.Get(25006));
			}
			this.AppendTypeName(builder, t);
		}

		/// <summary>
		/// Expects generic parameters, because GenericParameterAttributes throws
		/// InvalidOperationException for any other type. For each argument, a clause starts only
		/// when it has a non-object base, its own interfaces or special constraints. Entries follow
		/// in the order base type, interfaces, then reference, value-type and default-constructor
		/// constraints, with a separator before all but the first.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void WriteGenericConstraints(Type[] arguments)
		{
			for (int i = 0; i < arguments.Length; i++)
			{
				Type argument = arguments[i];
				bool first = true;
				// Passing true drops interfaces already implied by the base-type constraint, so
				// only directly stated interfaces are listed.
				Type[] interfaces = GetOwnInterfaces(argument, true);
				GenericParameterAttributes specialConstraints = argument.GenericParameterAttributes & GenericParameterAttributes.SpecialConstraintMask;
				// A fixed array, so special constraints always print in this order whatever their
				// bit order.
				GenericParameterAttributes[] constraintOrder = new GenericParameterAttributes[]
				{
					GenericParameterAttributes.ReferenceTypeConstraint,
					GenericParameterAttributes.NotNullableValueTypeConstraint,
					GenericParameterAttributes.DefaultConstructorConstraint
				};
				if (argument.BaseType != typeof(object) || interfaces.Length != 0 || specialConstraints != GenericParameterAttributes.None)
				{
					this.writer.Write(Messages.StringTable.Get(41710));
					this.writer.Write(this.FormatType(argument));
					this.writer.Write(Messages.StringTable.Get(40296));
				}
				if (argument.BaseType != typeof(object))
				{
					this.writer.Write(this.FormatType(argument.BaseType));
					first = false;
				}
				for (int j = 0; j < interfaces.Length; j++)
				{
					if (!first)
					{
						this.writer.Write(Messages.StringTable.Get(526));
					}
					first = false;
					this.writer.Write(this.FormatType(interfaces[j]));
				}
				foreach (GenericParameterAttributes constraint in constraintOrder)
				{
					if ((specialConstraints & constraint) == GenericParameterAttributes.None)
					{
						continue;
					}
					if (!first)
					{
						this.writer.Write(Messages.StringTable.Get(526));
					}
					first = false;
					if (constraint == GenericParameterAttributes.ReferenceTypeConstraint)
					{
						this.writer.Write(Messages.StringTable.Get(40896));
					}
					else if (constraint == GenericParameterAttributes.NotNullableValueTypeConstraint)
					{
						this.writer.Write(Messages.StringTable.Get(40932));
					}
					else if (constraint == GenericParameterAttributes.DefaultConstructorConstraint)
					{
						this.writer.Write(Messages.StringTable.Get(41728));
					}
				}
			}
		}

		/// <summary>
		/// Maps a metadata operator method name to its symbol through pairs of table entries.
		/// Several names share one symbol entry, and a name not in the list is returned unchanged.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetOperatorSymbol(string name)
		{
			if (name == Messages.StringTable.Get(41744))
			{
				return Messages.StringTable.Get(23840);
			}
			if (name == Messages.StringTable.Get(41772))
			{
				return Messages.StringTable.Get(42452);
			}
			if (name == Messages.StringTable.Get(41808))
			{
				return Messages.StringTable.Get(42458);
			}
			if (name == Messages.StringTable.Get(41838))
			{
				return Messages.StringTable.Get(42464);
			}
			if (name == Messages.StringTable.Get(41876))
			{
				return Messages.StringTable.Get(42470);
			}
			if (name == Messages.StringTable.Get(41904))
			{
				return Messages.StringTable.Get(42478);
			}
			if (name == Messages.StringTable.Get(41932))
			{
				return Messages.StringTable.Get(42486);
			}
			if (name == Messages.StringTable.Get(41950))
			{
				return Messages.StringTable.Get(42498);
			}
			if (name == Messages.StringTable.Get(41970))
			{
				return Messages.StringTable.Get(23840);
			}
			if (name == Messages.StringTable.Get(41996))
			{
				return Messages.StringTable.Get(42452);
			}
			if (name == Messages.StringTable.Get(42028))
			{
				return Messages.StringTable.Get(42512);
			}
			if (name == Messages.StringTable.Get(42054))
			{
				return Messages.StringTable.Get(1612);
			}
			if (name == Messages.StringTable.Get(42080))
			{
				return Messages.StringTable.Get(42518);
			}
			if (name == Messages.StringTable.Get(42104))
			{
				return Messages.StringTable.Get(42524);
			}
			if (name == Messages.StringTable.Get(42134))
			{
				return Messages.StringTable.Get(42530);
			}
			if (name == Messages.StringTable.Get(42162))
			{
				return Messages.StringTable.Get(42536);
			}
			if (name == Messages.StringTable.Get(42194))
			{
				return Messages.StringTable.Get(42542);
			}
			if (name == Messages.StringTable.Get(42222))
			{
				return Messages.StringTable.Get(42550);
			}
			if (name == Messages.StringTable.Get(42252))
			{
				return Messages.StringTable.Get(42558);
			}
			if (name == Messages.StringTable.Get(42278))
			{
				return Messages.StringTable.Get(42566);
			}
			if (name == Messages.StringTable.Get(42308))
			{
				return Messages.StringTable.Get(534);
			}
			if (name == Messages.StringTable.Get(42340))
			{
				return Messages.StringTable.Get(520);
			}
			if (name == Messages.StringTable.Get(42366))
			{
				return Messages.StringTable.Get(42574);
			}
			if (name == Messages.StringTable.Get(42412))
			{
				return Messages.StringTable.Get(42582);
			}
			return name;
		}

		/// <summary>
		/// Private methods that are both virtual and final are treated as explicit interface
		/// implementations, since that is how such implementations appear in metadata.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsExplicitImplementation(MethodBase method)
		{
			return method.IsFinal && method.IsVirtual && method.IsPrivate;
		}

		/// <summary>
		/// Static constructors are always hidden, even with showPrivate. Otherwise every member is
		/// kept when showPrivate is set, and obsolete ones are dropped when hideObsolete is set.
		/// Methods and constructors need public, family or family-or-assembly access, or must be
		/// explicit implementations. Fields need the same access levels. Nested types need public,
		/// nested public, nested family or family-or-assembly visibility. Any other member kind is
		/// kept.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsVisible(MemberInfo member)
		{
			if (member.MemberType == MemberTypes.Constructor && ((MethodBase)member).IsStatic)
			{
				return false;
			}
			if (this.showPrivate)
			{
				return true;
			}
			if (this.hideObsolete && member.IsDefined(typeof(ObsoleteAttribute), false))
			{
				return false;
			}
			switch (member.MemberType)
			{
			case MemberTypes.Constructor:
			case MemberTypes.Method:
			{
				MethodBase methodBase = member as MethodBase;
				return methodBase.IsFamily || methodBase.IsPublic || methodBase.IsFamilyOrAssembly || this.IsExplicitImplementation(methodBase);
			}
			case MemberTypes.Field:
			{
				FieldInfo fieldInfo = member as FieldInfo;
				return fieldInfo.IsFamily || fieldInfo.IsPublic || fieldInfo.IsFamilyOrAssembly;
			}
			case MemberTypes.TypeInfo:
			case MemberTypes.NestedType:
				switch (((Type)member).Attributes & TypeAttributes.VisibilityMask)
				{
				case TypeAttributes.Public:
				case TypeAttributes.NestedPublic:
				case TypeAttributes.NestedFamily:
				case TypeAttributes.NestedFamORAssem:
					return true;
				default:
					return false;
				}
			default:
				return true;
			}
		}

		/// <summary>
		/// Returns GetInterfaces unchanged when declaredOnly is false, when the type has no base
		/// (as with interfaces and Object), or when it has no interfaces. Otherwise keeps only
		/// interfaces the base type does not already implement. Example: if B implements
		/// IDisposable and D derives from B and adds IComparable, D's list keeps IComparable only.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static Type[] GetOwnInterfaces(Type t, bool declaredOnly)
		{
			Type[] interfaces = t.GetInterfaces();
			if (!declaredOnly)
			{
				return interfaces;
			}
			if (t.BaseType == null)
			{
				return interfaces;
			}
			if (interfaces.Length == 0)
			{
				return interfaces;
			}
			ArrayList arrayList = new ArrayList();
			for (int i = 0; i < interfaces.Length; i++)
			{
				Type interfaceType = interfaces[i];
				if (!interfaceType.IsAssignableFrom(t.BaseType))
				{
					arrayList.Add(interfaceType);
				}
			}
			return (Type[])arrayList.ToArray(typeof(Type));
		}

		// A writer of t's declaration onto writer, with the three filters WriteType reads.
		public TypeDeclarationWriter(Type t, IndentedTextWriter writer, bool declaredOnly, bool showPrivate, bool hideObsolete)
		{
			this.type = t;
			this.writer = writer;
			this.declaredOnly = declaredOnly;
			this.showPrivate = showPrivate;
			this.hideObsolete = hideObsolete;
		}
	}
}
