/*
 * Classifies expressions and binding items by kind. IsNamedValueType checks an expression's type,
 * and IsReferenceKind picks a rule from the argument's runtime type, using IsNamedValueType so
 * that a qualifying value type counts as not a reference.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using App.Symbols;
using Generics;
using Binding;
using Components;
using UnityEngine;
using Object = UnityEngine.Object;

namespace TypeCheckSamples {
    internal static class TypeKindChecks {
        /// <summary>
        ///     Determines from the type of an expression whether it counts as a named value type.
        /// </summary>
        /// <param name="val">Expression to check</param>
        /// <returns>True if the expression's type qualifies; else false</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsNamedValueType(object val) {
            // The cast throws InvalidCastException unless val is a ExpressionModel.Expression2.
            ModelTypes.TypeInfo type = ((ExpressionModel.Expression2)val).Type;

            // Only a non-BoundSymbol can take the first arm, and only when ftl4aUBG524 and
            // IsValueTypeInfo both hold; every other case returns f9T4udSJOdC for the type.
            return type switch {
                _ when type.ftl4aUBG524() && !(val is BoundSymbol) && ModelTypes.TypeInfo.IsValueTypeInfo(type) => true,
                _ => type.f9T4udSJOdC()
            };
        }

        /// <summary>
        ///     Determines whether a value node, parameter, binder or component behaves like a reference.
        /// </summary>
        /// <param name="val">The item to check</param>
        /// <returns>True if the item behaves like a reference; else false</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsReferenceKind(object val) {
            // Arms are tried in order, so a ValueNode is decided by IsBindable before the
            // value-type check, and that check runs before the GenericParamRef, Binder and
            // ComponentBase arms.
            return val switch {
                Dynamic.Conversion.ValueNode _ => ((ExpressionModel.Expression2)val).IsBindable(),
                _ when IsNamedValueType(val) => false,
                GenericParamRef paramRef => !paramRef.IsRef && !paramRef.xUAa6fyjsqF(),
                Binding.Binder _ => true,
                ComponentBase component => component.HasNoInstance() || component.VjNfUrHync is BoundSymbol,
                _ => false
            };
        }
    }
}
