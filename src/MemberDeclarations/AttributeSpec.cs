/*
 * Base of declared members that carry attributes and a signature (methods, properties,
 * accessors): explicit interface implementation, the early-defined flag, the declaring type and
 * the define / validate / register steps that the member kinds extend.
 */
using ModelTypes;
using VarianceAndAddressFlags;

namespace MemberDeclarations
{
    public abstract class AttributeSpec : MemberModel.CacheBackend
    {
        /// <summary>
        /// The interface named in an explicit implementation (I.M), otherwise null.
        /// </summary>
        public TypeInfo InterfaceType;
        public bool IsExplicitImpl;
        /// <summary>
        /// Members defined before the rest of their type (ProxyTypeBase defines them first).
        /// </summary>
        public bool IsEarly;
        /// <summary>
        /// The model member that stands for this declaration once it is defined.
        /// </summary>
        public ModelMembers.ArrayNode ModelMember;
        protected TypeInfo declaringType;
        protected bool isGlobal;
        protected TypeEmit.TypeParameterSet genericArguments;
        private bool defined;
        private bool defineResult;
        /// <summary>
        /// The name the member is declared with (with its interface part when explicit).
        /// </summary>
        protected MemberNames.CacheOptions memberName;

        protected AttributeSpec()
        {
        }

        /// <summary>
        /// A member declared in declaringType with its modifiers; access modifiers written on
        /// the member itself (accessModifiers) replace the access part. Name, type parameters and
        /// location come from cacheOptions.
        /// </summary>
        protected AttributeSpec(Emit.Generated.ProxyTypeBase declaringType, Syntax.ExpressionNode expression,
            ModifierFlags.ModifierFlags modifiers, ModifierFlags.ModifierFlags accessModifiers,
            MemberNames.CacheOptions cacheOptions, ItemRegistry.ItemCollection items)
        {
            ContainingType = declaringType;
            Parent = declaringType;
            this.declaringType = declaringType == null ? null : declaringType.Parent;
            this.modifiers = modifiers;
            if ((accessModifiers & ModifierFlags.ModifierFlags.AccessibilityMask) != 0)
            {
                this.modifiers = (modifiers & ~ModifierFlags.ModifierFlags.AccessibilityMask) | (accessModifiers & ModifierFlags.ModifierFlags.AccessibilityMask);
            }
            memberName = cacheOptions;
            if (cacheOptions != null)
            {
                name = cacheOptions.Name;
                location = cacheOptions.Location;
                genericArguments = cacheOptions.TypeParameters;
                IsExplicitImpl = cacheOptions.ExplicitInterface != null;
            }
        }

        public virtual EmitFlags GetMemberKind()
        {
            return default(EmitFlags);
        }

        public virtual string GetDisplayName()
        {
            return GetName();
        }

        public string ToString2()
        {
            return Describe();
        }

        public string GetFullName()
        {
            return Describe();
        }

        public TypeInfo GetOwner()
        {
            return declaringType;
        }

        public string Suffix()
        {
            return GetName();
        }

        public Context.SourceLocation GetSourceLocation()
        {
            return GetLocation();
        }

        /// <summary>
        /// The member's own type parameters; an empty set for non-generic members.
        /// </summary>
        public TypeEmit.TypeParameterSet GetGenericArguments()
        {
            if (genericArguments == null)
            {
                genericArguments = new TypeEmit.TypeParameterSet();
            }
            return genericArguments;
        }

        /// <summary>
        /// Runs CanAccess and Validate once; later calls report the first result.
        /// </summary>
        public override bool Define()
        {
            if (defined)
            {
                return defineResult;
            }
            defined = true;
            defineResult = CheckMemberAccess() && Validate();
            return defineResult;
        }

        protected virtual bool CheckMemberAccess()
        {
            return CanAccess();
        }

        protected virtual bool CanAccess()
        {
            return declaringType == null || declaringType.IsAccessible();
        }

        protected new virtual bool Validate()
        {
            return true;
        }

        protected virtual bool IsMatch(ModelMembers.ArrayNode returnType)
        {
            return returnType != null;
        }

        public virtual void Detach()
        {
            ModelMember = null;
        }

        public virtual void Register()
        {
            Flags &= ~EntryFlags.Generated;
        }

        /// <summary>
        /// Where the member's diagnostics go.
        /// </summary>
        public Sinks.DiagnosticSink GetLog()
        {
            return FindDiagnosticSink();
        }

        // A member is looked up in like its declaring type, except that its own type parameters
        // come first.

        public override TypeEmit.TypeParameterSet GetSourceSpan()
        {
            return genericArguments ?? base.GetSourceSpan();
        }

        public override Syntax.ExpressionNode EvaluateQuery(string name, int arity, Lookup.BindingKind kind, Context.SourceLocation location)
        {
            if (arity == 0 && genericArguments != null)
            {
                TypeParameterDeclarations.CallNode parameter = genericArguments.FindByName(name);
                if (parameter != null)
                {
                    return new Metadata.Helpers.TypeLookup(parameter, location);
                }
            }
            return base.EvaluateQuery(name, arity, kind, location);
        }

        protected static bool IsCompatible(object member, object type)
        {
            TypeInfo returnType = type as TypeInfo;
            return returnType == null || !returnType.IsInvalid();
        }

        protected static bool IsAccessible(object signature)
        {
            ParameterLists.ContextHandle handle = signature as ParameterLists.ContextHandle;
            return handle == null || !handle.IsInvalid();
        }

        /// <summary>
        /// Marks the member as not matching its return type; Validate then rejects it.
        /// </summary>
        protected void ReportMismatch(object member, object type)
        {
            ModelMember = null;
        }

        /// <summary>
        /// The name the member is declared with.
        /// </summary>
        public MemberNames.CacheOptions GetDeclaredName()
        {
            return memberName;
        }

        /// <summary>
        /// The member's own name, without the interface an explicit implementation names.
        /// </summary>
        public string tYOgkbDfED()
        {
            return GetName();
        }

        /// <summary>
        /// IsExplicitImpl under the name accessor emission reads it by.
        /// </summary>
        public bool pnegz459GQ
        {
            get { return IsExplicitImpl; }
        }
    }
}
