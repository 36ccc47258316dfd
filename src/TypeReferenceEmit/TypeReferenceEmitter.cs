/*
 * Resolves each emitter's pending expression against a BindingScope and reports results that are
 * missing or of the wrong kind through O2unWMou62().QtI4BKvky1N, passing a numeric code, the
 * emitter's location and a string-table text. MemberEmitterBase owns the shared Pending field. Its
 * Resolve fills Pending by simplifying the context, and the derived Resolve methods run that step
 * first and then inspect the result. LocalSignatureEmitter and FallbackEmitter replace that step
 * entirely, the latter searching outward through enclosing scopes via ScopeWrapper. Separately,
 * ParameterAttributeWriter puts attribute blobs on a ParameterBuilder, and DefaultValueParameter
 * hands out a stored default.
 */
using System.Reflection.Emit;
using App.Trees;
using AttributeEmission;
using NamespaceExpressions;
using CompilationContexts;
using Configuration;
using Context;
using Descriptors;
using ModelTypes;
using LocatedNames;
using EventHandling;
using Hosting;
using LAGbpMl7ehLMrm3ihES;
using MemberModel;
using Messages;
using ModelMethods;
using MethodDispatch;
using NameExpressions;
using MemberContexts;
using Rewriting;
using Syntax;
using TypeEmit;
using ParameterDeclarations;

namespace TypeReferenceEmit
{
    public class TypeReferenceEmitter : EmitterCore.MemberEmitterBase
    {
        public TypeReferenceEmitter(ExpressionNode a, SourceLocation b) : base(a, b) {
        }

        public override void Resolve(BindingScope a)
        {
            base.Resolve(a);

            // A BindingNode is the accepted outcome and stays in Pending untouched.
            if (this.Pending is BindingNode)
                return;

            // A null Pending returns silently. Any other value is rejected: its type is captured
            // first, then Pending is cleared, so PendingItem reports null afterwards.
            if (this.Pending != null)
            {
                Binder e = a.Host().FindModule();
                TypeInfo b = this.Pending.Type;
                this.Pending = null;
                // The rejected type goes to BbP4BXOnDa0 before the report, whose last argument is
                // b.GetDiagnosticText().
                e.O2unWMou62().BbP4BXOnDa0(b);
                e.O2unWMou62().QtI4BKvky1N(138, this.Location(), StringTable.XXj41KveaYT(152870), b.GetDiagnosticText());
            }
        }
    }
}

namespace ItemEmit
{
    internal class ItemEmitter : EmitterCore.MemberEmitterBase
    {
        public ItemEmitter(ExpressionNode a, SourceLocation b) : base(a, b) {
        }

        public override void Resolve(BindingScope a)
        {
            BindingNode b;

            base.Resolve(a);

            // Here the logic is reversed: only a BindingNode is reported, and b is assigned only
            // once Pending is known to be non-null. Unlike TypeReferenceEmitter, Pending is kept
            // after the report.
            if (this.Pending == null || (b = this.Pending as BindingNode) == null)
            {
                return;
            }

            a.Host().FindModule().O2unWMou62().QtI4BKvky1N(7007, this.Location(), StringTable.XXj41KveaYT(153112), b.Describe());
        }
    }
}

namespace EmitterCore
{
    public partial class MemberEmitterBase
    {
        private readonly ExpressionNode context;
        private readonly SourceLocation location;
        /// <summary>
        /// Null until Resolve runs. Subclasses overwrite or clear it, and ToString requires it to
        /// be non-null.
        /// </summary>
        protected ExpressionNode Pending;

        /// <summary>
        /// The base class has no span. FallbackEmitter supplies one, and LocalSignatureEmitter
        /// depends on that.
        /// </summary>
        public virtual SourceSpan Span()
        {
            return null;
        }

        public SourceLocation Location()
        {
            return location;
        }

        public ExpressionNode Context()
        {
            return context;
        }

        public ExpressionNode PendingItem()
        {
            return Pending;
        }

        public string GetContextName()
        {
            return context.ToString();
        }

        /// <summary>
        /// Derived emitters call this first and then judge the result it leaves in Pending.
        /// </summary>
        public virtual void Resolve(BindingScope a)
        {
            this.Pending = context.Simplify(a, false);
        }

        public override string ToString()
        {
            return Pending.ToString();
        }
    }
}

namespace LocalEmit
{
    public class LocalSignatureEmitter : FallbackEmit.FallbackEmitter
    {
        /// <summary>
        /// The base context is null, so this class never runs the base Resolve, which would call
        /// Simplify on it.
        /// </summary>
        public LocalSignatureEmitter(SourceSpan a, SourceLocation b) : base(a, null, b) {
        }

        /// <summary>
        /// The span's Value text is the lookup key. A hit becomes a BindingNode, which
        /// TypeReferenceEmitter treats as valid. A miss reports code 430 with that key and leaves
        /// Pending unchanged.
        /// </summary>
        public override void Resolve(BindingScope a)
        {
            TreeNode b;

            if ((b = a.Host().GetExternAliasNamespace(this.Span().Value)) != null)
            {
                this.Pending = new BindingNode(b, this.Location());
                return;
            }

            a.Host().FindModule().O2unWMou62().QtI4BKvky1N(430, this.Location(), StringTable.XXj41KveaYT(153374), this.Span().Value);
        }
    }
}

namespace FallbackEmit
{
    public partial class FallbackEmitter : TypeReferenceEmit.TypeReferenceEmitter
    {
        private readonly SourceSpan span;

        public override SourceSpan Span()
        {
            return span;
        }

        public override void Resolve(BindingScope a)
        {
            // Pending is never left null: if simplification yields nothing, a PassthroughNode
            // built from TypeDescriptor.Septenary and Context().m7vyGV3LWM() stands in.
            // TypeReferenceEmitter's checks are bypassed because the base is not called.
            this.Pending = Context().Simplify(new ScopeWrapper(a), false) ?? new PassthroughNode(TypeDescriptor.Septenary, Context().m7vyGV3LWM());
        }

        public partial struct ScopeWrapper : VisitContext, BindingContext
        {
            private readonly BindingScope scope;
            
            public ScopeWrapper(BindingScope a)
            {
                scope = a;
            }

            /// <summary>
            /// The members unrelated to lookup return null or false, so the wrapper offers no
            /// definition, parent, metadata or nesting.
            /// </summary>
            public TypeInfo GetDocumentRange()
            {
                return null;
            }

            public TypeParameterSet GetSourceSpan()
            {
                return null;
            }

            public CacheBackend GetStringTable()
            {
                return null;
            }

            public bool IsEmpty()
            {
                return false;
            }

            public ModuleCompilation.EmitContext GetCursor()
            {
                return scope.Host();
            }

            public CallContext LookupEntry(string a, int b)
            {
                return null;
            }

            /// <summary>
            /// The order of checks is: GetDeclaredNamespace's lookup, then LookupAlias, then the enclosing
            /// chain, then EnclosingScope. The first non-null result wins.
            /// </summary>
            public ExpressionNode EvaluateQuery(string a, int b, Lookup.BindingKind c, SourceLocation e)
            {
                ExpressionNode i = scope.GetDeclaredNamespace().LookupTypeOrNamespace(scope, a, b, c, e);
                if (i != null)
                    return i;

                i = scope.LookupAlias(a);
                if (i != null)
                    return i;

                if (scope.GetDeclaredName() == null)
                    return null;

                // Two chains advance in lockstep. s follows VNC81qbyLr and o follows GetParent,
                // and each o is queried with this wrapper. If s has two links, o is queried at
                // most twice.
                NamespaceScopes.LookupScope o = scope.GetDeclaredNamespace().GetParent();
                MemberNames.CacheOptions s = scope.GetDeclaredName().VNC81qbyLr;
                while (s != null)
                {
                    if ((i = o.LookupTypeOrNamespace(this, a, b, c, e)) != null)
                        return i;

                    s = s.VNC81qbyLr;
                    o = o.GetParent();
                }

                // This is the last resort. It yields null when EnclosingScope is null.
                return scope.EnclosingScope?.EvaluateQuery(a, b, c, e);
            }

            public ExpressionNode FindByName(string a)
            {
                return scope.LookupType(a);
            }
        }
    }
}

namespace AttributeEmit
{
    public abstract class ParameterAttributeWriter : CustomAttributeTarget
    {
        protected ParameterBuilder Builder;
        
        /// <summary>
        /// Exactly one of three outcomes occurs, tested in this order.
        /// </summary>
        public override void WriteDefinition(EmitSupport.EmitContext a, AttributeBuilderSource b, byte[] c, AttributeRegistry e)
        {
            if (a.ymFHueRwvt())
            {
                a.ReportMisplacedSecurityAttribute();
                return;
            }

            if (a.swqH7Nq0Kw == e.ModuleEmitter)
            {
                a.ReportExplicitDynamicAttribute();
                return;
            }

            // Builder is never assigned in this class, so a subclass must set it before this point
            // is reached.
            Builder.SetCustomAttribute((System.Reflection.ConstructorInfo)b.NcX4wliuHOS(), c);
        }
        
        public ParameterBuilder CurrentBuilder()
        {
            return Builder;
        }

        public override bool CanAccept()
        {
            return false;
        }

        /// <summary>
        /// Being protected and abstract, the class is only built through subclasses.
        /// </summary>
        protected ParameterAttributeWriter() {
        }
    }
}

namespace ConstantEmit
{
    internal class ConstantAttributeWriter : AttributeEmit.ParameterAttributeWriter
    {
        private CacheBackend cache;

        /// <summary>
        /// Writes onto the return parameter (position 0) of method; cache is the declaration whose
        /// diagnostics are reported.
        /// </summary>
        public ConstantAttributeWriter(CacheBackend a, MethodBuilder b, SourceLocation c)
        {
            this.cache = a;
            this.Builder = b.DefineParameter(0, System.Reflection.ParameterAttributes.Retval, null);
        }
        
        public override void WriteDefinition(EmitSupport.EmitContext a, AttributeBuilderSource b, byte[] c, AttributeRegistry e)
        {
            // The report does not stop the write, and execution continues below.
            if (a.swqH7Nq0Kw == e.CLSCompliantAttribute)
            {
                cache.FindModule().O2unWMou62().ct44BWC4fBr(3023, 1, a.aWkHFdRt6I(), StringTable.XXj41KveaYT(153576));
            }

            // Without a builder, the base call is skipped so that SetCustomAttribute is never
            // invoked on null.
            if (Builder == null)
            {
                return;
            }
            
            base.WriteDefinition(a, b, c, e);
        }
        
        public override System.AttributeTargets GetAttributeTargets()
        {
            // The attributes apply to a return value, which matches the parameter builder the base
            // writes to.
            return System.AttributeTargets.ReturnValue;
        }
        
        public override string[] GetNames()
        {
            return null;
        }
    }
}

namespace DefaultValueEmit
{
    public class DefaultValueParameter : Argument
    {
        /// <summary>
        /// The first and fourth base arguments are null and the binding kind is NONE, so only the
        /// name and location are set.
        /// </summary>
        public DefaultValueParameter(string a, SourceLocation b) : base(null, a, Argument.BindingKind.NONE, null, b)
        {
        }

        /// <summary>
        /// With no stored value, this throws ConfigurationException, formatted with NdwaPBBGKFe().
        /// Otherwise it records b in defaultValuePosition and returns the stored value, so b is recorded
        /// only on success.
        /// </summary>
        public override TypeInfo GetDefaultValue(VisitContext a, int b)
        {
            if (this.defaultValue == null)
            {
                throw new ConfigurationException(StringTable.XXj41KveaYT(153788), new object[] { this.NdwaPBBGKFe() });
            }

            this.defaultValuePosition = b;
            return this.defaultValue;
            }

        /// <summary>
        /// This must be called before GetDefaultValue. Storing null makes the next call throw.
        /// </summary>
        public void SetDefaultValue(TypeInfo a)
        {
            this.defaultValue = a;
        }
    }
}
