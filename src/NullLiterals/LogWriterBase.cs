/*
 * The null value of a given type: what a null converts to when its target type admits null
 * (FindConversion). It holds no value, folds into no constant of another type and reads as the
 * null type's name. The
 * untyped null literal (Diagnostics.DiagnosticWriter) derives from it and overrides the four
 * members below under the names it was written with: WriteDiagnostics is ValueNode's Generate,
 * GetCategory its FormatValue, IsEnabled its IsExactType and CreateNullConstant its
 * ToNewExpression.
 */
using Context;
using Data.Options;
using ModelTypes;
using Dynamic.Conversion;
using Flags;

namespace NullLiterals
{
    public class LogWriterBase : ValueNode
    {
        public LogWriterBase(TypeInfo type, SourceLocation location) : base(location)
        {
            Type = type;
        }

        public override object GetValue()
        {
            return null;
        }

        public override long GetLongKey()
        {
            return 0;
        }

        public override ValueNode ConvertTo(bool isChecked, TypeInfo targetType)
        {
            return null;
        }

        // A null converts implicitly to any type that admits null: the null value of that type.
        public override ValueNode FindConversion(TypeInfo targetType)
        {
            if (ReferenceEquals(Type, targetType))
            {
                return this;
            }
            return TypeInfo.AllowsNull(targetType) ? new LogWriterBase(targetType, Location) : base.FindConversion(targetType);
        }

        public override bool IsNullable()
        {
            return false;
        }

        // The default value of the type: ldnull, or a zeroed value for a value type.
        public override void EmitLoadConstant(ILWriting.ILWriter il)
        {
            il.EmitDefault(Type);
        }

        public sealed override void Generate(OptionSet options, TypeInfo type, bool strict) => WriteDiagnostics(options, type, strict);

        public virtual void WriteDiagnostics(OptionSet options, TypeInfo type, bool strict)
        {
            base.Generate(options, type, strict);
        }

        public sealed override string FormatValue() => GetCategory();

        public virtual string GetCategory()
        {
            return Messages.StringTable.Get(1300);
        }

        /// <summary>
        /// Only the null literal itself answers true.
        /// </summary>
        public sealed override bool IsExactType() => IsEnabled();

        public virtual bool IsEnabled()
        {
            return false;
        }

        public sealed override System.Linq.Expressions.Expression ToNewExpression(BitFlags flags) => CreateNullConstant(flags);

        public virtual System.Linq.Expressions.Expression CreateNullConstant(BitFlags flags)
        {
            return base.ToNewExpression(flags);
        }
    }
}
