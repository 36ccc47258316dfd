/*
 * One argument of a call: its expression and how it is passed (by value, ref, out, as the instance,
 * or as a dynamic type name), and for named arguments the name and where it was written. Binding
 * resolves the expression in place; analysis and emission go through the expression (by address
 * for ref, out and by-reference instance arguments).
 */
using Context;
using Data.Options;
using ModelTypes;
using ILWriting;
using TreeCloning;
using ExpressionModel;
using FlowAnalysis;

namespace Ast
{
    public class ListItem
    {
        public enum ArgumentKind
        {
            None,
            Ref,
            Out,
            Instance,
            InstanceByReference,
            DynamicTypeName
        }

        public Expression2 Expr;
        public readonly ArgumentKind Kind;
        public readonly string ItemName;
        public readonly SourceLocation Location;

        public ListItem(Expression2 expr)
        {
            Expr = expr;
        }

        public ListItem(Expression2 expr, ArgumentKind kind)
        {
            Expr = expr;
            Kind = kind;
        }

        /// <summary>
        /// A named argument.
        /// </summary>
        public ListItem(Expression2 expr, string name, SourceLocation location)
        {
            Expr = expr;
            ItemName = name;
            Location = location;
        }

        public Expression2 Ni55uFF5BU
        {
            get { return Expr; }
        }

        public TypeInfo Type
        {
            get { return Expr.Type; }
        }

        /// <summary>
        /// The argument in an expression tree: its expression's expression-tree form (what the
        /// expression-tree argument lists, NodeList.CreateBound, are made of); null after an error.
        /// </summary>
        public Expression2 Bind(OptionSet options)
        {
            return Expr.VisitCallSite(options);
        }

        /// <summary>
        /// Resolves the expression and keeps the result; false when it did not resolve.
        /// </summary>
        public bool TryBind(OptionSet options)
        {
            Expr = Expr.Resolve(options);
            return Expr != null;
        }

        /// <summary>
        /// A dynamic argument is resolved once its expression is no longer a dynamic placeholder,
        /// that is once it carries a type.
        /// </summary>
        public bool IsResolved()
        {
            return Expr != null && Expr.Type != null;
        }

        /// <summary>
        /// Ref and out arguments must be assignable; that check and the others are the
        /// expression's own, reached through its resolution.
        /// </summary>
        public void Validate(OptionSet options)
        {
            if (Expr.Type == null)
                Expr = Expr.Resolve(options);
        }

        public void Analyze(CanHandleContext context)
        {
            Expr.Analyze(context);
        }

        /// <summary>
        /// Ref, out and by-reference instance arguments push the address of their site; any other
        /// argument pushes its value.
        /// </summary>
        public virtual void Emit(ILWriter writer)
        {
            AddressableValues.BoxingSite site = Expr as AddressableValues.BoxingSite;
            if (site != null && (Kind == ArgumentKind.Ref || Kind == ArgumentKind.Out || Kind == ArgumentKind.InstanceByReference))
                site.EmitWithTarget(writer, VarianceAndAddressFlags.EmitFlags.Address);
            else
                Expr.Emit(writer);
        }

        public virtual void EmitValue(ILWriter writer)
        {
            Expr.Emit(writer);
        }

        /// <summary>
        /// Emits the value into a new temporary and returns an argument that reads it back, so the
        /// value can be used again without evaluating the expression twice. With keep the value is
        /// also left on the stack.
        /// </summary>
        public virtual ListItem EmitToTemporary(ILWriter writer, bool keep)
        {
            Expr.Emit(writer);
            if (keep)
                writer.Emit(System.Reflection.Emit.OpCodes.Dup);
            Binding.Binder temporary = new Binding.Binder(Type);
            temporary.Store(writer);
            return new ListItem(temporary, Kind);
        }

        /// <summary>
        /// How the argument is named in messages: a method group by its kind, any other value by
        /// the full name of its type.
        /// </summary>
        public string DescribeForMessages()
        {
            if (Expr.State == EmitState.MethodGroup)
                return Expr.KindDescription();
            return Expr.Type.GetFullName();
        }

        public virtual ListItem Clone(CloneContext context)
        {
            if (ItemName != null)
                return new ListItem(Expr.Clone(context), ItemName, Location);
            return new ListItem(Expr.Clone(context), Kind);
        }

        /// <summary>
        /// The argument expression, under the name type inference reads it by.
        /// </summary>
        public Expression2 Target
        {
            get { return Expr; }
        }

        /// <summary>
        /// A ref or out argument: type inference takes its type exactly.
        /// </summary>
        public bool HasDefault()
        {
            return Kind == ArgumentKind.Ref || Kind == ArgumentKind.Out;
        }

        /// <summary>
        /// Called when a second argument carries the same name as this one.
        /// </summary>
        protected virtual void WriteName(OptionSet options, string name)
        {
            options.GetSiblingCursor().ReportError(1740, Location, Messages.StringTable.Get(54682), name);
        }
    }
}
