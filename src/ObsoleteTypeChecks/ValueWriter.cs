/*
 * Checks the types a declaration writes (member and parameter types) for uses of obsolete types
 * and reports them through ObsoleteReporter to the declaring context's diagnostic sink; element
 * types and type arguments are checked too.
 */
using System;
using ModelTypes;

namespace ObsoleteTypeChecks
{
    internal static class ValueWriter
    {
        /// <summary>
        /// Checks type, as written at location in context (a declaration or a VisitContext).
        /// </summary>
        public static void CheckObsoleteType(object context, TypeInfo type, Context.SourceLocation location)
        {
            Sinks.DiagnosticSink sink = SinkOf(context);
            if (sink != null)
            {
                CheckType(type, location, sink);
            }
        }

        /// <summary>
        /// Checks a parameter type from its runtime Type, at the type expression's location.
        /// </summary>
        public static void EmitType(MemberContexts.VisitContext context, Syntax.ExpressionNode typeExpression, Type runtimeType)
        {
            Sinks.DiagnosticSink sink = SinkOf(context);
            if (sink == null || runtimeType == null)
            {
                return;
            }
            object[] obsolete = runtimeType.GetCustomAttributes(typeof(ObsoleteAttribute), false);
            if (obsolete.Length != 0)
            {
                ObsoleteReporting.ObsoleteReporter.ReportObsolete(obsolete[0], runtimeType.Name, typeExpression.GetLocation(), sink);
            }
        }

        private static void CheckType(TypeInfo type, Context.SourceLocation location, Sinks.DiagnosticSink sink)
        {
            if (type == null)
            {
                return;
            }
            // Array, by-reference and pointer wrappers answer for their element type, which is
            // checked once through the wrapper's inner type.
            Forwarding.ForwardingDescriptor wrapper = type as Forwarding.ForwardingDescriptor;
            if (wrapper != null)
            {
                CheckType(wrapper.Inner(), location, sink);
                return;
            }
            ObsoleteAttribute obsolete = type.GetObsolete();
            if (obsolete != null)
            {
                ObsoleteReporting.ObsoleteReporter.ReportObsolete(obsolete, type.GetName(), location, sink);
            }
            foreach (TypeInfo argument in type.GetTypeArguments() ?? TypeInfo.EmptyArray)
            {
                CheckType(argument, location, sink);
            }
        }

        private static Sinks.DiagnosticSink SinkOf(object context)
        {
            MemberModel.CacheBackend member = context as MemberModel.CacheBackend;
            if (member == null && context is MemberContexts.VisitContext)
            {
                member = ((MemberContexts.VisitContext)context).GetStringTable();
            }
            return member == null ? null : member.FindDiagnosticSink();
        }
    }
}
