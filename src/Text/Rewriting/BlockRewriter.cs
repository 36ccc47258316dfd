/*
 * BlockRewriter resolves its expression's type and then applies the specifier chain to it. A
 * leading open fragment wraps the type once through ExpressionRewriter. A leading run of sealed
 * fragments adds one pointer level each, after mismatch and context checks. If the fragment left
 * over has a positive Rank, array types are built over the result. Any failed resolution returns
 * null, and the final type is stored in the inherited field.
 */
namespace Text.Rewriting {
    public partial class BlockRewriter : Typing.TypedNode {
        private Syntax.ExpressionNode expression;
        private Text.Chaining.Fragment specifier;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override ModelTypes.TypeInfo Resolve(MemberContexts.VisitContext context, bool silent)
        {
            type = expression.Resolve(context, false);
            if (type == null)
            {
                return null;
            }
            state = ExpressionModel.EmitState.Type;
            // specifier is dereferenced unconditionally, so it must never be null here.
            Text.Chaining.Fragment current = specifier;
            if (current.IsOpen())
            {
                type = new NullableTypeExpressions.ExpressionRewriter(type, location).Resolve(context, false);
                if (type == null)
                {
                    return null;
                }
                current = current.GetNext();
            }
            else if (current.IsSealed())
            {
                // Unless the string table is an AccessorMethod, a false ReportMismatch stops
                // resolution with null.
                if (!(context.GetStringTable() is AttributeRecords.AccessorMethod) && !TypeAnalysis.TypeHelpers.ReportMismatch(context.GetCursor(), type, location))
                {
                    return null;
                }
                Data.Options.OptionSet options = context as Data.Options.OptionSet;
                IteratorMethods.OwnerType owner = options != null ? options.AsTargetNode() : null;
                // Owner and context errors are only reported; wrapping still goes ahead.
                if (owner != null)
                {
                    ExpressionModel.Expression2.ReportOwnerError(context.GetCursor().GetCompiler().GetReport(), location);
                }
                else if (!context.IsFinalized())
                {
                    ExpressionModel.Expression2.ReportContextError(context.GetCursor().GetCompiler().GetReport(), location);
                }
                // Each consecutive sealed fragment adds a level, so two sealed fragments over T
                // give a pointer to a pointer to T.
                do
                {
                    type = PointerTypeProxies.PointerTypeProxy.GetOrCreatePointer(context.GetCursor(), type);
                    current = current.GetNext();
                }
                while (current != null && current.IsSealed());
            }
            // Only the fragment reached after the open or sealed step is checked, and only a
            // positive Rank builds arrays.
            if (current != null && current.Rank > 0)
            {
                // Restricted, special or static element types get an error, and the type is
                // returned without array wrapping.
                if (type.IsRestricted() || type.IsSpecial())
                {
                    context.GetCursor().GetCompiler().GetReport().Error(611, location, Messages.StringTable.GetString(121164), type.GetDisplayName());
                }
                else if (type.IsStatic())
                {
                    context.GetCursor().GetCompiler().GetReport().RelateSymbol(type);
                    context.GetCursor().GetCompiler().GetReport().Error(719, location, Messages.StringTable.GetString(121244), type.GetDisplayName());
                }
                else
                {
                    MakeArrays(context.GetCursor(), current);
                }
            }
            return type;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void MakeArrays(ModuleCompilation.EmitContext context, Text.Chaining.Fragment fragment)
        {
            if (fragment.GetNext() != null)
            {
                MakeArrays(context, fragment.GetNext());
            }
            type = ArrayTypeProxies.ArrayTypeProxy.GetOrCreateArrayTypeProxy(context, type, fragment.Rank);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string Describe() => expression.Describe() + specifier.Render();

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override object Accept(App.Visitors.NodeVisitor visitor) => visitor.Visit(this);
    }
}
