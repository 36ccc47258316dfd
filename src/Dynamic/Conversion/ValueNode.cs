/*
 * Represents a constant value in an expression tree and turns it into a constant of another type,
 * checking whether the conversion is allowed and whether the value fits. FindConversion and
 * ConvertCore are the two ways in: the first allows only implicit conversions and converts through
 * ChangeType, while the second hands non-nullable targets to each subclass's ConvertTo and handles
 * nullable targets itself. CreateTypedNode and CreateNodeFromValue map a target type code to the
 * matching constant subclass, and CompositeNode wraps the result for nullable targets. Failures
 * are reported through the OptionSet's sibling cursor, and ToNewExpression turns the node into a
 * System.Linq.Expressions constant.
 */
using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Linq.Expressions;
using Ast;
using BindingSupport;
using CodeWrapping;
using Compilation;
using Configuration;
using Context;
using Data.Options;
using ModelTypes;
using Diagnostics;
using DoubleLiterals;
using Flags;
using IL.Constants;
using IL.Strings;
using SingleLiterals;
using ExpressionModel;
using Wrappers;
using ArgumentWrappers;
using ILWriting;
using TreeCloning;
using Int64Literals;
using EnumLiterals;
using NullLiterals;
using ByteLiterals;
using Int32Literals;
using UInt32Literals;
using Int16Literals;
using BoolLiterals;
using CharLiterals;
using UInt64Literals;
using SByteLiterals;
using UInt16Literals;

namespace Dynamic.Conversion
{
    /// <summary>
    /// Instances are shared rather than copied: Clone returns the same object, so any state a
    /// subclass adds must never change after construction.
    /// </summary>
    public abstract class ValueNode : Expression2
    {
        /// <summary>
        /// Every IConvertible call in ChangeType uses this provider, so numeric parsing and
        /// formatting do not depend on the machine's culture; for example, the string "1.5"
        /// converts to 1.5 everywhere.
        /// </summary>
        private static readonly NumberFormatInfo InvariantNumberFormat = CultureInfo.InvariantCulture.NumberFormat;

        protected ValueNode(SourceLocation location) : base(location)
        {
        }

        public SourceLocation Source => location;

        public SourceLocation GetSource() => location;

        public string ToSourceText() => FormatValue();

        /// <summary>
        /// Writes the value into an attribute blob; constant kinds override EmitPush or WriteTo.
        /// </summary>
        public void WriteValue(object context, Serialization.BinaryBufferWriter writer, TypeInfo sourceType, TypeInfo targetType) => EmitPush((MemberContexts.VisitContext)context, writer, sourceType, targetType);

        public virtual void EmitPush(MemberContexts.VisitContext context, Serialization.BinaryBufferWriter writer, TypeInfo sourceType, TypeInfo targetType) => WriteTo(context, writer, sourceType, targetType);

        public virtual void WriteTo(MemberContexts.VisitContext context, Serialization.BinaryBufferWriter writer, TypeInfo sourceType, TypeInfo targetType) => throw new NotSupportedException(GetType().FullName);


        public abstract object GetValue();

        public abstract long GetLongKey();

        public abstract string FormatValue();

        /// <summary>
        /// Subclasses convert their own value to the target type here. ConvertCore passes
        /// a.IsRetained() as the flag, and an OverflowException thrown from here is caught by
        /// ConvertChecked or TryConvert.
        /// </summary>
        public abstract ValueNode ConvertTo(bool p0, TypeInfo p1);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ToString()
        {
            // Gives the runtime class name followed by FormatValue() in square brackets, for
            // diagnostics and debugging.
            return GetType().Name + "[" + FormatValue() + "]";
        }

        /// <summary>
        /// Defaults to GetValue(). ToNewExpression uses this instead of GetValue, so a subclass can
        /// override it to supply a different object for the compiled constant.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object GetBoxedValue()
        {
            return GetValue();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Generate(OptionSet a, TypeInfo b, bool c)
        {
            // Only a wrapper node takes this path, and only when c is false, its own type is not
            // Double, and both b and NodeType pass FieldDescriptor.IsSimpleType. It then
            // reports a type mismatch and skips base.Generate. Every other case uses the base
            // behaviour.
            if (!c && IsWrapper() && NodeType.TypeCode() != FieldDescriptor.FieldTypeCode.Double
                && FieldDescriptor.IsSimpleType(b) && FieldDescriptor.IsSimpleType(NodeType))
            {
                a.GetSiblingCursor().Report(31, Location, "Type mis-match.  Got value '{0}' but expected type '{1}'", FormatValue(), b.MapName());
                return;
            }
            base.Generate(a, b, c);
        }

        /// <summary>
        /// Returns the converted node, or null once Generate has reported the problem, so callers
        /// must check for null. FindConversion can also throw ConfigurationException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ValueNode GetOrCreateConversion(OptionSet a, TypeInfo b)
        {
            ValueNode conversion = FindConversion(b);
            if (conversion == null)
            {
                Generate(a, b, false);
            }

            return conversion;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool HasResolvedInner()
        {
            return false;
        }

        /// <summary>
        /// Accepts implicit conversions only. Example: an Int32 node holding 5 with target Int64
        /// passes the IsImplicitlyConvertible check, ChangeType returns a boxed 5L, and
        /// CreateTypedNode builds an Int64Constant at the same Location. A target that is not
        /// implicitly convertible gives null instead of an exception.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual ValueNode FindConversion(TypeInfo a)
        {
            if (NodeType == a)
            {
                return this;
            }

            if (!ExpressionBuilder.IsImplicitlyConvertible(NodeType, a))
            {
                return null;
            }

            bool d = false;
            object value = ChangeType(GetValue(), a, out d);
            // ChangeType sets d when the value is not IConvertible, when the target's type code
            // has no case, or when the conversion throws, for example on overflow. The failure is
            // raised as an exception rather than returned as null.
            if (d)
            {
                throw new ConfigurationException("Unable to convert value '{0}' to type '{1}'.", new object[] { Type.MapName(), a.MapName() });
            }

            return CreateTypedNode(a, value, Location);
        }

        /// <summary>
        /// For the fourteen primitive type codes, value must be a non-null box of exactly that CLR
        /// type. Unboxing casts such as (int)value throw InvalidCastException for a boxed long and
        /// NullReferenceException for null. Use CreateNodeFromValue when the box type is not
        /// guaranteed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ValueNode CreateTypedNode(object what, object value, SourceLocation mode)
        {
            switch (((TypeInfo)what).TypeCode())
            {
                case FieldDescriptor.FieldTypeCode.Int32:
                    return new Int32Constant((TypeInfo)what, (int)value, mode);
                case FieldDescriptor.FieldTypeCode.String:
                    return new StringConstant((TypeInfo)what, (string)value, mode);
                case FieldDescriptor.FieldTypeCode.UInt32:
                    return new UInt32Constant((TypeInfo)what, (uint)value, mode);
                case FieldDescriptor.FieldTypeCode.Int64:
                    return new Int64Constant((TypeInfo)what, (long)value, mode);
                case FieldDescriptor.FieldTypeCode.UInt64:
                    return new UInt64Constant((TypeInfo)what, (ulong)value, mode);
                case FieldDescriptor.FieldTypeCode.Single:
                    return new FloatConstant((TypeInfo)what, (float)value, mode);
                case FieldDescriptor.FieldTypeCode.Double:
                    return new DoubleConstant((TypeInfo)what, (double)value, mode);
                case FieldDescriptor.FieldTypeCode.Int16:
                    return new Int16Constant((TypeInfo)what, (short)value, mode);
                case FieldDescriptor.FieldTypeCode.UInt16:
                    return new UInt16Constant((TypeInfo)what, (ushort)value, mode);
                case FieldDescriptor.FieldTypeCode.SByte:
                    return new SByteConstant((TypeInfo)what, (sbyte)value, mode);
                case FieldDescriptor.FieldTypeCode.Byte:
                    return new ByteConstant((TypeInfo)what, (byte)value, mode);
                case FieldDescriptor.FieldTypeCode.Char:
                    return new CharConstant((TypeInfo)what, (char)value, mode);
                case FieldDescriptor.FieldTypeCode.Boolean:
                    return new BoolNodeBase((TypeInfo)what, (bool)value, mode);
                case FieldDescriptor.FieldTypeCode.Decimal:
                    return new DecimalConstant((TypeInfo)what, (decimal)value, mode);
            }


            // A nullable target builds a constant of the underlying type and wraps it in
            // CompositeNode together with the nullable TypeInfo. The inner call is the unchecked
            // CreateTypedNode, so value must already match the underlying type.
            if (((TypeInfo)what).IsNullableType())
            {
                return new CompositeNode(CreateTypedNode(TargetHolder.GetTargetOf(what), value, mode), (TypeInfo)what);
            }

            // A null value yields a NodeFactory node for reference types, or a LogWriterBase node
            // for other types that TypeInfo.AllowsNull accepts. Any other combination gives null.
            if (value == null)
            {
                if (((TypeInfo)what).IsReferenceType())
                {
                    return NodeFactory.Create(what, mode);
                }

                if (TypeInfo.AllowsNull(what))
                {
                    return new LogWriterBase((TypeInfo)what, mode);
                }
            }

            return null;
        }

        /// <summary>
        /// Builds the same nodes as CreateTypedNode but tests the box type with "is" before
        /// unboxing. A mismatch breaks out of the switch and falls through to the nullable and null
        /// handling, and finally returns null, so a wrong-typed value never throws from the switch.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ValueNode CreateNodeFromValue(object what, object value, SourceLocation mode)
        {
            switch (((TypeInfo)what).TypeCode())
            {
                case FieldDescriptor.FieldTypeCode.Char:
                    if (value is char)
                    {
                        return new CharConstant((TypeInfo)what, (char)value, mode);
                    }

                    break;
                case FieldDescriptor.FieldTypeCode.Boolean:
                    if (value is bool)
                    {
                        return new BoolNodeBase((TypeInfo)what, (bool)value, mode);
                    }

                    break;
                case FieldDescriptor.FieldTypeCode.Int32:
                    if (value is int)
                    {
                        return new Int32Constant((TypeInfo)what, (int)value, mode);
                    }

                    break;
                case FieldDescriptor.FieldTypeCode.Decimal:
                    if (value is decimal)
                    {
                        return new DecimalConstant((TypeInfo)what, (decimal)value, mode);
                    }

                    break;
                case FieldDescriptor.FieldTypeCode.String:
                    if (value is string)
                    {
                        return new StringConstant((TypeInfo)what, (string)value, mode);
                    }

                    break;
                case FieldDescriptor.FieldTypeCode.Single:
                    if (value is float)
                    {
                        return new FloatConstant((TypeInfo)what, (float)value, mode);
                    }

                    break;
                case FieldDescriptor.FieldTypeCode.Double:
                    if (value is double)
                    {
                        return new DoubleConstant((TypeInfo)what, (double)value, mode);
                    }

                    break;
                case FieldDescriptor.FieldTypeCode.Int16:
                    if (value is short)
                    {
                        return new Int16Constant((TypeInfo)what, (short)value, mode);
                    }

                    break;
                case FieldDescriptor.FieldTypeCode.UInt16:
                    if (value is ushort)
                    {
                        return new UInt16Constant((TypeInfo)what, (ushort)value, mode);
                    }

                    break;
                case FieldDescriptor.FieldTypeCode.SByte:
                    if (value is sbyte)
                    {
                        return new SByteConstant((TypeInfo)what, (sbyte)value, mode);
                    }

                    break;
                case FieldDescriptor.FieldTypeCode.Byte:
                    if (value is byte)
                    {
                        return new ByteConstant((TypeInfo)what, (byte)value, mode);
                    }

                    break;
                case FieldDescriptor.FieldTypeCode.Int64:
                    if (value is long)
                    {
                        return new Int64Constant((TypeInfo)what, (long)value, mode);
                    }

                    break;
                case FieldDescriptor.FieldTypeCode.UInt32:
                    if (value is uint)
                    {
                        return new UInt32Constant((TypeInfo)what, (uint)value, mode);
                    }

                    break;
                case FieldDescriptor.FieldTypeCode.UInt64:
                    if (value is ulong)
                    {
                        return new UInt64Constant((TypeInfo)what, (ulong)value, mode);
                    }

                    break;
            }


            // The nullable branch still calls the unchecked CreateTypedNode for the inner value,
            // so a wrong-typed value can throw here even though the switch above does not.
            if (((TypeInfo)what).IsNullableType())
            {
                return new CompositeNode(CreateTypedNode(TargetHolder.GetTargetOf(what), value, mode), (TypeInfo)what);
            }

            if (value == null)
            {
                if (((TypeInfo)what).IsReferenceType())
                {
                    return NodeFactory.Create(what, mode);
                }

                if (TypeInfo.AllowsNull(what))
                {
                    return new LogWriterBase((TypeInfo)what, mode);
                }
            }

            return null;
        }

        /// <summary>
        /// Builds a two-argument list made of this node and an ArgumentWrapper for NodeType at the
        /// same Location, then resolves it as a call named "value" through BuildCall.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Expression2 ResolveCall(OptionSet a)
        {
            NodeList arguments = new NodeList(2);
            arguments.Add(new ListItem(this));
            arguments.Add(new ListItem(new ArgumentWrapper(NodeType, Location)));

            return BuildCall(a, "value", arguments);
        }

        /// <summary>
        /// Returns the converted boxed value. error is true only when value is not IConvertible,
        /// the target code has no case, or a conversion throws. All exceptions are swallowed by the
        /// empty catch, so overflow (300 to Byte) and invalid input (the string "abc" to Int32)
        /// both end as error with a null result.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static object ChangeType(object value, object targetType, out bool error)
        {
            IConvertible convertible = value as IConvertible;
            if (convertible == null)
            {
                error = true;
                return null;
            }

            error = false;
            try
            {
                switch (((TypeInfo)targetType).TypeCode())
                {
                    case FieldDescriptor.FieldTypeCode.SByte:
                        return convertible.ToSByte(InvariantNumberFormat);
                    case FieldDescriptor.FieldTypeCode.Byte:
                        return convertible.ToByte(InvariantNumberFormat);
                    case FieldDescriptor.FieldTypeCode.Int16:
                        return convertible.ToInt16(InvariantNumberFormat);
                    case FieldDescriptor.FieldTypeCode.UInt16:
                        return convertible.ToUInt16(InvariantNumberFormat);
                    case FieldDescriptor.FieldTypeCode.Char:
                        return convertible.ToChar(InvariantNumberFormat);
                    case FieldDescriptor.FieldTypeCode.Int32:
                        return convertible.ToInt32(InvariantNumberFormat);
                    case FieldDescriptor.FieldTypeCode.UInt32:
                        return convertible.ToUInt32(InvariantNumberFormat);
                    case FieldDescriptor.FieldTypeCode.Int64:
                        return convertible.ToInt64(InvariantNumberFormat);
                    case FieldDescriptor.FieldTypeCode.UInt64:
                        return convertible.ToUInt64(InvariantNumberFormat);
                    case FieldDescriptor.FieldTypeCode.Single:
                        // IConvertible on char throws for conversions to floating-point and
                        // decimal types, so a char goes through its Int32 code first; for example,
                        // 'A' gives 65 and then 65.0f.
                        if (convertible.GetType() == typeof(char))
                        {
                            return (float)convertible.ToInt32(InvariantNumberFormat);
                        }

                        return convertible.ToSingle(InvariantNumberFormat);
                    case FieldDescriptor.FieldTypeCode.Double:
                        if (convertible.GetType() == typeof(char))
                        {
                            return (double)convertible.ToInt32(InvariantNumberFormat);
                        }

                        return convertible.ToDouble(InvariantNumberFormat);
                    case FieldDescriptor.FieldTypeCode.Boolean:
                        return convertible.ToBoolean(InvariantNumberFormat);
                    // An Object target keeps the original value and its box type unchanged.
                    case FieldDescriptor.FieldTypeCode.Object:
                        return value;
                    case FieldDescriptor.FieldTypeCode.Decimal:
                        if (convertible.GetType() == typeof(char))
                        {
                            return (decimal)convertible.ToInt32(InvariantNumberFormat);
                        }

                        return convertible.ToDecimal(InvariantNumberFormat);
                    case FieldDescriptor.FieldTypeCode.String:
                        return convertible.ToString(InvariantNumberFormat);
                }
            }
            catch
            {
            }

            error = true;
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Expression2 CreateResult(OptionSet a)
        {
            return this;
        }

        /// <summary>
        /// Unlike TryConvert, this never returns null because of overflow. An out-of-range value is
        /// reported as out of bounds when a.IsRetained() is true and the node's Type is not
        /// Decimal. Otherwise Generate reports it. Either way the caller gets
        /// CallEmitter.WrapValue(b, Location), so compilation can continue. Other exception types
        /// still propagate.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ValueNode ConvertChecked(OptionSet a, TypeInfo b)
        {
            try
            {
                return ConvertCore(a, b);
            }
            catch (OverflowException)
            {
                if (a.IsRetained() && Type.TypeCode() != FieldDescriptor.FieldTypeCode.Decimal)
                {
                    a.GetSiblingCursor().Report(221, Location, "Result out of bounds.  Got value '{0}' but expected type '{1}'", FormatValue(), b.MapName());
                }
                else
                {
                    Generate(a, b, false);
                }

                return CallEmitter.WrapValue(b, Location);
            }
        }

        /// <summary>
        /// Returns null on overflow and reports nothing, for callers that only want to test whether
        /// the value fits.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ValueNode TryConvert(OptionSet a, TypeInfo b)
        {
            try
            {
                return ConvertCore(a, b);
            }
            catch (OverflowException)
            {
                return null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private ValueNode ConvertCore(OptionSet a, TypeInfo b)
        {
            // A wrapper whose type already matches is rebuilt as a plain typed constant from its
            // value, which can throw if the boxed value does not match b exactly. A non-wrapper is
            // returned as it is.
            if (Type == b)
            {
                return IsWrapper() ? CreateTypedNode(b, GetValue(), Location) : this;
            }

            if (!b.IsNullableType())
            {
                return ConvertTo(a.IsRetained(), b);
            }

            // A nullable target converts to its underlying type recursively and wraps the result
            // in CompositeNode. A null inner result is passed on, and so is an OverflowException
            // from the recursion.
            ValueNode inner = ConvertCore(a, TargetHolder.GetTargetOf(b));
            if (inner != null)
            {
                return new CompositeNode(inner, b);
            }

            return null;
        }

        /// <summary>
        /// With the same type, the answer comes from the subclass's IsExactType. With any other
        /// type, only DiagnosticWriter instances count as compatible.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsCompatibleWith(TypeInfo a)
        {
            if (a == Type)
            {
                return IsExactType();
            }

            return this is DiagnosticWriter;
        }

        public abstract bool IsExactType();

        /// <summary>
        /// Defaults to false. The Generate mismatch check and the same-type branch of ConvertCore
        /// depend on subclasses that override this.
        /// </summary>
        public virtual bool IsWrapper()
        {
            return false;
        }

        public virtual bool IsIndirect()
        {
            return false;
        }

        /// <summary>
        /// Constant nodes always report a value, which sets them apart from other Expression2
        /// nodes.
        /// </summary>
        public override bool HasValue()
        {
            return true;
        }

        public abstract bool IsNullable();

        /// <summary>
        /// Defaults to false. Subclasses opt in by overriding.
        /// </summary>
        public override bool IsConstant()
        {
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void WriteIL(ILWriter a)
        {
        }

        /// <summary>
        /// Sealed so every constant subclass is shared between clones instead of copied, which
        /// depends on constants never changing after construction.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public sealed override Expression2 Clone(CloneContext a)
        {
            return this;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void CopyStateTo(CloneContext a, Expression2 b)
        {
            // Throws NotSupportedException whenever called, so no subclass state can be copied
            // onto another node this way.
            throw new NotSupportedException("Cannot serialize constant value.");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Expression ToNewExpression(BitFlags a)
        {
            // Expression.Constant checks that the boxed value can be assigned to NodeType's CLR
            // type and throws ArgumentException if it cannot, so GetBoxedValue must return an
            // object of a matching type.
            return Expression.Constant(GetBoxedValue(), NodeType.GetClrType());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool CanConvert(OptionSet a)
        {
            return true;
        }
    }
}
