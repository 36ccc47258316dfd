/*
 * The conversion entry points that the other parts of ExpressionBuilder and the operators call:
 * required implicit conversions that report failure, the searches that only test whether a
 * conversion exists, structural type equality, the array-to-interface rule, and the explicit
 * conversion steps used by EmitConversion. They are built from the implicit numeric
 * (BuildConversion), explicit numeric (BuildExpression), reference (CompareCore, MatchType) and
 * general (ResolveCore) rules in the other parts, and the implicit boxing rules here
 * (FindUserConversion). The explicit enumeration conversions go through the numeric ones between
 * the underlying types (TryEmitEnumConversion), and the user-defined conversion of an explicit
 * cast calls the conversion operator that the source or the target type declares
 * (TryEmitUserDefinedConversion).
 */
using System;
using ArrayTypeProxies;
using Bindings;
using Context;
using ModelTypes;
using ExpressionWrappers;
using ExpressionModel;

namespace BindingSupport
{
    internal static partial class ExpressionBuilder
    {
        /// <summary>
        /// A required implicit conversion: the converted expression, or null after the failure has
        /// been reported at location.
        /// </summary>
        public static Expression2 Convert(object options, object expression, object targetType, SourceLocation location)
        {
            return ResolveWithCache(options, expression, targetType, location);
        }

        /// <summary>
        /// An implicit standard conversion that needs no context: numeric first, then reference.
        /// Null when neither applies; nothing is reported.
        /// </summary>
        public static Expression2 Convert(object expression, object targetType)
        {
            TypeInfo sourceType = ((Expression2)expression).Type;
            if ((object)sourceType == targetType)
                return (Expression2)expression;
            return BuildConversion(expression, sourceType, targetType) ?? MatchType(expression, targetType, true);
        }

        /// <summary>
        /// Converts an operator operand to the type the operator takes, reporting a failure.
        /// </summary>
        public static Expression2 ConvertOperand(object options, object expression, object targetType, SourceLocation location)
        {
            return ResolveWithCache(options, expression, targetType, location);
        }

        /// <summary>
        /// The implicit conversion, if there is one; nothing is reported.
        /// </summary>
        private static Expression2 TryResolve(object options, object expression, object targetType, SourceLocation location)
        {
            return Resolve(options, expression, targetType, location);
        }

        /// <summary>
        /// Every value converts to dynamic: a value type is boxed, anything else keeps its value
        /// and only changes its static type.
        /// </summary>
        private static Expression2 ResolveDynamic(object options, object expression, object targetType)
        {
            Expression2 source = (Expression2)expression;
            if (source.Type.IsValueType())
                return new ConvertExpression(source, (TypeInfo)targetType);
            return BindingFactory.Create(expression, targetType);
        }

        /// <summary>
        /// The implicit boxing conversion from source to target: a value type to object, dynamic
        /// or System.ValueType, an enum to System.Enum, a value type to an interface it
        /// implements, and a nullable value to a reference type that its underlying type boxes to
        /// (cast back to that type, so that the run time checks it). Without an expression the
        /// result only tells whether the conversion exists (the Terminal marker); null when it
        /// does not.
        /// </summary>
        private static Expression2 FindUserConversion(object expression, object sourceType, object targetType)
        {
            TypeInfo source = (TypeInfo)sourceType;
            TypeInfo target = (TypeInfo)targetType;
            switch (target.TypeCode())
            {
                case FieldDescriptor.FieldTypeCode.Object:
                case FieldDescriptor.FieldTypeCode.Dynamic:
                case FieldDescriptor.FieldTypeCode.ValueType:
                    return TypeInfo.IsValueType(source) ? Box(expression, target) : null;
                case FieldDescriptor.FieldTypeCode.Enum:
                    return source.IsEnum() ? Box(expression, target) : null;
            }
            if (source.IsNullableType())
            {
                if (!TypeInfo.IsReferenceType(target))
                    return null;
                Expression2 boxed = FindUserConversion(expression, ReflectionHelpers.BindingHelpers.GetFirstArgument(source), target);
                if (boxed != null && expression != null)
                    boxed = new ConvertExpression(boxed, target);
                return boxed;
            }
            if (target.IsInterface() && TypeInfo.IsValueType(source) && source.Implements(target, true))
                return Box(expression, target);
            return null;
        }

        private static Expression2 Box(object expression, TypeInfo target)
        {
            return expression == null ? Constants.OperandBase.Terminal : new InexactMatching.InexactMatch((Expression2)expression, target);
        }

        /// <summary>
        /// Whether an implicit reference conversion takes source to target: for a type parameter
        /// source the type-parameter rules (and, with referenceOnly, a source known to be a
        /// reference type), for any other source the reference rules of AreEquivalent2.
        /// </summary>
        private static bool HasImplicitOperator(object sourceType, object targetType, bool referenceOnly)
        {
            TypeInfo source = (TypeInfo)sourceType;
            if (source.Kind == MemberKinds.TypeKind.TypeParameter)
                return ResolveMatch(null, source, targetType) != null && (!referenceOnly || TypeInfo.IsReferenceType(source));
            return AreEquivalent2(source, targetType);
        }

        /// <summary>
        /// A conversion to or from a type parameter: the reference rules of CompareCore decide it.
        /// </summary>
        private static Expression2 FindGenericConversion(object options, object expression, object targetType)
        {
            return CompareCore(expression, ((Expression2)expression).Type, targetType);
        }

        /// <summary>
        /// Searches for a conversion of the given kind without reporting. The callers search for
        /// implicit conversions, which is what is done for every kind.
        /// </summary>
        public static Expression2 FindConversion(object options, object expression, object targetType, object kind, SourceLocation location)
        {
            return Resolve(options, expression, targetType, location);
        }

        /// <summary>
        /// Whether a value of the first type converts implicitly to the second; the result is the
        /// shared Terminal marker when it does and null when it does not.
        /// </summary>
        public static Expression2 FindConversion(object options, object sourceType, object targetType)
        {
            if (sourceType == null || targetType == null)
                return null;
            return IsImplicitlyConvertible((TypeInfo)sourceType, targetType) ? Constants.OperandBase.Terminal : null;
        }

        /// <summary>
        /// Identity, an implicit numeric conversion or an implicit reference conversion.
        /// </summary>
        public static bool IsImplicitlyConvertible(TypeInfo sourceType, object targetType)
        {
            if ((object)sourceType == targetType)
                return true;
            return BuildConversion(null, sourceType, targetType) != null || CompareTypes(sourceType, targetType, true);
        }

        public static bool AreEquivalent(object first, object second, bool ignoreDynamic)
        {
            return CompareTypes(first, second, ignoreDynamic);
        }

        /// <summary>
        /// Structural type equality: the same type, arrays of the same rank with equal element
        /// types, or instances of the same generic definition with equal type arguments. With
        /// ignoreDynamic, dynamic and object count as the same type, and an implicit reference
        /// conversion also fits (AreEquivalent2): a reference type to object, to a base class or
        /// to an interface it implements, and so an array to an array of such elements; type
        /// arguments must still be equal (tested both ways).
        /// </summary>
        private static bool CompareTypes(object a, object b, bool ignoreDynamic)
        {
            if (a == b)
                return true;
            TypeInfo left = a as TypeInfo;
            TypeInfo right = b as TypeInfo;
            if (left == null || right == null)
                return false;
            if (ignoreDynamic
                && (left.IsDynamic() && right.TypeCode() == FieldDescriptor.FieldTypeCode.Object
                    || right.IsDynamic() && left.TypeCode() == FieldDescriptor.FieldTypeCode.Object))
                return true;
            if (ignoreDynamic && TypeInfo.IsReferenceType(left)
                && (right.TypeCode() == FieldDescriptor.FieldTypeCode.Object || TypeInfo.IsSubclassOf(left, right, true)))
                return true;
            ArrayTypeProxy leftArray = left as ArrayTypeProxy;
            ArrayTypeProxy rightArray = right as ArrayTypeProxy;
            if (leftArray != null || rightArray != null)
            {
                return leftArray != null && rightArray != null
                    && leftArray.GetRank() == rightArray.GetRank()
                    && CompareTypes(left.GetElementType(), right.GetElementType(), ignoreDynamic);
            }
            if (!left.IsGeneric() || !right.IsGeneric() || left.GetGenericDefinition() != right.GetGenericDefinition())
                return false;
            TypeInfo[] leftArguments = left.GetTypeArguments();
            TypeInfo[] rightArguments = right.GetTypeArguments();
            if (leftArguments.Length != rightArguments.Length)
                return false;
            for (int i = 0; i < leftArguments.Length; i++)
            {
                if (!CompareTypes(leftArguments[i], rightArguments[i], ignoreDynamic) || !CompareTypes(rightArguments[i], leftArguments[i], ignoreDynamic))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Whether a one-dimensional array converts to a generic interface that arrays implement,
        /// such as a list of its element type; with variance the element may convert by
        /// reference, as the runtime allows.
        /// </summary>
        private static bool MatchArrayInterface(object sourceArray, object targetType, bool variance)
        {
            ArrayTypeProxy array = (ArrayTypeProxy)sourceArray;
            TypeInfo target = (TypeInfo)targetType;
            if (array.GetRank() != 1 || !target.IsInterface() || !target.IsGeneric())
                return false;
            Type runtimeArray = array.TypeFromHandle();
            Type runtimeTarget = target.TypeFromHandle();
            if (runtimeArray == null || runtimeTarget == null)
                return false;
            if (!variance)
                return runtimeTarget.IsAssignableFrom(runtimeArray) && CompareTypes(array.GetElementType(), target.GetTypeArguments()[0], true);
            return runtimeTarget.IsAssignableFrom(runtimeArray);
        }

        /// <summary>
        /// The standard explicit conversion: any implicit conversion, an explicit numeric one, or
        /// (from anything but the null type) an explicit reference or unboxing conversion, which
        /// the run time checks.
        /// </summary>
        private static Expression2 TryEmitStandardConversion(object options, object expression, object targetType, SourceLocation location)
        {
            Expression2 result = ResolveCore(options, expression, targetType, location, true) ?? BuildExpression(options, expression, targetType);
            if (result != null)
                return result;
            TypeInfo sourceType = ((Expression2)expression).Type;
            if (sourceType.TypeCode() == FieldDescriptor.FieldTypeCode.Null)
                return null;
            return TryEmitEnumConversion(options, expression, sourceType, (TypeInfo)targetType, location) ?? CompareCore(expression, sourceType, targetType);
        }

        /// <summary>
        /// An explicit enumeration conversion: between an enum and a numeric type or another
        /// enum. An enum's value is a value of its underlying type, so the conversion is the
        /// numeric one between the underlying types, and only the static types change around it.
        /// </summary>
        private static Expression2 TryEmitEnumConversion(object options, object expression, TypeInfo sourceType, TypeInfo targetType, SourceLocation location)
        {
            if (!sourceType.IsEnum() && !targetType.IsEnum())
                return null;
            TypeInfo sourceValue = sourceType.IsEnum() ? GetEnumUnderlyingType((Data.Options.OptionSet)options, sourceType) : sourceType;
            TypeInfo targetValue = targetType.IsEnum() ? GetEnumUnderlyingType((Data.Options.OptionSet)options, targetType) : targetType;
            if (sourceValue == null || targetValue == null || !sourceValue.IsNumeric() || !targetValue.IsNumeric())
                return null;
            Expression2 value = sourceType.IsEnum() ? BindingFactory.Create(expression, sourceValue) : (Expression2)expression;
            Expression2 converted = sourceValue == targetValue ? value : TryEmitStandardConversion(options, value, targetValue, location);
            if (converted == null)
                return null;
            return targetType.IsEnum() ? BindingFactory.Create(converted, targetType) : converted;
        }

        /// <summary>
        /// The predefined integral type that holds an enum's values; null when the enum has no
        /// run-time type to read it from.
        /// </summary>
        internal static TypeInfo GetEnumUnderlyingType(Data.Options.OptionSet options, TypeInfo enumType)
        {
            Type runtime = enumType.TypeFromHandle();
            if (runtime == null || !runtime.IsEnum)
                return null;
            Pipeline.Stages.PipelineStage stage = options.GetSelection();
            switch (Type.GetTypeCode(runtime.GetEnumUnderlyingType()))
            {
                case TypeCode.SByte: return stage.SByte;
                case TypeCode.Byte: return stage.Byte;
                case TypeCode.Int16: return stage.Short;
                case TypeCode.UInt16: return stage.UShort;
                case TypeCode.UInt32: return stage.UInt;
                case TypeCode.Int64: return stage.Long;
                case TypeCode.UInt64: return stage.ULong;
                default: return stage.Int32;
            }
        }

        /// <summary>
        /// An explicit conversion from the value inside a nullable source: the unwrapped value is
        /// converted from the underlying type.
        /// </summary>
        private static Expression2 TryEmitUnwrappedConversion(object expression, object underlyingType, object targetType)
        {
            Expression2 unwrapped = ExpressionWrapper.Create(expression);
            if (underlyingType == targetType)
                return unwrapped;
            return BuildConversion(unwrapped, underlyingType, targetType);
        }

        /// <summary>
        /// A user-defined explicit conversion: a conversion operator (op_Explicit or op_Implicit)
        /// of the source or the target type whose parameter the source converts to and whose
        /// result converts to the target, each by a standard conversion; one that takes the
        /// source type and gives the target type exactly is preferred. The operator is called with
        /// the source, and its result converted to the target. Null when there is none.
        /// </summary>
        private static Expression2 TryEmitUserDefinedConversion(object options, object expression, object targetType, SourceLocation location)
        {
            Expression2 source = (Expression2)expression;
            TypeInfo target = (TypeInfo)targetType;
            ModelMethods.AttributeBuilderSource best = null;
            foreach (TypeInfo owner in new TypeInfo[] { source.Type, target })
            {
                foreach (string name in new string[] { "op_Explicit", "op_Implicit" })
                {
                    System.Collections.Generic.IList<ModelMembers.ArrayNode> members = MemberTables.BindingContext.rhx4luc0fgd(owner, name, false);
                    if (members == null)
                        continue;
                    foreach (ModelMembers.ArrayNode member in members)
                    {
                        ModelMethods.AttributeBuilderSource method = member as ModelMethods.AttributeBuilderSource;
                        if (method == null || method.GetParameters() == null || method.GetParameters().Count() != 1)
                            continue;
                        TypeInfo parameter = method.GetParameters().GetTypes()[0];
                        TypeInfo result = method.GetReturnType();
                        if (!IsImplicitlyConvertible(source.Type, parameter) || !IsImplicitlyConvertible(result, target) && TryEmitStandardConversion(options, BindingFactory.Create(source, result), target, location) == null)
                            continue;
                        if (best == null || parameter == source.Type && result == target)
                            best = method;
                    }
                }
            }
            if (best == null)
                return null;
            Compilation.NodeList arguments = new Compilation.NodeList(1);
            arguments.Add(new Ast.ListItem(source));
            Expression2 call = new Bindings.BindingNode(new MethodGroups.ExpressionNode(best, best.GetOwner(), location), arguments).Resolve((Data.Options.OptionSet)options);
            if (call == null || call.Type == target)
                return call;
            return TryEmitStandardConversion(options, call, target, location);
        }
    }
}
