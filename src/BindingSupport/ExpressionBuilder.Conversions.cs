/*
 * The conversion entry points that the other parts of ExpressionBuilder and the operators call:
 * required implicit conversions that report failure, the searches that only test whether a
 * conversion exists, structural type equality, the array-to-interface rule, and the explicit
 * conversion steps used by EmitConversion. They are built from the implicit numeric
 * (BuildConversion), explicit numeric (BuildExpression), reference (CompareCore, MatchType) and
 * general (ResolveCore) rules in the other parts. This binder looks up no user-defined conversion
 * operators, so those searches find nothing.
 */
using System;
using ArrayTypeProxies;
using Bindings;
using Context;
using Descriptors2;
using ExpressionWrappers;
using Trees2;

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
        /// A user-defined implicit conversion from source to target. No conversion operators are
        /// looked up, so there is none.
        /// </summary>
        private static Expression2 FindUserConversion(object expression, object sourceType, object targetType)
        {
            return null;
        }

        /// <summary>
        /// Whether a user-defined implicit operator converts source to target; as no operators are
        /// looked up, never.
        /// </summary>
        private static bool HasImplicitOperator(object sourceType, object targetType, bool lifted)
        {
            return false;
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
        /// The standard explicit conversion: any implicit conversion, or an explicit numeric one.
        /// </summary>
        private static Expression2 TryEmitStandardConversion(object options, object expression, object targetType, SourceLocation location)
        {
            return ResolveCore(options, expression, targetType, location, true) ?? BuildExpression(options, expression, targetType);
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
        /// A user-defined explicit conversion; none is looked up, so there is none.
        /// </summary>
        private static Expression2 TryEmitUserDefinedConversion(object options, object expression, object targetType, SourceLocation location)
        {
            return FindUserConversion(expression, ((Expression2)expression).Type, targetType);
        }
    }
}
