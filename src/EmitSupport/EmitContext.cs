/*
 * One attribute applied in source ([Name(args)] on some declaration): the parser builds it, an
 * ItemCollection holds it for the declaration that owns it, Process resolves its attribute type
 * in the owner's context, and the owner's WriteDefinition receives it with the attribute
 * constructor and the encoded blob when it is emitted.
 */
using Context;
using ModelTypes;

namespace EmitSupport
{
    public class EmitContext
    {
        private readonly Syntax.ExpressionNode typeExpression;
        private readonly SourceLocation location;
        private EventHandling.HandlerOwner owner;
        private MemberContexts.VisitContext context;
        private bool resolveError;
        private readonly System.Collections.Generic.Dictionary<string, ConstantNodes.ConstantNode> namedValues = new System.Collections.Generic.Dictionary<string, ConstantNodes.ConstantNode>();

        /// <summary>
        /// The target specifier written before the attribute (assembly:, return: ...), or null.
        /// </summary>
        public string Name;

        /// <summary>
        /// The attribute class once Process has resolved it; null before, or when it failed.
        /// </summary>
        public TypeInfo AttributeType;

        /// <summary>
        /// The declaration kind the attribute is applied to (ReturnValue for a return: target).
        /// </summary>
        public System.AttributeTargets TargetKind;

        /// <summary>
        /// The attribute class, compared with the predefined attribute slots.
        /// </summary>
        public TypeInfo swqH7Nq0Kw
        {
            get { return AttributeType; }
        }

        public EmitContext(Syntax.ExpressionNode typeExpression, string name, SourceLocation location)
        {
            this.typeExpression = typeExpression;
            Name = name;
            this.location = location;
        }

        public SourceLocation GetLocation()
        {
            return location;
        }

        public SourceLocation aWkHFdRt6I()
        {
            return location;
        }

        /// <summary>
        /// The resolved attribute class, which lookups by attribute kind compare against.
        /// </summary>
        public TypeInfo GetKey()
        {
            return AttributeType;
        }

        /// <summary>
        /// The declaration the attribute stands on; set when the collection is attached.
        /// </summary>
        public EventHandling.HandlerOwner GetOwner()
        {
            return owner;
        }

        public void SetOwner(EventHandling.HandlerOwner value)
        {
            owner = value;
        }

        /// <summary>
        /// Resolves the attribute class in context for owner a.
        /// </summary>
        public void Process(EventHandling.HandlerOwner a, MemberContexts.VisitContext context)
        {
            owner = a;
            this.context = context;
            if (AttributeType == null && typeExpression != null)
            {
                AttributeType = typeExpression.Resolve(context, false);
                resolveError = AttributeType == null;
            }
        }

        /// <summary>
        /// An attribute whose class did not resolve is dropped from its collection.
        /// </summary>
        public bool IsAlive()
        {
            return AttributeType != null;
        }

        /// <summary>
        /// Emits the attribute on its owner: the attribute class's parameterless constructor with
        /// the blob of an argument-less attribute (prolog, no named arguments); nothing when the
        /// class did not resolve, has no such constructor or the owner takes no attributes.
        /// emitted is the map the collection checks for repeated attributes (null when there is
        /// only one attribute): the first attribute of each class is a key, and a repeat of a
        /// class that does not allow multiple uses is added to that key's list.
        /// </summary>
        public void CollectGroups(System.Collections.Generic.Dictionary<EmitContext, System.Collections.Generic.List<EmitContext>> emitted)
        {
            if (AttributeType == null)
            {
                return;
            }
            if (emitted != null)
            {
                EmitContext first = null;
                foreach (EmitContext key in emitted.Keys)
                {
                    if (key.AttributeType == AttributeType)
                    {
                        first = key;
                        break;
                    }
                }
                if (first == null)
                {
                    emitted.Add(this, null);
                }
                else if (!AllowsMultiple())
                {
                    if (emitted[first] == null)
                    {
                        emitted[first] = new System.Collections.Generic.List<EmitContext>();
                    }
                    emitted[first].Add(this);
                }
            }
            ModelMethods.AttributeBuilderSource constructor = MemberTables.BindingContext.Lookup(AttributeType, MemberFilters.FieldAccess.Constructor(Signatures.MethodSignature.CreateFromTypes(TypeInfo.EmptyTypes)), Bindings.BindingMode.DeclaredOnly) as ModelMethods.AttributeBuilderSource;
            LAGbpMl7ehLMrm3ihES.CustomAttributeTarget target = owner as LAGbpMl7ehLMrm3ihES.CustomAttributeTarget;
            if (constructor == null || target == null)
            {
                return;
            }
            target.WriteDefinition(this, constructor, new byte[] { 1, 0, 0, 0 }, context.GetCursor().GetPredefinedAttributes());
        }

        /// <summary>
        /// The value given to the named argument name, or null when the attribute sets none.
        /// </summary>
        public ConstantNodes.ConstantNode GetNamedValue(string name)
        {
            ConstantNodes.ConstantNode value;
            return namedValues.TryGetValue(name, out value) ? value : null;
        }

        /// <summary>
        /// The AttributeUsage of the attribute class or its nearest base that has one; without
        /// one an attribute may be applied once.
        /// </summary>
        private bool AllowsMultiple()
        {
            for (TypeInfo type = AttributeType; type != null; type = type.GetBaseType())
            {
                System.AttributeUsageAttribute usage = type.GetAttributeUsage(null);
                if (usage != null)
                {
                    return usage.AllowMultiple;
                }
            }
            return false;
        }

        private bool IsSecurityAttribute()
        {
            System.Type type = AttributeType == null ? null : AttributeType.GetClrType();
            return type != null && typeof(System.Security.Permissions.SecurityAttribute).IsAssignableFrom(type);
        }

        /// <summary>
        /// A security attribute is valid only with its SecurityAction as first argument; this one
        /// carries no arguments, so a security attribute draws error 7048 and none is valid.
        /// </summary>
        public bool ValidateSecurityAttribute()
        {
            if (IsSecurityAttribute())
            {
                GetDiagnostics().Error(7048, location, "{0}", AttributeType.GetName());
            }
            return false;
        }

        /// <summary>
        /// Whether the attribute class is a security attribute.
        /// </summary>
        public bool ymFHueRwvt()
        {
            return IsSecurityAttribute();
        }

        /// <summary>
        /// Adds the permission of a valid security attribute to the set of its action; no
        /// attribute without arguments is valid (ValidateSecurityAttribute), so this is never reached.
        /// </summary>
        public void AddSecurityPermission(ModelMethods.AttributeBuilderSource constructor, ref System.Collections.Generic.Dictionary<System.Security.Permissions.SecurityAction, System.Security.PermissionSet> permissions)
        {
            throw new System.InvalidOperationException(AttributeType.GetName());
        }

        /// <summary>
        /// Error 7070: a security attribute on a declaration that takes none.
        /// </summary>
        public void ReportMisplacedSecurityAttribute()
        {
            GetDiagnostics().Error(7070, location, "{0}", AttributeType.GetName());
        }

        /// <summary>
        /// Error 1970: the dynamic marker attribute written in source.
        /// </summary>
        public void ReportExplicitDynamicAttribute()
        {
            GetDiagnostics().Error(1970, location, "{0}", AttributeType.GetName());
        }

        /// <summary>
        /// Error 596: ComImport without a Guid attribute.
        /// </summary>
        public void ReportMissingGuid()
        {
            GetDiagnostics().Error(596, location, "{0}", AttributeType.GetName());
        }

        /// <summary>
        /// Ties the attribute to the context it is resolved in, without resolving it yet.
        /// </summary>
        public void AttachTo(MemberContexts.VisitContext context)
        {
            this.context = context;
        }

        /// <summary>
        /// True when the attribute class failed to resolve.
        /// </summary>
        public bool IsFlagged()
        {
            return resolveError;
        }

        /// <summary>
        /// Where reports about the attribute go: the sink of the module it was resolved in.
        /// </summary>
        public Sinks.DiagnosticSink GetDiagnostics()
        {
            return context.GetCursor().O2unWMou62();
        }

        /// <summary>
        /// The attribute as reports point at it.
        /// </summary>
        public SourceLocation GetId()
        {
            return location;
        }

        /// <summary>
        /// A copy for another declaration (a partial part, an accessor): same attribute, same
        /// resolution, no owner yet.
        /// </summary>
        public EmitContext Clone()
        {
            EmitContext copy = new EmitContext(typeExpression, Name, location);
            copy.AttributeType = AttributeType;
            return copy;
        }
    }
}
