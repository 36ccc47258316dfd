/*
 * Implements a name-of style operator: given exactly one argument, it finds the name that argument
 * refers to and becomes a string constant holding that name. Bind checks the argument count, then
 * TryResolveName resolves the argument and reports errors 8081 to 8083 for forms it rejects.
 * IsValidOperand walks chains of VjNfUrHync links to decide whether an operand may be named. On
 * success the node sets its own type and emit state and returns itself, so it is emitted like any
 * other string constant.
 */
using System;
using System.Runtime.CompilerServices;
using Ast;
using NamespaceExpressions;
using BinaryNodes;
using Compilation;
using Data.Options;
using IL.Strings;
using Generics;
using Messages;
using MemberExpressions;
using ConstantMemberExpressions;
using PropertyBinding;
using Resolvers;
using DynamicMemberAccess;
using ExpressionModel;
using ConditionalNodes;
using Typing;
using Components;

namespace IL.Resolution
{
    internal class ConstantResolver : StringConstant
    {
        /// <summary>
        /// Used only to report failure when the argument count is wrong.
        /// </summary>
        private readonly ScopedResolver target;

        public ConstantResolver(ScopedResolver target) : base(target.GetLocation())
        {
            this.target = target;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Expression2 CreateResult(OptionSet options)
        {
            // Results come from Bind, so this path always throws.
            throw new NotSupportedException();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool TryResolveName(OptionSet options, Expression2 expression)
        {
            // For a simple name, its own text is the result. The name is still resolved, allowing
            // groups and types, so a resolved Comparer gets MarkReferencedByName called on it. The method
            // returns true even when nothing resolves.
            ScopedResolver resolver = expression as ScopedResolver;
            if (resolver != null)
            {
                Value = resolver.Name();
                // When this settings value is below 6, a diagnostic is reported at this node's
                // location, but the name is still used.
                if ((int)options.GetCursor().FindModule().GetCompilerSettings().LanguageLevel < 6)
                {
                    options.GetSiblingCursor().BIf4BrTKSsW(options.GetCursor().FindModule(), m7vyGV3LWM(), StringTable.XXj41KveaYT(43462));
                }

                Comparer resolvedComparer = resolver.Resolve(options, Expression2.ExpressionFlags.AllowGroup | Expression2.ExpressionFlags.AllowType) as Comparer;
                if (resolvedComparer != null)
                {
                    resolvedComparer.MarkReferencedByName(options, resolver);
                }
                return true;
            }

            ConditionalNode conditional = expression as ConditionalNode;
            // Anything that is neither a simple name nor a ConditionalNode is rejected with error
            // 8081.
            if (conditional == null)
            {
                options.GetSiblingCursor().t754Bqt9pBo(8081, fVQyfuNfgR, StringTable.XXj41KveaYT(43712));
                return false;
            }

            Expression2 operand = conditional.HdopUnUqoE();
            Expression2 resolved;
            // The using block limits the NameOfScope flag to this one resolution through the
            // disposable that Set returns.
            using (options.Set(OptionSet.OptionFlags.NameOfScope))
            {
                resolved = conditional.Resolve(options, Expression2.ExpressionFlags.AllowGroup);
            }

            // A failed resolution returns false without reporting a further error here.
            if (resolved == null)
                return false;

            if ((int)options.GetCursor().FindModule().GetCompilerSettings().LanguageLevel < 6)
            {
                options.GetSiblingCursor().BIf4BrTKSsW(options.GetCursor().FindModule(), m7vyGV3LWM(), StringTable.XXj41KveaYT(43462));
            }

            // Binary forms are rejected with error 8083, after the settings-based diagnostic above
            // has already been reported.
            if (conditional is BinaryNode)
            {
                options.GetSiblingCursor().t754Bqt9pBo(8083, fVQyfuNfgR, StringTable.XXj41KveaYT(43496));
                return false;
            }

            Comparer comparer = resolved as Comparer;
            if (comparer != null)
            {
                comparer.MarkReferencedByName(options, conditional);
            }

            // Error 8082 is reported at the operand's location when its chain cannot be named or
            // the node's own HasTypeArguments check returns true.
            if (!IsValidOperand(conditional.HdopUnUqoE()) || conditional.HasTypeArguments())
            {
                options.GetSiblingCursor().t754Bqt9pBo(8082, operand.m7vyGV3LWM(), StringTable.XXj41KveaYT(43588));
                return false;
            }

            // The name is taken from the conditional node itself, not from its operand.
            Value = conditional.Name();
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool IsValidOperand(object operand)
        {
            // A ComponentBase or PropertyAccessor is followed through its VjNfUrHync link
            // recursively; reaching one with no link counts as valid.
            ComponentBase component = operand as ComponentBase;
            if (component != null)
            {
                if (component.VjNfUrHync == null)
                    return true;
                return IsValidOperand(component.VjNfUrHync);
            }

            PropertyAccessor accessor = operand as PropertyAccessor;
            if (accessor != null)
            {
                if (accessor.VjNfUrHync == null)
                    return true;
                return IsValidOperand(accessor.VjNfUrHync);
            }

            StringTemplate template = operand as StringTemplate;
            if (template != null)
            {
                // Only the first element is checked, and indexing assumes the list is not empty.
                return IsValidOperand(template.GetArguments()[0].Ni55uFF5BU);
            }

            // Any other operand is valid only as one of these four node kinds; null and every
            // other type give false.
            return operand is WrappedReader
                || operand is TypedNode
                || operand is BindingNode
                || operand is GenericParamRef;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Expression2 Bind(OptionSet options, NodeList arguments)
        {
            // A null list, or any count other than one, reports through target and yields null.
            if (arguments == null || arguments.Count != 1)
            {
                target.ReportFailure(options);
                return null;
            }

            ListItem argument = arguments[0];
            if (!TryResolveName(options, argument.Ni55uFF5BU))
                return null;

            // Type and emit state are set only after the name is found, and returning this lets
            // the node stand in for the whole call.
            gQSyyqMeb0 = options.GetSelection().FUE4Kln6Co9;
            NODyITWjuS = EmitState.Value;
            return this;
        }
    }
}
