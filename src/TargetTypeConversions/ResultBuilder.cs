/*
 * The conversion of a value to a type as its callers use it: the argument list holds the one value,
 * which is converted to the target type (explicitly when the flags say so).
 */
using Compilation;
using Context;
using ModelTypes;
using OperationBindingFlags;
using ExpressionModel;

namespace TargetTypeConversions
{
    public class ResultBuilder : Expression2
    {
        private readonly TypeInfo target;
        private readonly LookupFlags flags;
        private readonly NodeList arguments;

        public ResultBuilder(TypeInfo target, LookupFlags flags, NodeList arguments, SourceLocation location)
        {
            this.target = target;
            this.flags = flags;
            this.arguments = arguments;
            this.location = location;
        }

        /// <summary>
        /// The conversion of the one argument to the target: implicit, or explicit with the
        /// Explicit flag; a failure has been reported. A dynamic argument (or one of the null-coded
        /// type the conversion rules hand over) would need binding at run time, which is not done:
        /// the conversion error is reported and the result is null.
        /// </summary>
        protected override Expression2 ResolveNode(Data.Options.OptionSet options)
        {
            Expression2 argument = arguments[0].Expr.Resolve(options);
            if (argument == null)
            {
                return null;
            }
            bool isExplicit = (flags & LookupFlags.Explicit) != 0;
            if (argument.Type.IsDynamic() || argument.Type.TypeCode() == FieldDescriptor.FieldTypeCode.Null)
            {
                argument.ReportConversionError(options, target, isExplicit);
                return null;
            }
            if (isExplicit)
            {
                return BindingSupport.ExpressionBuilder.EmitConversion(options, argument, target, location);
            }
            return BindingSupport.ExpressionBuilder.Convert(options, argument, target, location);
        }
    }
}
