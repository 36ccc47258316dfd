/*
 * Imports referenced assemblies into the compilation's model. Each public type of an assembly or
 * module becomes a TypeInfo whose definition is a TypeMapping.ReflectedType, filed in its
 * namespace under the root it is registered with; its base type and interfaces are attached when
 * it is imported, its members when a lookup first reads them (ReflectedType.LoadMembers, which
 * calls back the member builders here). Importing the core library (the assembly that defines
 * System.Object) fills the module's core types: the built-in types are the FieldDescriptors of
 * the core types, given their definitions as the library is imported.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using ModelTypes;
using MemberKinds;
using ModuleCompilation;
using ModelMembers;
using FieldTypeCode = FieldDescriptor.FieldTypeCode;
using TypeInfo = ModelTypes.TypeInfo;

namespace Loading
{
    /// <summary>
    /// Maps reflection types and members onto the model, holding per-loader caches so a reflected
    /// type always maps to the same model object. As the member importer, it is what ReflectedType
    /// calls back through patchInfo to build fields, methods, properties, events and nested types.
    /// </summary>
    public class AssemblyLoader : Attributes.Base.IMemberImporter
    {
        /// <summary>
        /// The compilation whose pipeline stage and core types are filled when the core library is
        /// registered.
        /// </summary>
        private readonly EmitContext module;
        /// <summary>
        /// Every ReflectedType this loader creates is handed this same patchInfo, which was built
        /// around the loader itself.
        /// </summary>
        private readonly ImportContexts.PatchInfo patchInfo;
        /// <summary>
        /// Holds each type filed by CreateType and each generic parameter. Arrays, pointers,
        /// by-reference and constructed generic types are not stored here; they are rebuilt over
        /// their cached parts on each ImportType.
        /// </summary>
        private readonly Dictionary<Type, TypeInfo> types = new Dictionary<Type, TypeInfo>();
        /// <summary>
        /// Filled by Builtin before the core library's types are imported, so CreateType can
        /// configure the existing descriptor for a type instead of making a fresh TypeInfo.
        /// </summary>
        private readonly Dictionary<Type, FieldDescriptor> builtins = new Dictionary<Type, FieldDescriptor>();
        /// <summary>
        /// Types that are filed but whose base type and interfaces are not yet attached;
        /// AttachBaseTypes drains it.
        /// </summary>
        private readonly HashSet<Type> incomplete = new HashSet<Type>();
        /// <summary>
        /// One handle per assembly, made on first request.
        /// </summary>
        private readonly Dictionary<Assembly, AssemblyHandles.AssemblyHandle> assemblies = new Dictionary<Assembly, AssemblyHandles.AssemblyHandle>();

        public AssemblyLoader(EmitContext module)
        {
            this.module = module;
            patchInfo = new ImportContexts.PatchInfo(this);
        }

        /// <summary>
        /// Imports the public types of the assembly under root and adds it to the module's
        /// references.
        /// </summary>
        public void Register(Assembly assembly, App.Trees.TreeNode root)
        {
            // The core library is recognised by defining a type with object's full name,
            // System.Object.
            bool coreLibrary = assembly.GetType(typeof(object).FullName) != null;
            if (coreLibrary)
            {
                // Descriptors must exist before the import below, so CreateType finds them in
                // builtins.
                CreateCoreTypes(assembly);
            }
            ImportTypes(assembly.GetExportedTypes(), root);
            module.AddReferencedAssemblies(new List<Assembly> { assembly });
            if (coreLibrary)
            {
                // Runs after the import because it imports types from the library and reads stage
                // types such as Object, Decimal and the release type that only exist by then.
                FillCoreTypes(assembly);
            }
        }

        public Modules.ModuleAttributes CreateModuleAttributes(Module reflectedModule, App.Trees.TreeNode root)
        {
            // GetTypes also returns non-public and nested types. IsPublic is true only for public
            // top-level types, so exported holds just those.
            List<Type> exported = new List<Type>();
            foreach (Type type in reflectedModule.GetTypes())
            {
                if (type.IsPublic)
                {
                    exported.Add(type);
                }
            }
            ImportTypes(exported.ToArray(), root);
            return new Modules.ModuleAttributes(reflectedModule, root);
        }

        /// <summary>
        /// Files every top-level type first, then attaches bases and interfaces, so a type met as
        /// a base is already known.
        /// </summary>
        private void ImportTypes(Type[] exported, App.Trees.TreeNode root)
        {
            List<Type> imported = new List<Type>();
            foreach (Type type in exported)
            {
                // Nested types are not filed in a namespace. Known types are skipped so a repeated
                // import never reaches the Add in CreateType, which would throw on a duplicate
                // key.
                if (type.DeclaringType != null || types.ContainsKey(type))
                {
                    continue;
                }
                // Top-level, so no declaring type.
                TypeInfo info = CreateType(type, null);
                root.GetNamespace(type.Namespace, true).AddType(info);
                imported.Add(type);
            }
            // Second pass: every top-level type is filed by now, so a base from the same batch
            // resolves to its cached TypeInfo instead of being created out of order.
            foreach (Type type in imported)
            {
                AttachBaseTypes(type);
            }
        }

        public AssemblyHandles.AssemblyHandle ImportAssembly(Assembly assembly)
        {
            AssemblyHandles.AssemblyHandle handle;
            // Created on first request and reused afterwards.
            if (!assemblies.TryGetValue(assembly, out handle))
            {
                handle = new AssemblyHandles.AssemblyHandle(assembly);
                assemblies.Add(assembly, handle);
            }
            return handle;
        }

        /// <summary>
        /// The model type of a reflected type: arrays, pointers, by-reference and constructed
        /// generic types are built over their imported parts; any other type is imported once.
        /// </summary>
        public TypeInfo ImportType(Type type)
        {
            // A null input gives null, so the null BaseType of object and of interfaces passes
            // straight through AttachBaseTypes.
            if (type == null)
            {
                return null;
            }
            TypeInfo info;
            // The cache is checked first, so filed types and generic parameters return the same
            // object every time.
            if (types.TryGetValue(type, out info))
            {
                return info;
            }
            // The element type is imported first; for int[,] the array proxy is made over the
            // Int32 descriptor with rank 2.
            if (type.IsByRef)
            {
                return ByRefTypeProxies.ByRefTypeProxy.GetOrCreateByRef(module, ImportType(type.GetElementType()));
            }
            if (type.IsPointer)
            {
                return PointerTypeProxies.PointerTypeProxy.GetOrCreatePointer(module, ImportType(type.GetElementType()));
            }
            if (type.IsArray)
            {
                return ArrayTypeProxies.ArrayTypeProxy.GetOrCreateArrayTypeProxy(module, ImportType(type.GetElementType()), type.GetArrayRank());
            }
            // For List<string>, the argument string is imported, then the definition List`1, and
            // the constructed type is made from the two.
            if (type.IsGenericType && !type.IsGenericTypeDefinition)
            {
                Type[] arguments = type.GetGenericArguments();
                TypeInfo[] imported = new TypeInfo[arguments.Length];
                for (int i = 0; i < arguments.Length; i++)
                {
                    imported[i] = ImportType(arguments[i]);
                }
                return ImportType(type.GetGenericTypeDefinition()).MakeGeneric(module, imported);
            }
            // Each generic parameter becomes one node, cached by its Type. It records its
            // position, new() constraint and variance, and is named by Type.Name, for example T.
            if (type.IsGenericParameter)
            {
                TreeModel.TreeNode parameter = new TreeModel.TreeNode(null, type.GenericParameterPosition, new TypeMapping.ReflectedType(type, patchInfo), ConstraintFlags(type), Variance(type), type);
                parameter.SetName(type.Name);
                types.Add(type, parameter);
                return parameter;
            }
            // A declaring type is imported before its nested type. Unlike ImportTypes, the bases
            // are attached at once.
            info = CreateType(type, type.DeclaringType == null ? null : ImportType(type.DeclaringType));
            AttachBaseTypes(type);
            return info;
        }

        /// <summary>
        /// Private members are left out of imports.
        /// </summary>
        public bool IgnoresPrivateMembers()
        {
            // Consulted by ImportField, which declines private fields.
            return true;
        }

        /// <summary>
        /// Gives the cached type or files the nested type under declaringType. It does not attach
        /// its bases; AttachBaseTypes must follow for that.
        /// </summary>
        public ArrayNode v3x44nn6tv7(Type nestedType, TypeInfo declaringType)
        {
            TypeInfo info;
            return types.TryGetValue(nestedType, out info) ? info : CreateType(nestedType, declaringType);
        }

        /// <summary>
        /// Attaches the base type and interfaces of a type filed before.
        /// </summary>
        public void AttachBaseTypes(Type nestedType)
        {
            // Remove returns false for a type never filed, or one already attached, making the
            // call a no-op. Removing before attaching stops a re-entrant call for the same type,
            // reached while importing its base, from attaching twice.
            if (!incomplete.Remove(nestedType))
            {
                return;
            }
            // Present, since CreateType adds a type to both collections.
            TypeInfo info = types[nestedType];
            // Interfaces and object have a null BaseType, which ImportType passes through as null.
            info.Attach(ImportType(nestedType.BaseType));
            new TypeMapping.ReflectedType(nestedType, patchInfo).CollectInterfaces(info);
        }

        public ArrayNode ImportMethod(MethodBase method, TypeInfo declaringType)
        {
            ModelMethods.AttributeBuilderSource result = new ModelMethods.AttributeBuilderSource();
            result.Kind = TypeKind.Method;
            result.SetName(method.Name);
            result.SetDeclaringType(declaringType);
            result.SetInfo(method);
            // Only the access bits are mapped here; the static, abstract and virtual flags are
            // added below.
            ModifierFlags.ModifierFlags modifiers = Access(method.Attributes & MethodAttributes.MemberAccessMask);
            if (method.IsStatic)
                modifiers |= ModifierFlags.ModifierFlags.STATIC;
            // Abstract wins over virtual. A virtual method that is also final, as metadata marks
            // sealed overrides, is not marked VIRTUAL, so it is not treated as overridable.
            if (method.IsAbstract)
                modifiers |= ModifierFlags.ModifierFlags.ABSTRACT;
            else if (method.IsVirtual && !method.IsFinal)
                modifiers |= ModifierFlags.ModifierFlags.VIRTUAL;
            result.SetModifiers(modifiers);
            MethodInfo info = method as MethodInfo;
            // Constructors are a MethodBase but not a MethodInfo, so they get void as the return
            // type.
            result.SetElementType(info != null ? ImportType(info.ReturnType) : ImportType(typeof(void)));
            // Only generic method definitions set an arity; any other method leaves it unset.
            if (method.IsGenericMethodDefinition)
            {
                result.SetArity(method.GetGenericArguments().Length);
            }
            ParameterInfo[] parameters = method.GetParameters();
            SignatureParameters.TypeReference[] arguments = new SignatureParameters.TypeReference[parameters.Length];
            TypeInfo[] parameterTypes = new TypeInfo[parameters.Length];
            for (int i = 0; i < parameters.Length; i++)
            {
                // A by-reference parameter is OUT when marked out, otherwise REF. ParamArray is
                // checked only for other parameters, so a by-reference parameter is never PARAMS.
                ParameterDeclarations.Argument.BindingKind kind = ParameterDeclarations.Argument.BindingKind.NONE;
                if (parameters[i].ParameterType.IsByRef)
                    kind = parameters[i].IsOut ? ParameterDeclarations.Argument.BindingKind.OUT : ParameterDeclarations.Argument.BindingKind.REF;
                else if (parameters[i].IsDefined(typeof(ParamArrayAttribute), false))
                    kind = ParameterDeclarations.Argument.BindingKind.PARAMS;
                // With no default value, null is passed, the same as an explicit default of null.
                arguments[i] = new GeneratedParameters.ArgumentInfo(parameters[i].Name, kind, parameters[i].HasDefaultValue ? parameters[i].RawDefaultValue : null);
                // The parameter type keeps its by-reference form, so ref int imports as a
                // by-reference proxy over Int32.
                parameterTypes[i] = ImportType(parameters[i].ParameterType);
            }
            result.SetParameters(new Signatures.MethodSignature(arguments, parameterTypes));
            return result;
        }

        public ImportedEvents.ImportedEvent ImportEvent(EventInfo eventInfo, TypeInfo declaringType, ModelMethods.AttributeBuilderSource adder, ModelMethods.AttributeBuilderSource remover)
        {
            // The accessors are built by the caller and passed in; only the handler type is
            // imported here.
            ImportedEvents.ImportedEvent result = new ImportedEvents.ImportedEvent(eventInfo, declaringType, adder, remover);
            result.SetElementType(ImportType(eventInfo.EventHandlerType));
            return result;
        }

        /// <summary>
        /// Private fields are declined, as private members are left out.
        /// </summary>
        public ArrayNode ImportField(FieldInfo field, TypeInfo declaringType)
        {
            // Callers receive null for private fields and must allow for it.
            if (field.IsPrivate && IgnoresPrivateMembers())
            {
                return null;
            }
            // Field and method access codes share the same values in metadata, so Access maps
            // both. For example, FieldAttributes.Family is 4, the same as MethodAttributes.Family,
            // which gives PROTECTED.
            ModifierFlags.ModifierFlags modifiers = Access((MethodAttributes)(int)(field.Attributes & FieldAttributes.FieldAccessMask));
            if (field.IsStatic)
                modifiers |= ModifierFlags.ModifierFlags.STATIC;
            // Init-only fields become READONLY; literal fields get no flag here.
            if (field.IsInitOnly)
                modifiers |= ModifierFlags.ModifierFlags.READONLY;
            ModelFields.CallbackHandle result = new ModelFields.CallbackHandle(declaringType, null, ImportType(field.FieldType), field, modifiers);
            result.Kind = TypeKind.Field;
            result.SetName(field.Name);
            return result;
        }

        public ArrayNode ImportProperty(PropertyInfo property, TypeInfo declaringType, ModelMethods.AttributeBuilderSource getter, ModelMethods.AttributeBuilderSource setter)
        {
            // The accessors are passed in; only the property type is imported here.
            ModelProperties.PropertyDefinition result = new ModelProperties.PropertyDefinition(property, declaringType, ImportType(property.PropertyType), getter, setter);
            result.Kind = TypeKind.Property;
            result.SetName(property.Name);
            return result;
        }

        /// <summary>
        /// Files a type (a built-in one under its core-type descriptor) without its bases, which
        /// AttachBaseTypes attaches.
        /// </summary>
        private TypeInfo CreateType(Type type, TypeInfo declaringType)
        {
            TypeMapping.ReflectedType definition = new TypeMapping.ReflectedType(type, patchInfo);
            ModifierFlags.ModifierFlags modifiers = Modifiers(type);
            FieldDescriptor builtin;
            TypeInfo info;
            // For a built-in type, the descriptor the stage already refers to, such as
            // stage.Int32, is configured and becomes the type's model, so both point to one
            // object.
            if (builtins.TryGetValue(type, out builtin))
            {
                builtin.Configure(definition, type, modifiers);
                info = builtin;
            }
            else
            {
                // Nullable<T> carries its type code, which its constructions read through it.
                info = new TypeInfo(definition, Kind(type), type.FullName == typeof(Nullable<>).FullName ? FieldTypeCode.Nullable : default(FieldTypeCode), type);
                info.SetModifiers(modifiers);
            }
            // The arity suffix is dropped: Dictionary`2 is named Dictionary with arity 2. A tick
            // at position 0 keeps the full name.
            string name = type.Name;
            int tick = name.IndexOf('`');
            info.SetName(tick > 0 ? name.Substring(0, tick) : name);
            // Reflection treats a type nested in a generic type as a generic definition too.
            // List`1+Enumerator has no tick, so it keeps the name Enumerator with arity 1.
            info.SetArity(type.IsGenericTypeDefinition ? type.GetGenericArguments().Length : 0);
            info.SetDeclaringType(declaringType);
            // Add throws on a duplicate, so every caller checks the cache before calling.
            types.Add(type, info);
            // The bases stay pending until AttachBaseTypes.
            incomplete.Add(type);
            return info;
        }

        /// <summary>
        /// Order matters: void and enums are value types, so they are tested before the struct
        /// case. Only direct subclasses of MulticastDelegate count as delegates, so
        /// MulticastDelegate and Delegate themselves are classes.
        /// </summary>
        private static TypeKind Kind(Type type)
        {
            if (type == typeof(void))
                return TypeKind.Void;
            if (type.IsInterface)
                return TypeKind.Interface;
            if (type.IsEnum)
                return TypeKind.Enum;
            if (type.IsValueType)
                return TypeKind.Struct;
            if (type.BaseType == typeof(MulticastDelegate))
                return TypeKind.Delegate;
            return TypeKind.Class;
        }

        private static ModifierFlags.ModifierFlags Modifiers(Type type)
        {
            ModifierFlags.ModifierFlags modifiers;
            // NotPublic, NestedAssembly and NestedFamANDAssem all fall to the default, INTERNAL.
            switch (type.Attributes & TypeAttributes.VisibilityMask)
            {
                case TypeAttributes.Public:
                case TypeAttributes.NestedPublic:
                    modifiers = ModifierFlags.ModifierFlags.PUBLIC;
                    break;
                case TypeAttributes.NestedFamily:
                    modifiers = ModifierFlags.ModifierFlags.PROTECTED;
                    break;
                case TypeAttributes.NestedFamORAssem:
                    modifiers = ModifierFlags.ModifierFlags.PROTECTED | ModifierFlags.ModifierFlags.INTERNAL;
                    break;
                case TypeAttributes.NestedPrivate:
                    modifiers = ModifierFlags.ModifierFlags.PRIVATE;
                    break;
                default:
                    modifiers = ModifierFlags.ModifierFlags.INTERNAL;
                    break;
            }
            // Static classes appear in metadata as abstract and sealed. Interfaces are abstract
            // but get no ABSTRACT. Structs, enums and delegates are sealed and get SEALED.
            if (type.IsAbstract && type.IsSealed)
                modifiers |= ModifierFlags.ModifierFlags.STATIC;
            else if (type.IsAbstract && !type.IsInterface)
                modifiers |= ModifierFlags.ModifierFlags.ABSTRACT;
            else if (type.IsSealed)
                modifiers |= ModifierFlags.ModifierFlags.SEALED;
            return modifiers;
        }

        private static ModifierFlags.ModifierFlags Access(MethodAttributes access)
        {
            // Assembly and FamANDAssem both fall to INTERNAL.
            switch (access)
            {
                case MethodAttributes.Public:
                    return ModifierFlags.ModifierFlags.PUBLIC;
                case MethodAttributes.Family:
                    return ModifierFlags.ModifierFlags.PROTECTED;
                case MethodAttributes.FamORAssem:
                    return ModifierFlags.ModifierFlags.PROTECTED | ModifierFlags.ModifierFlags.INTERNAL;
                case MethodAttributes.Private:
                    return ModifierFlags.ModifierFlags.PRIVATE;
                default:
                    return ModifierFlags.ModifierFlags.INTERNAL;
            }
        }

        private static MemberFlags ConstraintFlags(Type parameter)
        {
            MemberFlags flags = MemberFlags.None;
            // Only the new() constraint is carried into the flags.
            if ((parameter.GenericParameterAttributes & GenericParameterAttributes.DefaultConstructorConstraint) != 0)
                flags |= MemberFlags.HasDefaultConstructor;
            return flags;
        }

        private static VarianceAndAddressFlags.EmitFlags Variance(Type parameter)
        {
            switch (parameter.GenericParameterAttributes & GenericParameterAttributes.VarianceMask)
            {
                case GenericParameterAttributes.Covariant:
                    return VarianceAndAddressFlags.EmitFlags.Covariant;
                case GenericParameterAttributes.Contravariant:
                    return VarianceAndAddressFlags.EmitFlags.Contravariant;
                default:
                    return VarianceAndAddressFlags.EmitFlags.None;
            }
        }

        /// <summary>
        /// Makes the descriptor of each core type the core library defines; importing the library
        /// then gives each its definition.
        /// </summary>
        private void CreateCoreTypes(Assembly core)
        {
            Pipeline.Stages.PipelineStage stage = module.GetStage();
            stage.Object = Builtin(core, typeof(object), FieldTypeCode.Object, TypeKind.Class);
            // These aliases share the descriptor itself, so configuring it during the import
            // updates every one of them.
            stage.NiO4qtMor7T = stage.Object;
            stage.StageNodeA = stage.Object;
            stage.ValueType = Builtin(core, typeof(ValueType), FieldTypeCode.ValueType, TypeKind.Class);
            stage.pBA4qUbktL1 = stage.ValueType;
            stage.StageNodeB = stage.ValueType;
            stage.EnumType = Builtin(core, typeof(Enum), FieldTypeCode.Enum, TypeKind.Class);
            stage.ArrayBaseType = Builtin(core, typeof(Array), FieldTypeCode.Array, TypeKind.Class);
            stage.FunctionType = Builtin(core, typeof(Delegate), FieldTypeCode.Delegate, TypeKind.Class);
            stage.StageNodeT = Builtin(core, typeof(MulticastDelegate), FieldTypeCode.MulticastDelegate, TypeKind.Class);
            stage.Void = Builtin(core, typeof(void), FieldTypeCode.Void, TypeKind.Void);
            stage.HkO4KD7DopU = stage.Void;
            stage.StageNodeU = stage.Void;
            stage.Boolean = Builtin(core, typeof(bool), FieldTypeCode.Boolean, TypeKind.Struct);
            stage.Char = Builtin(core, typeof(char), FieldTypeCode.Char, TypeKind.Struct);
            stage.SByte = Builtin(core, typeof(sbyte), FieldTypeCode.SByte, TypeKind.Struct);
            stage.Byte = Builtin(core, typeof(byte), FieldTypeCode.Byte, TypeKind.Struct);
            stage.Short = Builtin(core, typeof(short), FieldTypeCode.Int16, TypeKind.Struct);
            stage.UShort = Builtin(core, typeof(ushort), FieldTypeCode.UInt16, TypeKind.Struct);
            stage.Int32 = Builtin(core, typeof(int), FieldTypeCode.Int32, TypeKind.Struct);
            // The iterator class's disposing flag is typed with it: bool.
            stage.TkN4K4He9Ca = stage.Boolean;
            stage.UInt = Builtin(core, typeof(uint), FieldTypeCode.UInt32, TypeKind.Struct);
            stage.Long = Builtin(core, typeof(long), FieldTypeCode.Int64, TypeKind.Struct);
            stage.ULong = Builtin(core, typeof(ulong), FieldTypeCode.UInt64, TypeKind.Struct);
            stage.Float = Builtin(core, typeof(float), FieldTypeCode.Single, TypeKind.Struct);
            stage.Double = Builtin(core, typeof(double), FieldTypeCode.Double, TypeKind.Struct);
            stage.Decimal = Builtin(core, typeof(decimal), FieldTypeCode.Decimal, TypeKind.Struct);
            stage.StageNodeAa = Builtin(core, typeof(IntPtr), FieldTypeCode.IntPtr, TypeKind.Struct);
            // UIntPtr is registered so it is imported as a built-in, but it is stored on no stage
            // field.
            Builtin(core, typeof(UIntPtr), FieldTypeCode.UIntPtr, TypeKind.Struct);
            FieldDescriptor stringType = Builtin(core, typeof(string), FieldTypeCode.String, TypeKind.Class);
            stage.String = stringType;
            stage.FUE4Kln6Co9 = stringType;
            stage.SystemType = Builtin(core, typeof(Type), FieldTypeCode.Type, TypeKind.Class);
            // Not taken from this library: looked up by name later.
            stage.MethodInfoType = Lazy(typeof(MethodInfo), TypeKind.Class);
            stage.ConstructorInfoType = Lazy(typeof(ConstructorInfo), TypeKind.Class);
            stage.ReleaseType = Builtin(core, typeof(IDisposable), FieldTypeCode.Disposable, TypeKind.Interface);
            stage.h6S4KXpChm4 = stage.ReleaseType;
            // The types binary operators are promoted to and bound with: the operand types of the
            // predefined operators from the narrowest to the widest (bool last, for its logical
            // operators), and the predefined equality operators, each yielding bool. Decimal is
            // not among them: its operators are methods of the type, not instructions.
            stage.StageNodeD = stage.Int32;
            stage.StageNodeE = stage.UInt;
            stage.StageNodeF = stage.Long;
            stage.StageNodeG = stage.ULong;
            stage.StageNodeH = stage.Float;
            stage.StageNodeI = stage.Double;
            stage.StageNodeL = stage.Decimal;
            stage.StageNodeM = stage.Boolean;
            // Seven operand types, from int up to double, with bool last.
            stage.StageElementsA = new TypeInfo[] { stage.Int32, stage.UInt, stage.Long, stage.ULong, stage.Float, stage.Double, stage.Boolean };
            // Runs parallel to StageElementsA: entry i pairs type i with the equality operators
            // and a bool result, so entry 0 is int with bool.
            stage.UserDefinedOperators = new ExpressionRewriting.BinaryExpression.MemberEntry[stage.StageElementsA.Length];
            for (int i = 0; i < stage.StageElementsA.Length; i++)
            {
                stage.UserDefinedOperators[i] = new ExpressionRewriting.BinaryExpression.MemberEntry(stage.StageElementsA[i], ExpressionRewriting.BinaryExpression.BinaryOperator.EqualityMask, stage.Boolean);
            }
        }

        private FieldDescriptor Builtin(Assembly core, Type runtimeType, FieldTypeCode code, TypeKind kind)
        {
            // The library's own Type is looked up, because that is the object ImportTypes will
            // meet and CreateType will key on.
            Type type = core.GetType(runtimeType.FullName);
            if (type == null)
            {
                // When the library lacks the type, the stage field is left null and no descriptor
                // is registered.
                return null;
            }
            FieldDescriptor descriptor = new FieldDescriptor(kind, type.Namespace, type.Name, code);
            // The indexer replaces an earlier entry rather than throwing.
            builtins[type] = descriptor;
            return descriptor;
        }

        /// <summary>
        /// The core types that are no built-in types: the untyped collection interfaces, taken
        /// from the imported library; those that may be missing from it are looked up by name when
        /// first used.
        /// </summary>
        private void FillCoreTypes(Assembly library)
        {
            CoreTypes core = module.G7lnXCPPq9();
            // ImportType gives null if the library lacks the type.
            core.IEnumerableType = ImportType(library.GetType(typeof(System.Collections.IEnumerable).FullName));
            core.IEnumeratorType = ImportType(library.GetType(typeof(System.Collections.IEnumerator).FullName));
            core.ActionType = ImportType(library.GetType(typeof(Action).FullName));
            core.FuncType = ImportType(library.GetType(typeof(Func<>).FullName));
            Pipeline.Stages.PipelineStage stage = module.GetStage();
            stage.StageNodeAe = ImportType(library.GetType(typeof(Exception).FullName));
            // The type of null and dynamic are the compiler's own; dynamic is object at run time.
            stage.NullType = new FieldDescriptor(TypeKind.InternalCompilerType, string.Empty, string.Empty, FieldTypeCode.Null);
            FieldDescriptor dynamicType = new FieldDescriptor(TypeKind.InternalCompilerType, string.Empty, string.Empty, FieldTypeCode.Dynamic);
            // Dynamic takes object's state but keeps its own Dynamic type code.
            dynamicType.CopyFrom(stage.Object);
            stage.DynamicType = dynamicType;
            core.GenericIEnumerableType = Lazy(typeof(IEnumerable<>), TypeKind.Interface);
            core.GenericIEnumeratorType = Lazy(typeof(IEnumerator<>), TypeKind.Interface);
            core.Nullable = Lazy(typeof(Nullable<>), TypeKind.Struct);
            core.AsyncStateMachine = Lazy(typeof(System.Runtime.CompilerServices.IAsyncStateMachine), TypeKind.Interface);
            core.NotifyCompletion = Lazy(typeof(System.Runtime.CompilerServices.INotifyCompletion), TypeKind.Interface);
            core.CriticalNotifyCompletion = Lazy(typeof(System.Runtime.CompilerServices.ICriticalNotifyCompletion), TypeKind.Interface);
            core.VoidMethodBuilder = Lazy(typeof(System.Runtime.CompilerServices.AsyncVoidMethodBuilder), TypeKind.Struct);
            core.TaskMethodBuilder = Lazy(typeof(System.Runtime.CompilerServices.AsyncTaskMethodBuilder), TypeKind.Struct);
            core.GenericTaskMethodBuilder = Lazy(typeof(System.Runtime.CompilerServices.AsyncTaskMethodBuilder<>), TypeKind.Struct);
            core.Task = Lazy(typeof(System.Threading.Tasks.Task), TypeKind.Class);
            core.IAsyncResultType = Lazy(typeof(IAsyncResult), TypeKind.Interface);
            core.AsyncCallbackType = Lazy(typeof(AsyncCallback), TypeKind.Delegate);
            core.NotSupportedExceptionType = Lazy(typeof(NotSupportedException), TypeKind.Class);
            core.FormattableStringType = Lazy(typeof(FormattableString), TypeKind.Class);
            // Must come after the builder types and Exception are set above, because
            // ServiceHost.Fill reads core.VoidMethodBuilder, AsyncStateMachine and
            // stage.StageNodeAe.
            module.GetServices().Fill(module);
            module.CreatePredefinedAttributes();
            Type[] tuples = { typeof(ValueTuple<>), typeof(ValueTuple<,>), typeof(ValueTuple<,,>), typeof(ValueTuple<,,,>), typeof(ValueTuple<,,,,>), typeof(ValueTuple<,,,,,>), typeof(ValueTuple<,,,,,,>) };
            // core.Parameters[i] holds the ValueTuple of arity i + 1, so index 0 is ValueTuple`1
            // and index 6 is ValueTuple`7.
            for (int i = 0; i < tuples.Length; i++)
            {
                core.Parameters[i] = Lazy(tuples[i], TypeKind.Struct);
            }
            // The compare-exchange of an int with which an enumerable iterator's GetEnumerator
            // takes the first enumeration itself (-2 to 0).
            Type interlocked = library.GetType(typeof(System.Threading.Interlocked).FullName);
            Type int32 = library.GetType(typeof(int).FullName);
            // Chosen by the exact (ref int, int, int) signature. Null when Interlocked, Int32 or
            // that overload is missing.
            MethodInfo compareExchange = interlocked == null || int32 == null ? null : interlocked.GetMethod(nameof(System.Threading.Interlocked.CompareExchange), new Type[] { int32.MakeByRefType(), int32, int32 });
            if (compareExchange != null)
            {
                module.fR0457L91DA().InterlockedCompareExchange.Set((ModelMethods.AttributeBuilderSource)ImportMethod(compareExchange, ImportType(interlocked)));
            }
            // The constructors a decimal constant is built with: from an int, from a long, and
            // from its parts (three words, the sign and the scale).
            Type decimalType = library.GetType(typeof(decimal).FullName);
            Type[][] decimalParts = { new[] { int32 }, new[] { library.GetType(typeof(long).FullName) }, new[] { int32, int32, int32, library.GetType(typeof(bool).FullName), library.GetType(typeof(byte).FullName) } };
            // Paired by index with decimalParts: index 2, with three ints, a bool and a byte,
            // fills DecimalFromPartsConstructor.
            ModuleCompilation.PredefinedMember<ModelMethods.AttributeBuilderSource>[] decimalConstructors = { module.fR0457L91DA().DecimalFromIntConstructor, module.fR0457L91DA().DecimalFromLongConstructor, module.fR0457L91DA().DecimalFromPartsConstructor };
            // When the library has no decimal, the loop stops before its first step.
            for (int i = 0; decimalType != null && i < decimalParts.Length; i++)
            {
                ConstructorInfo constructor = decimalType.GetConstructor(decimalParts[i]);
                // A constructor the library lacks leaves its slot unset.
                if (constructor != null)
                {
                    decimalConstructors[i].Set((ModelMethods.AttributeBuilderSource)ImportMethod(constructor, stage.Decimal));
                }
            }
            // The Dispose that a using statement calls on release.
            MethodInfo dispose = library.GetType(typeof(IDisposable).FullName).GetMethod(nameof(IDisposable.Dispose), Type.EmptyTypes);
            // Without a parameterless Dispose, the slot stays unset.
            if (dispose != null)
            {
                module.fR0457L91DA().Dispose.Set((ModelMethods.AttributeBuilderSource)ImportMethod(dispose, stage.ReleaseType));
            }
        }

        /// <summary>
        /// Records the kind, namespace, tick-free name and arity without searching now:
        /// AsyncTaskMethodBuilder`1 becomes AsyncTaskMethodBuilder with arity 1.
        /// </summary>
        private WellKnownTypeLookups.LazySymbol Lazy(Type type, TypeKind kind)
        {
            string name = type.Name;
            int tick = name.IndexOf('`');
            return new WellKnownTypeLookups.LazySymbol(module, kind, type.Namespace, tick > 0 ? name.Substring(0, tick) : name, type.IsGenericTypeDefinition ? type.GetGenericArguments().Length : 0);
        }
    }
}
