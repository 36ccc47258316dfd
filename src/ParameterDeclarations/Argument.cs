/*
 * One declared parameter of a method signature: its type expression, name, binding kind (ref, out,
 * params, this), attributes and location. MethodSignature holds these in its Parameters array.
 * Resolving gives the parameter type, defining gives the ParameterBuilder of the method being
 * built, and an optional parameter can carry a default value.
 */
using System.Reflection.Emit;
using AttributeEmission;
using Context;
using Data.Options;
using ModelTypes;
using ItemRegistry;
using MemberContexts;
using Syntax;
using ExpressionModel;

namespace ParameterDeclarations
{
    public class Argument : SignatureParameters.TypeReference
    {
        [System.Flags]
        public enum BindingKind
        {
            NONE = 0,
            // The first commit masks a kind with 6 for ref and out (a delegate's begin and end
            // parameters, signature comparison).
            PARAMS = 1,
            REF = 2,
            OUT = 4,
            RefOutMask = REF | OUT,
            This = 8
        }

        public ExpressionNode Type;
        private string name;
        private readonly BindingKind kind;
        private readonly ItemCollection attributes;
        private readonly SourceLocation location;
        private int index;

        /// <summary>
        /// The parameter type once Resolve has run; null before, or when it did not resolve.
        /// </summary>
        protected TypeInfo ResolvedType;

        /// <summary>
        /// The parameter of the method being built, once DefineParameter has run.
        /// </summary>
        protected ParameterBuilder builder;

        /// <summary>
        /// The default value stored by SetDefaultValue, and the index it was last read for.
        /// </summary>
        protected TypeInfo defaultValue;
        protected int defaultValuePosition;

        public Argument(ExpressionNode type, string name, BindingKind kind, ItemCollection attributes, SourceLocation location)
        {
            Type = type;
            this.name = name;
            this.kind = kind;
            this.attributes = attributes;
            this.location = location;
        }

        public string GetName()
        {
            return name;
        }

        public string Name
        {
            get { return name; }
        }

        public string NdwaPBBGKFe()
        {
            return name;
        }

        public void SetName(string value)
        {
            name = value;
        }

        public SourceLocation GetLocation()
        {
            return location;
        }

        /// <summary>
        /// The CLS check of the parameter, made when its member is checked: a resolved type that
        /// is not CLS-compliant gets warning 3001 through the context's diagnostics.
        /// </summary>
        public void Visit(VisitContext context)
        {
            if (ResolvedType == null || ResolvedType.IsClsCompliant())
                return;
            Sinks.DiagnosticSink sink = context.GetStringTable() == null ? null : context.GetStringTable().FindDiagnosticSink();
            if (sink != null)
                sink.ReportWarning(3001, 1, location, "{0}", ResolvedType.GetFullName());
        }

        public BindingKind GetBindingKind()
        {
            return kind;
        }

        public BindingKind GetModifiers()
        {
            return kind;
        }

        public BindingKind y09agIGNjhf()
        {
            return kind;
        }

        public BindingKind GetFlags()
        {
            return kind;
        }

        public void SetIndex(int value)
        {
            index = value;
        }

        public ItemCollection GetAttributes()
        {
            return attributes;
        }

        public ItemCollection YtjaM8i0P6B()
        {
            return attributes;
        }

        public TypeInfo GetTypeInfo()
        {
            return ResolvedType;
        }

        /// <summary>
        /// Only params arrays carry an attribute of their own, so only they need an option set when
        /// the signature applies attributes.
        /// </summary>
        public virtual bool RequiresOptions()
        {
            return (kind & BindingKind.PARAMS) != 0;
        }

        /// <summary>
        /// Resolves the attributes written on the parameter.
        /// </summary>
        public void ApplyAttributes(OptionSet options)
        {
            if (attributes != null)
                attributes.ProcessAll(null, options);
        }

        public TypeInfo Resolve(VisitContext context, int position)
        {
            return ResolveMethod(context, position);
        }

        /// <summary>
        /// Resolves the type expression and keeps the result with the parameter's position.
        /// </summary>
        public virtual TypeInfo ResolveMethod(VisitContext context, int position)
        {
            index = position;
            ResolvedType = Type.Resolve(context);
            return ResolvedType;
        }

        public void DefineParameter(MethodBuilder method, ConstructorBuilder constructor, int position, AttributeRegistry registry)
        {
            EmitBody(method, constructor, position, registry);
        }

        /// <summary>
        /// Defines the parameter on whichever of the method or constructor is being built; position
        /// counts from 1, since 0 is the return value. Out parameters are marked as such.
        /// </summary>
        public virtual void EmitBody(MethodBuilder method, ConstructorBuilder constructor, int position, AttributeRegistry registry)
        {
            System.Reflection.ParameterAttributes flags = (kind & BindingKind.OUT) != 0 ? System.Reflection.ParameterAttributes.Out : System.Reflection.ParameterAttributes.None;
            if (method != null)
                builder = method.DefineParameter(position, flags, name);
            else if (constructor != null)
                builder = constructor.DefineParameter(position, flags, name);
        }

        /// <summary>
        /// Reports that an earlier parameter of the same signature already has this name.
        /// </summary>
        public void MarkDuplicate(Sinks.DiagnosticSink report)
        {
            report.Report(100, location, name);
        }

        public void Bind(Sinks.DiagnosticSink report)
        {
            MarkDuplicate(report);
        }

        /// <summary>
        /// Whether the parameter may appear in the signature of member: its type must be
        /// accessible wherever the member is. An unresolved type is not checked here.
        /// </summary>
        public virtual bool AcceptsAttribute(MemberDeclarations.AttributeSpec member)
        {
            return ResolvedType == null || ResolvedType.IsAccessible();
        }

        public virtual TypeInfo GetDefaultValue(VisitContext context, int position)
        {
            defaultValuePosition = position;
            return defaultValue;
        }

        /// <summary>
        /// The parameter taken as the value it stands for.
        /// </summary>
        public Argument GetValue()
        {
            return this;
        }

        /// <summary>
        /// A lone parameter has no parameter after it.
        /// </summary>
        public virtual Argument GetNext()
        {
            return null;
        }

        /// <summary>
        /// A copy with the same type expression, name, kind, attributes and location.
        /// </summary>
        public Argument Clone()
        {
            Argument copy = (Argument)MemberwiseClone();
            copy.builder = null;
            return copy;
        }

        public Argument os24bXy7PZP()
        {
            return Clone();
        }

        /// <summary>
        /// The temporary that holds the parameter's ParameterExpression while a lambda is
        /// converted to an expression tree; null until CreateValue has made it.
        /// </summary>
        private Expression2 expressionTreeVariable;

        /// <summary>
        /// The expression-tree variable of the parameter, as CreateValue made it.
        /// </summary>
        public Expression2 GetTarget()
        {
            return expressionTreeVariable;
        }

        /// <summary>
        /// Makes the parameter's expression-tree variable in the lambda's body and gives the
        /// assignment that fills it: the factory call Parameter(typeof(T), "name"). A ref or out
        /// parameter cannot stand in an expression tree (1951); the assignment is made all the same.
        /// </summary>
        public StatementExpressions.BaseHandler CreateValue(object context)
        {
            Visitation.EmitContext emitContext = (Visitation.EmitContext)context;
            if ((kind & BindingKind.RefOutMask) != 0)
            {
                emitContext.GetSiblingCursor().Error(1951, location, "{0}", name);
            }
            App.Tree.LayoutNode block = emitContext.Reference.Binder ?? emitContext.Reference;
            expressionTreeVariable = Hosting.LocalSlot.Create(CreateInstanceExpression(context, location).Type, block, location, false).Resolve(emitContext);
            Compilation.NodeList arguments = new Compilation.NodeList(2);
            arguments.Add(new Ast.ListItem(new ArgumentWrappers.ArgumentWrapper(ResolvedType, location)));
            arguments.Add(new Ast.ListItem(new IL.Strings.StringConstant(emitContext.GetSelection(), name, location)));
            Expression2 factoryCall = new Bindings.BindingNode(new Resolvers.ScopedResolver(nameof(System.Linq.Expressions.Expression.Parameter), location), arguments);
            return new Indexing.IndexNode(expressionTreeVariable, factoryCall, location);
        }

        /// <summary>
        /// The type of the parameters of an expression tree (ParameterExpression), as a type
        /// expression at location; the lookup reports the type missing when the library lacks it.
        /// </summary>
        public static Expression2 CreateInstanceExpression(object context, SourceLocation location)
        {
            ModuleCompilation.EmitContext module = ((OptionSet)context).GetCursor();
            System.Type parameterExpression = typeof(System.Linq.Expressions.ParameterExpression);
            TypeInfo type = new WellKnownTypeLookups.LazySymbol(module, MemberKinds.TypeKind.Class, parameterExpression.Namespace, parameterExpression.Name).GetOrResolveTarget();
            return new Rewriting.PassthroughNode(type, location);
        }

        /// <summary>
        /// Names a binding kind for messages: the kind's own name in lower case, "ref" for REF.
        /// </summary>
        public static string Describe(BindingKind kind)
        {
            return kind.ToString().ToLowerInvariant();
        }
    }
}
