/*
 * Starts resolution of a resolver chain at this node. When the options are deferred, it rewinds
 * the reporter's id counter so that a trial resolve uses up no ids.
 */
using System;
using Compiler.Core;
using Data.Options;
using ExpressionModel;
using ParameterDeclarations;

namespace Compiler.Resolution {

    public class ResolverNode : ResolverBase {

        public ResolverNode(ResolverBase a) : base(null, null, a.GetLocation()) {
            Next = a;
        }

        /// <summary>
        /// Forwards straight to Next without wrapping, so the throwing GetName is never reached.
        /// Next must therefore be set.
        /// </summary>
        public override Expression2 Resolve(OptionSet a, Expression2 b, Argument c) {
            return Next.Resolve(a, b, c);
        }

        protected override Expression2 ResolveNode(OptionSet a) {
            int b = global::Diagnostics.Reporting.ErrorReporter.ReporterState.NextId;

            // Resolution starts with no expression and no argument.
            Expression2 c = Resolve(a, null, null);
            if (c != null)
                c = c.TSpy9abYHL(a);

            // Error ids handed out after the value saved in b are reused by the next real pass.
            if (a.IsDeferred())
                global::Diagnostics.Reporting.ErrorReporter.ReporterState.NextId = b;

            return c;
        }

        protected override string GetName() {
            throw new NotSupportedException();
        }
    }
}
