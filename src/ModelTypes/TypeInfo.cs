/*
 * The compiler's model of one type: a member node (ArrayNode) that also carries a type code, its
 * definition (FieldSource), type arguments, element type, base type and interfaces (ChildList),
 * the runtime Type it stands for, and the generic instances built from it. The predicates answer
 * from the kind, the type code and the modifiers; subclasses (built-in, forwarding, tree, tuple
 * and holder types) override the parts they model differently.
 */
using System;
using System.Collections.Generic;
using System.Text;
using MemberKinds;
using TypeDefinitions;

namespace ModelTypes
{
    /// <summary>
    /// A constructed instance is built by MakeGeneric and filled in by SetConstruction. It takes
    /// its source, kind, modifiers, name, members and bases from its definition, and its type
    /// arguments come from the request. TypeCode, TypeFromHandle and Refresh then answer from that
    /// definition. Its bases get their type arguments only on first use. Many public methods here
    /// are aliases that forward to one shared implementation.
    /// </summary>
    public class TypeInfo : ModelMembers.ArrayNode
    {
        /// <summary>
        /// A shared zero-length array used as the default type-argument list. EmptyTypes names the
        /// same instance, so the two compare equal by reference.
        /// </summary>
        public static readonly TypeInfo[] EmptyArray = new TypeInfo[0];
        public static readonly TypeInfo[] EmptyTypes = EmptyArray;

        /// <summary>
        /// The runtime Type this type stands for; subclasses that build it on demand cache it in
        /// cachedType.
        /// </summary>
        protected Type type;
        protected Type cachedType;
        /// <summary>
        /// This is the code given to the constructor. For a constructed instance, TypeCode ignores
        /// it and asks the definition instead.
        /// </summary>
        private FieldDescriptor.FieldTypeCode typeCode;
        /// <summary>
        /// This is never null. It starts as EmptyArray, and SetConstruction replaces a null
        /// argument list with EmptyArray, so the Length checks in this class need no null test.
        /// </summary>
        private TypeInfo[] typeArguments = EmptyArray;
        private TypeInfo baseType;
        /// <summary>
        /// Only SetConstruction sets this. Null means the type is its own definition;
        /// GetGenericDefinition, TypeCode, TypeFromHandle, Refresh and Bind all branch on that.
        /// </summary>
        private TypeInfo definition;
        private object tag;
        private object options;
        /// <summary>
        /// Created on the first MakeGeneric call and then searched in order. It holds one instance
        /// for each distinct list of argument objects asked for on this definition.
        /// </summary>
        private List<TypeResolution.ConstructedType> instances;

        /// <summary>
        /// Base type and interfaces; null when the type has none.
        /// </summary>
        public List<TypeInfo> ChildList;
        public MemberTables.BindingContext Bindings;
        public ModelMembers.ArrayNode[] Members { get; protected set; }

        /// <summary>
        /// Leaves the fields at their initializers: typeArguments is EmptyArray, and type,
        /// definition and ChildList are null.
        /// </summary>
        public TypeInfo()
        {
        }

        /// <summary>
        /// With no definition set, TypeCode reports the typeCode given here and TypeFromHandle
        /// returns type unchanged, even when it is null.
        /// </summary>
        public TypeInfo(FieldSource source, TypeKind kind, FieldDescriptor.FieldTypeCode typeCode, Type type)
        {
            this.source = source;
            Kind = kind;
            this.typeCode = typeCode;
            this.type = type;
        }

        /// <summary>
        /// The runtime type of a declared type, once its builder is defined.
        /// </summary>
        public void SetMetaInfo(Type value)
        {
            // Replaces any runtime type already held, including one that TypeFromHandle built and
            // cached earlier. Later TypeFromHandle calls return this value without rebuilding it.
            type = value;
        }

        public virtual FieldDescriptor.FieldTypeCode TypeCode()
        {
            // Recurses through the definition, so every instance of a generic definition reports
            // the definition's code. For example, an instance of the Nullable definition answers
            // Nullable, which makes IsNullable true whatever its argument is.
            return definition != null ? definition.TypeCode() : typeCode;
        }

        public FieldDescriptor.FieldTypeCode gnNagUfJ3hF()
        {
            return TypeCode();
        }

        /// <summary>
        /// The declaration behind the type (for a type parameter, its declared parameter).
        /// </summary>
        public FieldSource Definition
        {
            get { return source; }
        }

        public FieldSource GetSource()
        {
            return source;
        }

        public FieldSource AMN4uXapeNY()
        {
            return source;
        }

        public FieldSource AsFieldSource()
        {
            return source;
        }

        public FieldSource GetDefinition()
        {
            return source;
        }

        public FieldSource GetMemberDefinition()
        {
            return source;
        }

        public FieldSource GetProxy()
        {
            return source;
        }

        public Type GetClrType()
        {
            return type;
        }

        public object GetTag()
        {
            return tag;
        }

        public void SetTag(object value)
        {
            tag = value;
        }

        public object GetOptions()
        {
            return options;
        }

        public void SetOptions(object value)
        {
            options = value;
        }

        public ModifierFlags.ModifierFlags kTV0r8li2E()
        {
            return modifiers;
        }

        public ModelMembers.ArrayNode.NodeState GetState()
        {
            return State;
        }

        // Runtime type ------------------------------------------------------------------------

        /// <summary>
        /// The runtime Type; a constructed type builds it from its definition and arguments.
        /// </summary>
        public virtual Type TypeFromHandle()
        {
            // The type is built only when no runtime type is held and the type is a constructed
            // instance. Any other type without a runtime type returns null.
            if (type == null && definition != null)
            {
                Type open = definition.TypeFromHandle();
                Type[] arguments = new Type[typeArguments.Length];
                for (int i = 0; i < arguments.Length; i++)
                {
                    // Each argument is converted recursively, so for an instance like
                    // Dictionary<string, List<int>> the inner List<int> is built first.
                    arguments[i] = typeArguments[i].TypeFromHandle();
                }
                // MakeGenericType throws ArgumentException if the argument count does not match
                // the open type's parameters. The result is cached in type, so later calls skip
                // this work.
                type = open.MakeGenericType(arguments);
            }
            return type;
        }

        public Type GetRuntimeType()
        {
            return TypeFromHandle();
        }

        public Type GetSystemType()
        {
            return TypeFromHandle();
        }

        public virtual Type ToSystemType()
        {
            return TypeFromHandle();
        }

        // Generic arguments and structure -----------------------------------------------------

        public virtual TypeInfo[] GetTypeArguments()
        {
            return typeArguments;
        }

        public TypeInfo[] NFsaqdRo0Bn()
        {
            return typeArguments;
        }

        public TypeInfo[] TypeArguments()
        {
            return typeArguments;
        }

        public TypeInfo[] GetGenericArguments()
        {
            return typeArguments;
        }

        public TypeInfo[] GetElementTypes()
        {
            return typeArguments;
        }

        public virtual TypeInfo[] Children()
        {
            return typeArguments;
        }

        public TypeInfo[] ODGaqpOqIZP()
        {
            return typeArguments;
        }

        public bool HasElementTypes()
        {
            return typeArguments.Length != 0;
        }

        public int ahua6BB3Rod()
        {
            return Flags();
        }

        public int GetGenericArgumentCount()
        {
            return typeArguments.Length;
        }

        public bool IsGeneric()
        {
            return op70gVYNOR();
        }

        public bool IsGenericType()
        {
            return op70gVYNOR();
        }

        public bool IsNestedType()
        {
            // A type counts as nested exactly when it has a declaring type, whatever its kind.
            return GetDeclaringType() != null;
        }

        /// <summary>
        /// The generic definition this type was constructed from, or the type itself.
        /// </summary>
        public TypeInfo GetGenericDefinition()
        {
            // Only constructed instances have a definition, so every other type returns itself.
            return definition ?? this;
        }

        public TypeInfo GetOriginalDefinition()
        {
            return definition ?? this;
        }

        public TypeInfo eIwaqfFtswQ()
        {
            return definition ?? this;
        }

        public TypeInfo PiPaqZsbLNT()
        {
            return definition ?? this;
        }

        public TypeInfo GetGenericInfo()
        {
            return definition ?? this;
        }

        public TreeModel.TreeNode[] GetParameters()
        {
            // An instance shares its definition's source (see SetConstruction), so an instance
            // like List<int> lists the definition's parameters, such as [T]. Without a declaration
            // the result is the shared empty node array.
            return source != null ? source.GetDeclaredTypeParameters() : TreeModel.TreeNode.EmptyNodes;
        }

        public int GetParameterCount()
        {
            return GetParameters().Length;
        }

        public TypeInfo GetBaseType()
        {
            // Runs any pending base substitution first. For A<int> where A<T> : B<A<T>>, this
            // returns B<A<int>> rather than the definition's B<A<T>>.
            SubstituteBases();
            return baseType;
        }

        /// <summary>
        /// Sets the base type and adds it in front of the interfaces.
        /// </summary>
        public void Attach(TypeInfo value)
        {
            baseType = value;
        }

        public void Attach(object owner, object key)
        {
            SetTag(key);
        }

        public void JmHaqcaPcqO(TypeInfo child)
        {
            // Appends without checking for duplicates, unlike AttachChild. The list is created
            // only on first use, so a type that never gets a child keeps ChildList null.
            if (ChildList == null)
            {
                ChildList = new List<TypeInfo>();
            }
            ChildList.Add(child);
        }

        public virtual void SetAncestors(IList<TypeInfo> ancestors)
        {
            // Copies the given list, so later changes to the caller's list do not reach this type.
            // Passing null clears the ancestors.
            ChildList = ancestors == null ? null : new List<TypeInfo>(ancestors);
        }

        public virtual IList<TypeInfo> GetChildren()
        {
            // Substitutes before returning, so callers see an instance's bases with its arguments
            // in place. The result is the live ChildList itself, not a copy.
            SubstituteBases();
            return ChildList;
        }

        /// <summary>
        /// Adds an inherited interface to ChildList unless it is there already.
        /// </summary>
        protected void AttachChild(TypeInfo child)
        {
            if (ChildList == null)
            {
                ChildList = new List<TypeInfo>();
            }
            // Contains compares with the children's Equals, so a child already present is not
            // added a second time.
            if (!ChildList.Contains(child))
            {
                ChildList.Add(child);
            }
        }

        public ModelMembers.ArrayNode[] GetMembers()
        {
            // Returns a new empty array on each call when Members is unset, so callers always get
            // a non-null result.
            return Members ?? new ModelMembers.ArrayNode[0];
        }

        /// <summary>
        /// The type itself once its definition is loaded (interfaces and bases attached).
        /// </summary>
        public TypeInfo Resolve()
        {
            // GetChildren is called only for its side effect of running SubstituteBases; its
            // result is thrown away.
            GetChildren();
            return this;
        }

        /// <summary>
        /// The declaration that introduces the type (or type parameter).
        /// </summary>
        public FieldSource Declaration()
        {
            return source;
        }

        public TypeInfo GetInnerType()
        {
            // A type with exactly one argument, such as Nullable<int> or IEnumerable<string>,
            // gives that argument. A type with none or several, such as Dictionary<K, V>, falls
            // back to GetElementType.
            return typeArguments.Length == 1 ? typeArguments[0] : GetElementType();
        }

        public TypeInfo GetResultType()
        {
            // Falls back to the type itself when there is no element type, so the result is never
            // null.
            return GetElementType() ?? this;
        }

        /// <summary>
        /// Builds (once per argument list) the instance of this generic definition over the
        /// given arguments.
        /// </summary>
        public TypeResolution.ConstructedType MakeGeneric(object context, TypeInfo[] arguments)
        {
            if (instances == null)
            {
                instances = new List<TypeResolution.ConstructedType>();
            }
            foreach (TypeResolution.ConstructedType instance in instances)
            {
                TypeInfo[] known = instance.GetTypeArguments();
                int i = 0;
                // Arguments are compared position by position and by reference. Asking twice for
                // [int] with the same int object returns the cached instance, while an equal but
                // distinct object creates a second instance. The loop runs over the cached count,
                // so arguments needs at least that many entries.
                while (i < known.Length && ReferenceEquals(known[i], arguments[i]))
                {
                    i++;
                }
                // i reaches known.Length only when every position matched. A cached instance with
                // no arguments matches at once.
                if (i == known.Length)
                {
                    return instance;
                }
            }
            // A cache hit returns the existing instance and leaves its context unchanged, so the
            // first context passed for a given argument list is the one that stays.
            TypeResolution.ConstructedType created = new TypeResolution.ConstructedType(this, arguments);
            ((TypeInfo)created).constructionContext = context;
            // Adding the instance here makes later requests with the same argument objects return
            // it instead of building another.
            instances.Add(created);
            return created;
        }

        public TypeResolution.ConstructedType MakeGenericType(object context, TypeInfo[] arguments)
        {
            return MakeGeneric(context, arguments);
        }

        public TypeResolution.ConstructedType Construct(object context, TypeInfo[] arguments)
        {
            return MakeGeneric(context, arguments);
        }

        public TypeResolution.ConstructedType dGa4axsCx65(object context, TypeInfo[] arguments)
        {
            return MakeGeneric(context, arguments);
        }

        /// <summary>
        /// Used by ConstructedType: records the definition and arguments of an instance.
        /// </summary>
        protected void SetConstruction(TypeInfo definition, TypeInfo[] arguments)
        {
            this.definition = definition;
            // Null arguments become EmptyArray, which keeps the non-null rule for typeArguments.
            typeArguments = arguments ?? EmptyArray;
            SetArity(typeArguments.Length);
            // Sharing source means every declaration query answers from the definition, including
            // GetParameters, IsComImport, Assembly and GetObsolete.
            source = definition.source;
            Kind = definition.Kind;
            modifiers = definition.modifiers;
            SetName(definition.NdwaPBBGKFe());
            SetDeclaringType(definition.GetDeclaringType());
            baseType = definition.baseType;
            // Until SubstituteBases runs, ChildList is the definition's own list object. A child
            // added through this instance before then also lands in the definition.
            ChildList = definition.ChildList;
            // Members is the definition's array itself, not a copy.
            Members = definition.Members;
            // Only an instance with arguments defers substitution. With none, it keeps the
            // definition's base and ChildList for good.
            basesPending = typeArguments.Length != 0;
        }

        private object constructionContext;
        private bool basesPending;

        /// <summary>
        /// Puts the type arguments into the definition's base type and interfaces, on first use
        /// rather than when the instance is built: a base naming the instance itself
        /// (class A&lt;T&gt; : B&lt;A&lt;T&gt;&gt;) would otherwise build it again without end.
        /// </summary>
        private void SubstituteBases()
        {
            if (!basesPending)
            {
                return;
            }
            // The flag is cleared before resolving. A re-entrant GetBaseType or GetChildren on
            // this instance during ResolveType then returns the values not yet substituted instead
            // of recursing again.
            basesPending = false;
            Metadata.Signatures.MethodSignature signature = ConstructionSignature();
            if (baseType != null)
            {
                baseType = signature.ResolveType(baseType);
            }
            if (ChildList != null)
            {
                // A new list replaces the shared one, so the definition's ChildList keeps its own
                // entries.
                List<TypeInfo> substituted = new List<TypeInfo>(ChildList.Count);
                foreach (TypeInfo child in ChildList)
                {
                    substituted.Add(signature.ResolveType(child));
                }
                ChildList = substituted;
            }
        }

        /// <summary>
        /// Pairs the definition's type parameters with this instance's type arguments.
        /// </summary>
        private Metadata.Signatures.MethodSignature ConstructionSignature()
        {
            // The context is the one stored by MakeGeneric; the as cast turns any other object
            // into null. Parameters and arguments pair by position, so [T] with [int] maps T to
            // int.
            return new Metadata.Signatures.MethodSignature(constructionContext as LAGbpMl7ehLMrm3ihES.BindingContext, null, GetParameters(), typeArguments);
        }

        /// <summary>
        /// Substitutes the signature's arguments into the type arguments.
        /// </summary>
        public TypeInfo SubstituteTypeArguments(object signature)
        {
            // Returns this for anything other than a MethodSignature, and for a type without
            // arguments. For example, an array type returns itself here, because only type
            // arguments are resolved.
            if (!(signature is Metadata.Signatures.MethodSignature) || typeArguments.Length == 0)
            {
                return this;
            }
            Metadata.Signatures.MethodSignature resolver = (Metadata.Signatures.MethodSignature)signature;
            TypeInfo[] resolved = new TypeInfo[typeArguments.Length];
            bool changed = false;
            for (int i = 0; i < resolved.Length; i++)
            {
                resolved[i] = resolver.ResolveType(typeArguments[i]);
                // Change is tracked by reference, so ResolveType must hand back the same object
                // for an argument it leaves alone.
                changed |= !ReferenceEquals(resolved[i], typeArguments[i]);
            }
            // Example: A<T> under the mapping T to int gives [int], and the definition's
            // MakeGeneric then returns the cached or a new A<int>. If every argument came back
            // unchanged, this type itself is returned and no lookup happens.
            return changed ? GetGenericDefinition().MakeGeneric(null, resolved) : this;
        }

        public virtual TypeInfo Accept(Metadata.Importers.TypeImporter importer)
        {
            return this;
        }

        /// <summary>
        /// Attribute bindings declared on the owner; plain types have none.
        /// </summary>
        public virtual List<Bindings.TypeBinding> GetBindings(ModelMembers.ArrayNode node)
        {
            // Returns a new list on each call, so callers may add to it without affecting other
            // callers.
            return new List<Bindings.TypeBinding>();
        }

        public List<Bindings.TypeBinding> H6Ua6jpoTx4(ModelMembers.ArrayNode owner)
        {
            return GetBindings(owner);
        }

        protected virtual void ProcessChildren(bool force)
        {
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// Re-reads the state the type derives from others (wrappers copy their inner type's).
        /// </summary>
        protected virtual void Refresh(bool deep)
        {
            if (definition != null)
            {
                // A constructed instance takes its definition's State, replacing its own. A type
                // with no definition keeps its State unchanged.
                State = definition.State;
            }
        }

        public virtual void Execute(MemberContexts.VisitContext context, Context.SourceLocation location)
        {
        }

        public virtual ObsoleteAttribute GetObsolete()
        {
            return source == null ? null : source.GetObsolete();
        }

        // Definition queries answered from the definition, for subclasses that implement
        // FieldSource without answering these themselves -----------------------------------

        public bool IsAssignableFrom(IDescriptor descriptor)
        {
            // False when either the descriptor or the declaration is missing. Otherwise the
            // declaration's descriptor decides compatibility.
            return descriptor != null && source != null && source.Descriptor().IsCompatible(descriptor);
        }

        public void Bind(TypeInfo target, bool strict, ref MemberTables.BindingContext context)
        {
            // A constructed type's members are its definition's, with the type arguments put in.
            if (definition != null && typeArguments.Length != 0 && context == null && GetParameters().Length == typeArguments.Length)
            {
                context = MemberTables.BindingContext.Construct(definition, this, ConstructionSignature());
                return;
            }
            if (source != null)
            {
                source.Bind(target, strict, ref context);
            }
        }

        public TreeModel.TreeNode[] GetDeclaredTypeParameters()
        {
            return source == null ? TreeModel.TreeNode.EmptyNodes : source.GetDeclaredTypeParameters();
        }

        public bool IsComImport()
        {
            return source != null && source.IsComImport();
        }

        public bool I2Zaox1gQlR()
        {
            return source != null && source.I2Zaox1gQlR();
        }

        public bool UnjaosJJmqj()
        {
            return source != null && source.UnjaosJJmqj();
        }

        public bool sfSaoLNIOUS()
        {
            return source != null && source.sfSaoLNIOUS();
        }

        public AssemblyHandles.AssemblyHandle Assembly()
        {
            return source == null ? null : source.Assembly();
        }

        public bool IsInternalsVisibleTo(AssemblyHandles.AssemblyHandle assembly)
        {
            return source != null && source.IsInternalsVisibleTo(assembly);
        }

        public bool IsCompiledFromSource()
        {
            return source != null && source.IsCompiledFromSource();
        }

        public object GetOrigin()
        {
            return source == null ? null : source.GetOrigin();
        }

        public IList<TypeInfo> GetInterfaces()
        {
            // With a declaration, that declaration's interface list is returned. Without one, the
            // substituted ChildList is returned, and per its description it holds the base type as
            // well as the interfaces.
            return source != null ? source.GetInterfaces() : GetChildren();
        }

        public TreeModel.TreeNode[] GetTypeParameters()
        {
            return GetDeclaredTypeParameters();
        }

        public TypeInfo GetBuilderType()
        {
            return source == null ? null : source.GetBuilderType();
        }

        public AttributeUsageAttribute GetAttributeUsage(ComparisonSupport.CustomAttributeBase attribute)
        {
            return source == null ? null : source.GetAttributeUsage(attribute);
        }

        // Kind and code predicates -------------------------------------------------------------

        public bool IsClass()
        {
            return Kind == TypeKind.Class;
        }

        public bool IsInterface()
        {
            return Kind == TypeKind.Interface;
        }

        public bool PsY4ast5FQX()
        {
            return Kind == TypeKind.Interface;
        }

        public bool IsDelegate()
        {
            return Kind == TypeKind.Delegate;
        }

        public bool WTF4a0F8WJY()
        {
            return Kind == TypeKind.Delegate;
        }

        public bool IsCallable()
        {
            return Kind == TypeKind.Delegate;
        }

        public bool IsEnum()
        {
            return Kind == TypeKind.Enum;
        }

        public bool IsStruct()
        {
            return Kind == TypeKind.Struct;
        }

        public bool IsGenericParameter()
        {
            return Kind == TypeKind.TypeParameter;
        }

        public bool ftl4aUBG524()
        {
            return Kind == TypeKind.TypeParameter;
        }

        public bool IsArray()
        {
            return Kind == TypeKind.ArrayType;
        }

        public bool IsByRef()
        {
            return Kind == TypeKind.ByRef;
        }

        public bool oMe4aucIlEI()
        {
            return Kind == TypeKind.ByRef;
        }

        public bool IsPointer()
        {
            // Pointer, tuple, built-in and proxy checks go by the object's runtime class, not by
            // Kind.
            return this is PointerTypeProxies.PointerTypeProxy;
        }

        public bool IsDynamic()
        {
            // These code checks go through TypeCode, so instances of a generic definition answer
            // as their definition does.
            return TypeCode() == FieldDescriptor.FieldTypeCode.Dynamic;
        }

        public bool IsString()
        {
            return TypeCode() == FieldDescriptor.FieldTypeCode.String;
        }

        public bool IsNullable()
        {
            return TypeCode() == FieldDescriptor.FieldTypeCode.Nullable;
        }

        public bool IsNullableType()
        {
            return IsNullable();
        }

        public bool IsConstructed()
        {
            return IsNullable();
        }

        /// <summary>
        /// A generic type over one type argument other than a nullable one, which callers look
        /// through for the delegate it wraps (the expression-tree form of a lambda's type).
        /// </summary>
        public bool IsWrapped()
        {
            // True for any non-nullable type with exactly one argument, for example a lambda's
            // expression-tree type and also List<int>. It is false for int? and for Dictionary<K,
            // V>.
            return !IsNullable() && GetTypeArguments().Length == 1;
        }

        public bool IsBuiltIn()
        {
            return this is FieldDescriptor;
        }

        // The operand kinds whose comparisons convert each operand to the other's type (pointers
        // and enums); a reference type or the null type is compared as a reference.
        public bool IsCustomType()
        {
            return IsPointer() || IsEnum();
        }

        public bool IsNumeric()
        {
            // Char and Decimal count as numeric here, while Boolean does not.
            switch (TypeCode())
            {
                case FieldDescriptor.FieldTypeCode.SByte:
                case FieldDescriptor.FieldTypeCode.Byte:
                case FieldDescriptor.FieldTypeCode.Int16:
                case FieldDescriptor.FieldTypeCode.UInt16:
                case FieldDescriptor.FieldTypeCode.Int32:
                case FieldDescriptor.FieldTypeCode.UInt32:
                case FieldDescriptor.FieldTypeCode.Int64:
                case FieldDescriptor.FieldTypeCode.UInt64:
                case FieldDescriptor.FieldTypeCode.Char:
                case FieldDescriptor.FieldTypeCode.Single:
                case FieldDescriptor.FieldTypeCode.Double:
                case FieldDescriptor.FieldTypeCode.Decimal:
                    return true;
                default:
                    return false;
            }
        }

        public bool IsUnsigned()
        {
            // Char is not treated as unsigned here, although IsNumeric counts it.
            switch (TypeCode())
            {
                case FieldDescriptor.FieldTypeCode.Byte:
                case FieldDescriptor.FieldTypeCode.UInt16:
                case FieldDescriptor.FieldTypeCode.UInt32:
                case FieldDescriptor.FieldTypeCode.UInt64:
                    return true;
                default:
                    return false;
            }
        }

        public bool IsTuple()
        {
            return this is HeaderValues.HeaderValueSet;
        }

        public bool IsList()
        {
            // && binds tighter than ||, so this means: any array, or a generic interface with
            // exactly one argument. IEnumerable<int> qualifies, but the class List<int> does not.
            return IsArray() || IsGenericType() && typeArguments.Length == 1 && IsInterface();
        }

        public bool IsValueType()
        {
            return IsValueType(this);
        }

        public bool IsValueLike()
        {
            // Type parameters count as value-like, in addition to the struct and enum kinds.
            return IsValueType(this) || IsGenericParameter();
        }

        public bool IsReferenceType()
        {
            return IsReferenceType(this);
        }

        public bool IsRefType()
        {
            return IsReferenceType(this);
        }

        public bool IsReference()
        {
            return IsReferenceType(this);
        }

        public bool IsUnsupported()
        {
            return IsUnsupported(this);
        }

        /// <summary>
        /// A sealed class or a value type: nothing can derive from it.
        /// </summary>
        public bool IsSealedType()
        {
            // IsValueType includes enums, so every enum counts as sealed.
            return IsSealed() || IsValueType(this);
        }

        /// <summary>
        /// CLS compliance as the definition declares it.
        /// </summary>
        public bool IsClsCompliant()
        {
            // Requires both a declaration and a flag from it equal to true. Without a declaration
            // the answer is false.
            return source != null && source.GetFlag() == true;
        }

        public bool ojL0dB1h9b()
        {
            return IsClsCompliant();
        }

        public bool IsAbstract()
        {
            return (modifiers & ModifierFlags.ModifierFlags.ABSTRACT) != 0;
        }

        public bool IsAbstractFlagged()
        {
            return IsAbstract();
        }

        public bool IsSealed()
        {
            return (modifiers & ModifierFlags.ModifierFlags.SEALED) != 0;
        }

        /// <summary>
        /// Only the PRIVATE bit is tested, so internal or protected types count as accessible.
        /// </summary>
        public bool IsAccessible()
        {
            return (modifiers & ModifierFlags.ModifierFlags.PRIVATE) == 0;
        }

        /// <summary>
        /// A type parameter, or any type that has one among its arguments or element type.
        /// </summary>
        public bool IsOpenType()
        {
            // A bare type parameter is open. So is any instance that has one among its arguments
            // at any depth, such as Dictionary<string, List<T>>.
            if (IsGenericParameter())
            {
                return true;
            }
            foreach (TypeInfo argument in typeArguments)
            {
                if (argument.IsOpenType())
                {
                    return true;
                }
            }
            // The != this guard stops a type that returns itself as its own element type from
            // recursing forever. An element type like List<T> in List<T>[] makes the array open.
            return GetElementType() != null && GetElementType() != this && GetElementType().IsOpenType();
        }

        public bool IsOpen()
        {
            return IsOpenType();
        }

        public bool IsInvalid()
        {
            // IsInvalid also covers compiler-internal types, whereas IsResolved rejects only
            // missing ones.
            return Kind == TypeKind.MissingType || Kind == TypeKind.InternalCompilerType;
        }

        public bool IsResolved()
        {
            return Kind != TypeKind.MissingType;
        }

        public bool RequiresCheck()
        {
            return IsOpenType();
        }

        public bool IsComposite()
        {
            return typeArguments.Length != 0 || IsArray();
        }

        public bool IsProxy()
        {
            return this is Forwarding.ForwardingDescriptor;
        }

        /// <summary>
        /// Types that cannot be used as an element type: void and compiler-internal types.
        /// </summary>
        public bool IsSpecial()
        {
            return Kind == TypeKind.Void || Kind == TypeKind.InternalCompilerType;
        }

        public bool IsPlaceholder()
        {
            return Kind == TypeKind.InternalCompilerType;
        }

        public bool IsRestricted()
        {
            // Kind is tested as bit flags. The result is true whenever every bit of ByRefLike is
            // set, so kinds that combine ByRefLike with other bits qualify too.
            return (Kind & TypeKind.ByRefLike) == TypeKind.ByRefLike;
        }

        public bool IsUnmanaged()
        {
            // Only pointers, enums, numbers and bool qualify. Any struct type with another code
            // answers false.
            if (IsPointer() || IsEnum() || IsNumeric() || TypeCode() == FieldDescriptor.FieldTypeCode.Boolean)
            {
                return true;
            }
            return false;
        }

        public bool IsReadable()
        {
            return true;
        }

        public bool IsWritable()
        {
            return (modifiers & ModifierFlags.ModifierFlags.READONLY) == 0;
        }

        public bool ContainsType(TypeInfo target, bool deep)
        {
            // Matching is by identity only. With deep false, only this type and its direct
            // arguments are searched, so List<List<int>> contains int only when deep is true.
            // Element types are never searched.
            if (ReferenceEquals(this, target))
            {
                return true;
            }
            foreach (TypeInfo argument in typeArguments)
            {
                if (ReferenceEquals(argument, target) || deep && argument.ContainsType(target, true))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True when target is this type, one of its bases or one of its interfaces.
        /// </summary>
        public bool IsAssignableFrom(TypeInfo target, bool includeInterfaces)
        {
            // The arguments are passed reversed, so this asks whether target derives from this
            // type. For example, a base class asked about a type derived from it answers true.
            return IsSubclassOf(target, this, includeInterfaces);
        }

        public bool IsAssignableTo(TypeInfo target, bool includeInterfaces)
        {
            return IsSubclassOf(this, target, includeInterfaces);
        }

        public bool AL04aWh2qhP(TypeInfo target, bool throwOnError)
        {
            return IsSubclassOf(this, target, true);
        }

        public TypeInfo ToTypeInfo()
        {
            return this;
        }

        /// <summary>
        /// An interface imported from a COM type library.
        /// </summary>
        public bool IsImportedInterface()
        {
            return IsInterface() && IsComImport();
        }

        /// <summary>
        /// What the import says about the type (its coclass); the type answers for itself.
        /// </summary>
        public TypeInfo GetImportInfo()
        {
            return this;
        }

        /// <summary>
        /// The class that implements an imported interface; the model keeps none, so null.
        /// </summary>
        public TypeInfo GetImplementationType()
        {
            return null;
        }

        public bool IsStaticClass()
        {
            // Either the static modifier on this type or the declaration's own static answer is
            // enough.
            return (modifiers & ModifierFlags.ModifierFlags.STATIC) != 0 || source != null && source.IsStatic();
        }

        /// <summary>
        /// A built-in value: bool, char or a number.
        /// </summary>
        public bool IsBuiltinValue()
        {
            return IsNumeric() || TypeCode() == FieldDescriptor.FieldTypeCode.Boolean;
        }

        public bool IsValueKind()
        {
            return IsValueType(this);
        }

        /// <summary>
        /// A value type that is not nullable already, so T? can wrap it.
        /// </summary>
        public bool CanWrap()
        {
            // Enums count as value types here, so an enum can be wrapped; an already nullable type
            // cannot.
            return IsValueType(this) && !IsNullable();
        }

        public bool IsByRefLike()
        {
            return IsByRefLike(this);
        }

        public bool IsSpecialRuntimeType()
        {
            return IsRestricted();
        }

        public bool Implements(TypeInfo contract, bool includeBases)
        {
            return IsSubclassOf(this, contract, true);
        }

        public int GetArity()
        {
            return Flags();
        }

        public ObsoleteAttribute ObsoleteInfo()
        {
            return GetObsolete();
        }

        public void TSfa6ljLiSx(object owner, Context.SourceLocation location)
        {
            VisitDescendants(owner, location);
        }

        /// <summary>
        /// Bindings for the unresolved types this type is built from (its type arguments, element
        /// type and base), or null when everything it needs was found.
        /// </summary>
        public List<Bindings.TypeBinding> GetMissingDependencies()
        {
            List<Bindings.TypeBinding> missing = null;
            // The base is taken from the field as stored, not through GetBaseType. Null entries
            // are skipped.
            List<TypeInfo> parts = new List<TypeInfo>(typeArguments);
            if (GetElementType() != null)
            {
                parts.Add(GetElementType());
            }
            if (baseType != null)
            {
                parts.Add(baseType);
            }
            foreach (TypeInfo part in parts)
            {
                if (part != null && IsUnresolved(part))
                {
                    if (missing == null)
                    {
                        missing = new List<Bindings.TypeBinding>();
                    }
                    // Each unresolved part gets its own binding, so an instance like Dictionary<M,
                    // M> with M missing yields two bindings. When nothing is missing the result is
                    // null, not an empty list.
                    missing.Add(new Bindings.TypeBinding(part, this));
                }
            }
            return missing;
        }

        /// <summary>
        /// A wrapper (array, by-reference, pointer) whose answers come from its inner type.
        /// </summary>
        public bool phl4aLGA6Do()
        {
            return this is Forwarding.ForwardingDescriptor;
        }

        public bool IsVoid()
        {
            return Kind == TypeKind.Void;
        }

        public bool YsL4afBaQvT()
        {
            return IsByRefLike(this);
        }

        public bool ln84ak3yTuK()
        {
            return IsSealed();
        }

        public bool dLo4u4liC63()
        {
            return IsSealed();
        }

        public bool YlP4aRMsmrR()
        {
            return IsClass();
        }

        public bool jZFaqeHDRq0()
        {
            return IsNullable();
        }

        public bool ilgaqi8QbdB()
        {
            return op70gVYNOR();
        }

        /// <summary>
        /// True when the type may be used where it was found, so no diagnostic is needed.
        /// </summary>
        public bool ulu4uVvAhAN()
        {
            // False for any kind carrying the ByRefLike bits and for compiler-internal types; all
            // other kinds pass.
            return !IsRestricted() && Kind != TypeKind.InternalCompilerType;
        }

        public bool f9T4udSJOdC()
        {
            return IsReferenceType(this);
        }

        public bool Fyf4aKG1S52()
        {
            return IsTuple();
        }

        public bool IsOrContainsDynamic()
        {
            return IsDynamic() || ContainsDynamic();
        }

        private bool ContainsDynamic()
        {
            // Type arguments are searched to any depth, so List<Dictionary<string, dynamic>>
            // counts. Only arguments are searched here, not element types.
            foreach (TypeInfo argument in typeArguments)
            {
                if (argument.IsDynamic() || argument.ContainsDynamic())
                {
                    return true;
                }
            }
            return false;
        }

        public bool TG50xXI5Fb()
        {
            return IsArray();
        }

        /// <summary>
        /// Checks this type and, through them, its type arguments where owner uses them.
        /// </summary>
        public void VisitDescendants(object owner, Context.SourceLocation location)
        {
            // An owner that is not a VisitContext reaches Execute as null. The walk is
            // depth-first: this type first, then each argument in order.
            Execute(owner as MemberContexts.VisitContext, location);
            foreach (TypeInfo argument in typeArguments)
            {
                argument.VisitDescendants(owner, location);
            }
        }

        /// <summary>
        /// The assembly the type comes from.
        /// </summary>
        public AssemblyHandles.AssemblyHandle GetScope()
        {
            return Assembly();
        }

        /// <summary>
        /// A type whose value can be a compile-time constant: numbers, bool, char, string,
        /// enums, and reference types (null).
        /// </summary>
        public bool CanBeConstant()
        {
            // Reference types are included because null is a constant of any of them. Structs
            // other than enums and built-in values are excluded.
            return IsNumeric() || IsEnum() || IsString() || TypeCode() == FieldDescriptor.FieldTypeCode.Boolean || IsReferenceType(this);
        }

        public Type gBeaq8ieWFT()
        {
            return TypeFromHandle();
        }

        // Static helpers over objects --------------------------------------------------------

        public static bool IsValueType(TypeInfo type)
        {
            // Kind alone decides this, so enums count as value types while type parameters do not.
            return type.Kind == TypeKind.Struct || type.Kind == TypeKind.Enum;
        }

        public static bool IsStructType(TypeInfo type)
        {
            return type.Kind == TypeKind.Struct;
        }

        public static bool IsReferenceType(TypeInfo type)
        {
            switch (type.Kind)
            {
                case TypeKind.Class:
                case TypeKind.Interface:
                case TypeKind.Delegate:
                case TypeKind.ArrayType:
                    return true;
                default:
                    // Dynamic is a reference type even though its Kind is none of those listed
                    // above.
                    return type.TypeCode() == FieldDescriptor.FieldTypeCode.Dynamic;
            }
        }

        public static bool AllowsNull(object type)
        {
            // The argument must be a non-null TypeInfo; any other object makes the cast throw
            // InvalidCastException.
            return IsReferenceType((TypeInfo)type) || ((TypeInfo)type).IsNullable();
        }

        public static bool IsByRefLike(TypeInfo type)
        {
            return (type.Kind & TypeKind.ByRefLike) == TypeKind.ByRefLike;
        }

        public static bool IsUnsupported(TypeInfo type)
        {
            return type.Kind == TypeKind.InternalCompilerType;
        }

        public static bool IsUnresolved(TypeInfo type)
        {
            return type.Kind == TypeKind.MissingType;
        }

        public static bool IsMatching(TypeInfo type)
        {
            return type != null && type.Kind != TypeKind.Interface && type.Kind != TypeKind.TypeParameter;
        }

        public static bool IsVisible(TypeInfo type)
        {
            return type != null && type.Kind != TypeKind.InternalCompilerType;
        }

        public static bool IsValueTypeInfo(object type)
        {
            // Accepts any object. A non-TypeInfo value, including null, gives false.
            return type is TypeInfo && ((TypeInfo)type).IsValueType();
        }

        /// <summary>
        /// Walks the bases of type (and, when includeInterfaces is set, its interfaces) looking for
        /// baseType.
        /// </summary>
        public static bool IsSubclassOf(object type, object baseType, bool includeInterfaces)
        {
            for (TypeInfo current = (TypeInfo)type; current != null; current = current.GetBaseType())
            {
                // Comparing against the generic definition as well lets an instance match its open
                // definition. So List<int> matches the List<T> definition, but not an unrelated
                // instance such as List<string>.
                if (ReferenceEquals(current, baseType) || ReferenceEquals(current.GetGenericDefinition(), baseType))
                {
                    return true;
                }
                // Each step goes through GetBaseType and GetChildren, so instances get their bases
                // with arguments in place before being searched.
                if (includeInterfaces && current.GetChildren() != null)
                {
                    foreach (TypeInfo child in current.GetChildren())
                    {
                        // Interfaces are searched recursively with interfaces on. The identity
                        // check skips a list that names the type itself, which would otherwise
                        // recurse without end.
                        if (!ReferenceEquals(child, current) && IsSubclassOf(child, baseType, true))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        public static bool euk4aFneaEN(object type, object baseType, bool includeInterfaces)
        {
            return IsSubclassOf(type, baseType, includeInterfaces);
        }

        public static bool AreCompatible(object first, object second, bool includeInterfaces)
        {
            // Identity is checked first, so two references to the same type match even when
            // IsSubclassOf is asked with interfaces off.
            return ReferenceEquals(first, second) || IsSubclassOf(first, second, includeInterfaces);
        }

        // Names and display -------------------------------------------------------------------

        public override string GetName()
        {
            return NdwaPBBGKFe();
        }

        public virtual string MapName()
        {
            return GetName();
        }

        public override string Suffix()
        {
            return NdwaPBBGKFe();
        }

        /// <summary>
        /// Name with the declaring types in front and the type arguments after it.
        /// </summary>
        public virtual string Format(bool compact)
        {
            StringBuilder sb = new StringBuilder();
            // A declaring node that is not a TypeInfo adds no prefix.
            TypeInfo declaring = GetDeclaringType() as TypeInfo;
            if (declaring != null && !compact)
            {
                // The separator comes from message table entry 25006. Outer types are formatted
                // recursively, so each enclosing level adds its own prefix.
                sb.Append(declaring.Format(compact)).Append(Messages.StringTable.Get(25006));
            }
            sb.Append(GetName());
            if (typeArguments.Length != 0)
            {
                sb.Append('<');
                for (int i = 0; i < typeArguments.Length; i++)
                {
                    if (i != 0)
                    {
                        sb.Append(',');
                    }
                    // Arguments are joined by a bare comma and each is formatted with the same
                    // compact flag. So Inner with arguments X and Y prints as Inner<X,Y>, and
                    // compact output drops the declaring prefix at every level.
                    sb.Append(typeArguments[i].Format(compact));
                }
                sb.Append('>');
            }
            return sb.ToString();
        }

        public virtual string ToString2()
        {
            return Format(false);
        }

        public string ToString3()
        {
            return ToString2();
        }

        public string ToDisplayString()
        {
            return Format(false);
        }

        public string ITwao3EdAre()
        {
            return Format(false);
        }

        public string GetDisplayName()
        {
            return Format(false);
        }

        public string FormatDetails()
        {
            return Format(false);
        }

        public string GetFullName()
        {
            return Format(false);
        }

        public override string Describe(bool detailed)
        {
            // The flag is inverted: a detailed description is the non-compact form that includes
            // the declaring types.
            return Format(!detailed);
        }

        public void SetModifiers(ModifierFlags.ModifierFlags value)
        {
            modifiers = value;
        }
    }
}
