/*
 * A bound method or constructor as emission sees it: the member model of a method, holding the
 * reflection object (MethodInfo or ConstructorInfo, a builder while the method is being emitted)
 * that IL and custom-attribute blobs refer to.
 */
using System.Reflection;

namespace ModelMethods
{
    public class AttributeBuilderSource : ModelMembers.ArrayNode, IAttributeSource
    {
        /// <summary>
        /// The MethodInfo or ConstructorInfo this method emits as; null until it is defined.
        /// </summary>
        protected MethodBase info;

        /// <summary>
        /// The parameter list.
        /// </summary>
        protected ParameterLists.ContextHandle parameters;

        /// <summary>
        /// Set when this method is a property or event accessor.
        /// </summary>
        protected bool isAccessor;

        /// <summary>
        /// The declaration this method was compiled from; null for imported methods.
        /// </summary>
        protected MemberModel.CacheBackend definition;

        public AttributeBuilderSource()
        {
        }

        public AttributeBuilderSource(MemberModel.CacheBackend definition, ParameterLists.ContextHandle parameters)
        {
            this.definition = definition;
            this.parameters = parameters;
            if (definition != null)
            {
                SetName(definition.GetName());
            }
        }

        public MemberModel.CacheBackend GetDefinition()
        {
            return definition;
        }

        public MemberModel.CacheBackend GetMemberDefinition()
        {
            return definition;
        }

        public ParameterLists.ContextHandle GetContext()
        {
            return parameters;
        }

        /// <summary>
        /// The return type.
        /// </summary>
        public ModelTypes.TypeInfo GetOwner()
        {
            return GetElementType();
        }

        public ParameterLists.ContextHandle GetParameters()
        {
            return parameters;
        }

        /// <summary>
        /// The method as diagnostics name it.
        /// </summary>
        public string ToString2()
        {
            return GetDiagnosticText();
        }

        /// <summary>
        /// The name as declared, before any accessor or interface prefix.
        /// </summary>
        public string GetDeclaredName()
        {
            return GetMemberName();
        }

        public MethodBase GetMetaInfo()
        {
            return Info();
        }

        public ParameterLists.ContextHandle KQba6DhrOSg()
        {
            return parameters;
        }

        public void SetParameters(ParameterLists.ContextHandle value)
        {
            parameters = value;
        }

        public void SetIsAccessor(bool value)
        {
            isAccessor = value;
        }

        public bool IsAccessor()
        {
            return isAccessor;
        }

        public ModifierFlags.ModifierFlags kTV0r8li2E()
        {
            return modifiers;
        }

        public void SetModifiers(ModifierFlags.ModifierFlags value)
        {
            modifiers = value;
        }

        /// <summary>
        /// The emitted member, as a MethodBase; callers cast it to the kind they expect.
        /// </summary>
        public MethodBase NcX4wliuHOS()
        {
            return Info();
        }

        /// <summary>
        /// This generic method instantiated with typeArguments: same name, parameters and
        /// modifiers, and the constructed MethodInfo. context is the generic context the
        /// arguments are read in.
        /// </summary>
        public AttributeBuilderSource MakeGeneric(object context, ModelTypes.TypeInfo[] typeArguments)
        {
            System.Type[] types = new System.Type[typeArguments.Length];
            for (int i = 0; i < typeArguments.Length; i++)
            {
                types[i] = typeArguments[i].GetSystemType();
            }
            AttributeBuilderSource result = (AttributeBuilderSource)MemberwiseClone();
            result.info = ((MethodInfo)Info()).MakeGenericMethod(types);
            result.typeArguments = typeArguments;
            // The parameter and return types take the type arguments in place of the type
            // parameters.
            Cursors.FieldCursor map = new Cursors.FieldCursor(GetParameterTypes(), typeArguments);
            if (parameters != null)
            {
                ModelTypes.TypeInfo[] parameterTypes = parameters.GetTypes();
                ModelTypes.TypeInfo[] mapped = new ModelTypes.TypeInfo[parameterTypes.Length];
                for (int i = 0; i < mapped.Length; i++)
                {
                    mapped[i] = map.MapType(context, parameterTypes[i]);
                }
                result.parameters = new Signatures.MethodSignature(parameters.GetParameters(), mapped);
            }
            result.SetElementType(map.MapType(context, GetElementType()));
            return result;
        }

        /// <summary>
        /// The generic method definition type inference works on: this method, as MakeGeneric
        /// makes instances by copying it.
        /// </summary>
        public AttributeBuilderSource GetSignature()
        {
            return this;
        }

        /// <summary>
        /// The type parameters of a generic method definition, by position, as they stand in its
        /// parameter and return types (a type parameter that stands in none is null); none for
        /// another method.
        /// </summary>
        public ModelTypes.TypeInfo[] GetParameterTypes()
        {
            MethodInfo method = Info() as MethodInfo;
            if (method == null || !method.IsGenericMethodDefinition)
            {
                return ModelTypes.TypeInfo.EmptyTypes;
            }
            ModelTypes.TypeInfo[] result = new ModelTypes.TypeInfo[method.GetGenericArguments().Length];
            if (parameters != null)
            {
                foreach (ModelTypes.TypeInfo type in parameters.GetTypes())
                {
                    CollectTypeParameters(type, result);
                }
            }
            CollectTypeParameters(GetElementType(), result);
            return result;
        }

        private static void CollectTypeParameters(ModelTypes.TypeInfo type, ModelTypes.TypeInfo[] result)
        {
            if (type == null)
            {
                return;
            }
            if (type.IsGenericParameter())
            {
                System.Type clrType = type.GetClrType();
                if (clrType != null && clrType.IsGenericParameter && clrType.DeclaringMethod != null && clrType.GenericParameterPosition < result.Length)
                {
                    result[clrType.GenericParameterPosition] = type;
                }
                return;
            }
            ModelTypes.TypeInfo element = type.GetElementType();
            if (element != null && (object)element != type)
            {
                CollectTypeParameters(element, result);
            }
            foreach (ModelTypes.TypeInfo argument in type.GetTypeArguments() ?? ModelTypes.TypeInfo.EmptyTypes)
            {
                CollectTypeParameters(argument, result);
            }
        }

        public void SetInfo(MethodBase value)
        {
            info = value;
        }

        public MethodBase GetInfo()
        {
            return Info();
        }

        /// <summary>
        /// The constructor SetCustomAttribute needs; throws InvalidCastException when this method
        /// is not a constructor.
        /// </summary>
        public ConstructorInfo GetConstructor()
        {
            return (ConstructorInfo)Info();
        }

        public MethodInfo GetMethod()
        {
            return (MethodInfo)Info();
        }

        /// <summary>
        /// The type arguments of a generic method instantiated by MakeGeneric; null otherwise.
        /// </summary>
        protected ModelTypes.TypeInfo[] typeArguments;

        public ModelTypes.TypeInfo[] GetTypeArguments()
        {
            return typeArguments;
        }

        /// <summary>
        /// A generic method, instantiated or not.
        /// </summary>
        public bool IsGeneric()
        {
            return GetCount() > 0 || typeArguments != null;
        }

        public bool IsVirtual()
        {
            return (modifiers & (ModifierFlags.ModifierFlags.VIRTUAL | ModifierFlags.ModifierFlags.ABSTRACT | ModifierFlags.ModifierFlags.OVERRIDE)) != 0;
        }

        public ParameterLists.ContextHandle GetParameterList()
        {
            return parameters;
        }

        public MethodBase GetMethodBase()
        {
            return Info();
        }

        public AttributeBuilderSource Instantiate(object context, ModelTypes.TypeInfo[] typeArguments)
        {
            return MakeGeneric(context, typeArguments);
        }

        /// <summary>
        /// Whether code bound with options may call this method: public and internal methods
        /// always (one assembly is compiled), others only from inside their declaring type.
        /// </summary>
        public bool IsAccessibleFrom(Data.Options.OptionSet options)
        {
            if ((modifiers & (ModifierFlags.ModifierFlags.PUBLIC | ModifierFlags.ModifierFlags.INTERNAL)) != 0)
            {
                return true;
            }
            return ReferenceEquals(GetDeclaringType(), options.GetDocumentRange());
        }

        /// <summary>
        /// Reports at location the use of this method when it is marked obsolete. Only imported
        /// methods carry readable attributes; methods being compiled are not checked here.
        /// </summary>
        public void Check(Data.Options.OptionSet options, Context.SourceLocation location)
        {
            // A member of a constructed type carries its definition's attributes.
            MethodBase declared = constructedFrom != null ? constructedFrom.GetInfo() : info;
            if (declared == null || declared is System.Reflection.Emit.MethodBuilder || declared is System.Reflection.Emit.ConstructorBuilder)
            {
                return;
            }
            System.ObsoleteAttribute obsolete = (System.ObsoleteAttribute)System.Attribute.GetCustomAttribute(declared, typeof(System.ObsoleteAttribute), false);
            if (obsolete != null)
            {
                ObsoleteReporting.ObsoleteReporter.ReportObsolete(obsolete, GetDiagnosticText(), location, options.GetSiblingCursor());
            }
        }

        public MethodInfo GetMethodInfo()
        {
            return (MethodInfo)Info();
        }

        public ModelTypes.TypeInfo GetReturnType()
        {
            return GetElementType();
        }

        /// <summary>
        /// The return value as a parameter-like slot: its type.
        /// </summary>
        public ReturnValue GetReturnInfo()
        {
            return new ReturnValue(GetElementType());
        }

        /// <summary>
        /// The method of the generic definition this one is the copy of, as a member of a
        /// constructed type (Substitute); null otherwise.
        /// </summary>
        private AttributeBuilderSource constructedFrom;

        /// <summary>
        /// The copy of this method as a member of a constructed type: parameter and return types
        /// take the type arguments, and the reflection object is the method of the constructed
        /// runtime type (its declaring type's), read on first use, since a method being compiled
        /// has its builder only once it is defined.
        /// </summary>
        public override ModelMembers.ArrayNode Substitute(Metadata.Signatures.MethodSignature signature)
        {
            AttributeBuilderSource copy = (AttributeBuilderSource)base.Substitute(signature);
            if (parameters != null)
            {
                ModelTypes.TypeInfo[] parameterTypes = parameters.GetTypes();
                ModelTypes.TypeInfo[] mapped = new ModelTypes.TypeInfo[parameterTypes.Length];
                for (int i = 0; i < mapped.Length; i++)
                {
                    mapped[i] = signature.ResolveType(parameterTypes[i]);
                }
                copy.parameters = new Signatures.MethodSignature(parameters.GetParameters(), mapped);
            }
            copy.info = null;
            copy.constructedFrom = this;
            return copy;
        }

        private MethodBase Info()
        {
            if (info == null && constructedFrom != null)
            {
                MethodBase open = constructedFrom.GetInfo();
                if (open != null)
                {
                    info = OnConstructedType(open, GetDeclaringType().TypeFromHandle());
                }
            }
            return info;
        }

        /// <summary>
        /// A method of a generic type definition as a member of an instance of it: through its
        /// handle on a runtime type, through TypeBuilder where the instance involves types being
        /// built.
        /// </summary>
        public static MethodBase OnConstructedType(MethodBase open, System.Type constructed)
        {
            if (IsRuntimeType(constructed))
            {
                return MethodBase.GetMethodFromHandle(open.MethodHandle, constructed.TypeHandle);
            }
            ConstructorInfo constructor = open as ConstructorInfo;
            if (constructor != null)
            {
                return System.Reflection.Emit.TypeBuilder.GetConstructor(constructed, constructor);
            }
            return System.Reflection.Emit.TypeBuilder.GetMethod(constructed, (MethodInfo)open);
        }

        /// <summary>
        /// A type the runtime has loaded (no builder in it), whose members have handles.
        /// </summary>
        public static bool IsRuntimeType(System.Type type)
        {
            return type.GetType() == typeof(object).GetType();
        }

        public sealed class ReturnValue
        {
            private readonly ModelTypes.TypeInfo valueType;

            public ReturnValue(ModelTypes.TypeInfo valueType)
            {
                this.valueType = valueType;
            }

            public ModelTypes.TypeInfo GetValueType()
            {
                return valueType;
            }
        }
    }
}
