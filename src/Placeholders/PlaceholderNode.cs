/*
 * Represents one placeholder of interpolated text. It holds the value expression passed to the
 * base class, an optional inner node whose constant value becomes the alignment, and an optional
 * format string. CompositeNode reads GetInnerNode, ResolveAlignment and Format while writing the
 * composite format string. It then resolves the placeholder itself as a format argument.
 */
namespace Placeholders
{
    internal class PlaceholderNode : ForwardingExpressions.ForwardingExpression
    {
        /// <summary>
        /// Holds the alignment expression, and null means there is no alignment part.
        /// ResolveAlignment dereferences it, and CompositeNode calls ResolveAlignment only when
        /// this field is set.
        /// </summary>
        private ExpressionModel.Expression2 innerNode;
        /// <summary>
        /// Written as-is after the colon. Null omits the format part.
        /// </summary>
        private string format;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public PlaceholderNode(ExpressionModel.Expression2 expression) : base(expression)
        {
            ModuleStartup.Initializer.EnsureInitialized();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ExpressionModel.Expression2 GetInnerNode()
        {
            return innerNode;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetInnerNode(ExpressionModel.Expression2 value)
        {
            innerNode = value;
        }

        public string Format
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return format;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                format = value;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void Transform(TreeCloning.CloneContext context, ExpressionModel.Expression2 target)
        {
            PlaceholderNode copy = (PlaceholderNode)target;
            // wrappedExpression is always cloned, while the inner node is cloned only when present.
            copy.wrappedExpression = wrappedExpression.QYLa6n1wXyt(context);
            if (GetInnerNode() != null)
            {
                copy.SetInnerNode(GetInnerNode().QYLa6n1wXyt(context));
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override ExpressionModel.Expression2 ParseTemplate(Data.Options.OptionSet options)
        {
            // A null base result is passed on as null. Otherwise ResolveWithCache resolves the
            // value against NiO4qtMor7T, keeping the base result's m7vyGV3LWM value.
            ExpressionModel.Expression2 b = base.ParseTemplate(options);
            if (b == null)
            {
                return null;
            }
            return BindingSupport.ExpressionBuilder.ResolveWithCache(options, b, options.GetSelection().NiO4qtMor7T, b.m7vyGV3LWM());
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Visit(FlowAnalysis.CanHandleContext context)
        {
            // Visiting goes only to GetWrappedExpression(), and the inner node is not visited.
            GetWrappedExpression().Visit(context);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int? ResolveAlignment(Data.Options.OptionSet options)
        {
            // The alignment must reduce to a constant. If there is no constant value, or none
            // remains after conversion to the VNT4qQLZ6ef type, the result is null.
            Dynamic.Conversion.ValueNode value = GetInnerNode().ResolveToConstant(options);
            if (value == null)
            {
                return null;
            }
            value = value.GetOrCreateConversion(options, options.GetSelection().VNT4qQLZ6ef);
            if (value == null)
            {
                return null;
            }
            // The long key is cast to int before the range is checked.
            int alignment = (int)value.GetLongKey();
            // Values beyond ±32767 raise a diagnostic but are still returned, so compilation goes
            // on. For example, 40000 reports and returns 40000, while -32767 passes with no
            // diagnostic.
            if (alignment > 32767 || alignment < -32767)
            {
                options.GetSiblingCursor().ct44BWC4fBr(8094, 1, GetInnerNode().m7vyGV3LWM(), Messages.StringTable.XXj41KveaYT(123832));
            }
            return alignment;
        }
    }
}
