/*
 * Decides whether an expression can stand where a given type is expected, and builds converted
 * argument lists for tuple-like targets. CanConvertTo first tries IsIdentityMatch, which narrows
 * deferred and composite expressions and then falls back to IsAssignableTo. IsAssignableTo tries
 * direct conversions, user conversions, callable signatures and constant ranges in a fixed order,
 * and the first success wins. ResolveMemberMatch and ParametersMatch walk the target's children
 * position by position and call Resolve or IsAssignableTo for each one. The two selection helpers
 * run IsAssignableTo on OperandBase wrappers, so they compare bare types without any constant or
 * sequence special cases.
 */
using System.Collections.Generic;
using AccessModes;
using ArraySymbols;
using Binding;
using BindingNodes;
using DelegateCreation;
using ConditionalNodes;
using Constants;
using Data.Options;
using Descriptors;
using Handlers;
using Int32Literals;
using Int64Literals;
using Nodes.Sequence;
using Nodes.Wrapping;
using PointerTypeProxies;
using StructuralComparers;
using Templating;
using TypeCheckSamples;
using ExpressionModel;
using MemberKinds;

namespace BindingSupport
{
    internal static partial class ExpressionBuilder
    {
        /// <summary>
        /// Builds a WrapperNode whose arguments are the expression's elements, each resolved to the
        /// matching child type of targetType, or returns null when the counts differ or any element
        /// fails to resolve.
        /// </summary>
        private static ExpressionModel.Expression2 ResolveMemberMatch(
            object options,
            object expression,
            object targetType,
            Context.SourceLocation location
        )
        {
            var parameterTypes = ((ModelTypes.TypeInfo)targetType).Children();
            // A count mismatch rejects the match before any binding is created or any error is
            // reported.
            if (((ExpressionModel.Expression2)expression).Type.GetCount() != parameterTypes.Length)
            {
                return null;
            }

            var headerValues = targetType as HeaderValues.HeaderValueSet;
            var sequence = expression as SequenceNode;

            ExpressionModel.Expression2 reference;
            // Sequence literals supply their items directly, and reference-kind expressions skip
            // the temporary binding, so reference is the expression itself in both of those cases.
            if (sequence != null || TypeKindChecks.IsReferenceKind(expression))
            {
                reference = (ExpressionModel.Expression2)expression;
            }
            else
            {
                // The expression is stored once in a new binding, so each element below reads from
                // that binding rather than evaluating the original expression again for every
                // index.
                var binding = BindingNode.Create(
                    ((ExpressionModel.Expression2)expression).Type,
                    ((OptionSet)options).Reference,
                    location,
                    false
                );
                // The expression is replaced by a handler that holds one reference to the binding,
                // and a second, separate reference is created for the element reads.
                expression = new ConnectionReleaseHandler(
                    binding.CreateReference((OptionSet)options, location),
                    (ExpressionModel.Expression2)expression,
                    location
                );
                reference = binding.CreateReference((OptionSet)options, location);
            }

            var arguments = new List<ExpressionModel.Expression2>(((ModelMembers.ArrayNode)targetType).GetCount());
            for (int i = 0; i < ((ModelMembers.ArrayNode)targetType).GetCount(); ++i)
            {
                ExpressionModel.Expression2 argument;
                if (sequence == null)
                {
                    // For non-sequence sources, element i is read through the shared reference
                    // using the i-th generated field name and bound with the current options.
                    argument = new ConditionalNode(
                        reference,
                        HeaderValues.HeaderValueSet.FieldName(i)
                    ).Bind((OptionSet)options);
                }
                else
                {
                    argument = sequence.Items()[i].Source();
                    if (headerValues != null)
                    {
                        var name = sequence.Items()[i].Name();
                        // An unnamed item is accepted, but a name that differs from the target's
                        // i-th name reports error 8123 and still lets the conversion continue.
                        if (name != null && name != headerValues.Names()[i])
                        {
                            ((OptionSet)options).GetSiblingCursor().ReportError(
                                8123,
                                1,
                                location,
                                Messages.StringTable.Get(43802),
                                name,
                                headerValues.ToText()
                            );
                        }
                    }
                }

                // Any element that cannot be resolved aborts the whole match, so the result is
                // never built from a partial list.
                var resolved = Resolve(options, argument, parameterTypes[i], location);
                if (resolved == null)
                {
                    return null;
                }
                arguments.Add(resolved);
            }

            return new WrapperNode(
                (ExpressionModel.Expression2)expression,
                (ModelTypes.TypeInfo)targetType,
                arguments,
                location
            );
        }

        /// <summary>
        /// Reports whether every positional child of the expression's type can be assigned to the
        /// matching child of targetType; a count mismatch returns false at once.
        /// </summary>
        private static bool ParametersMatch(
            object expression,
            object targetType
        )
        {
            var sourceType = ((ExpressionModel.Expression2)expression).Type;
            if (sourceType.GetCount() != ((ModelMembers.ArrayNode)targetType).GetCount())
            {
                return false;
            }

            var sourceParameters = sourceType.Children();
            var targetParameters = ((ModelTypes.TypeInfo)targetType).Children();

            var sequence = expression as SequenceNode;
            var items = sequence != null ? sequence.Items() : null;

            for (int i = 0; i < ((ModelMembers.ArrayNode)targetType).GetCount(); ++i)
            {
                // Sequence items are checked through their own source expressions, so constant and
                // literal rules in IsAssignableTo still apply to them, while other sources are
                // checked only by the element type, wrapped in an OperandBase.
                object source = items == null
                    ? (object)new OperandBase(sourceParameters[i])
                    : items[i].Source();
                if (!IsAssignableTo(source, targetParameters[i]))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Implicit convertibility test: identity first, then two special source descriptors, then
        /// a search through FindConversion with the Implicit kind and no source location.
        /// </summary>
        public static bool CanConvertTo(
            object options,
            object expression,
            object targetType
        )
        {
            if (IsIdentityMatch(options, expression, targetType))
            {
                return true;
            }

            var sourceType = ((ExpressionModel.Expression2)expression).Type;
            var target = (ModelTypes.TypeInfo)targetType;

            // A source typed TypeDescriptor.Primary converts only to class or interface targets,
            // and only when the expression's MemberBinder reports a binding for that target.
            if ((object)sourceType == (object)TypeDescriptor.Primary)
            {
                if (target.IsClass() || target.IsInterface())
                {
                    return ((MemberBinder)expression).HasBinding((OptionSet)options, target);
                }
                return false;
            }

            if ((object)sourceType == (object)TypeDescriptor.Secondary)
            {
                // A source typed TypeDescriptor.Secondary converts only to the type system's
                // function type, compared by reference.
                return targetType == (object)((OptionSet)options).GetCursor().GetTypeSystem().FunctionType.Resolve();
            }

            return FindConversion(
                options,
                expression,
                targetType,
                ConversionKind.Implicit,
                Context.SourceLocation.None
            ) != null;
        }

        /// <summary>
        /// Stricter check used before the implicit-conversion search; a deferred expression is
        /// decided entirely here and never reaches IsAssignableTo.
        /// </summary>
        public static bool IsIdentityMatch(
            object options,
            object expression,
            object targetType
        )
        {
            var optionSet = (OptionSet)options;

            if (((ExpressionModel.Expression2)expression).State == EmitState.Deferred)
            {
                if (!((ModelTypes.TypeInfo)targetType).IsClass())
                {
                    return false;
                }
                // In Strict access mode a deferred expression never matches.
                if (optionSet.GetCursor().GetCompilation().GetSettings().AccessMode == AccessMode.Strict)
                {
                    return false;
                }
                var node = expression as MethodGroups.ExpressionNode;
                if (node == null)
                {
                    return false;
                }
                return MethodEmitterBase.MatchesSignature(options, node, targetType);
            }

            // A composite node matches the resolved object or dynamic type outright; any other
            // target falls through to the general assignability test.
            if (expression is CompositeNode)
            {
                var typeSystem = optionSet.GetCursor().GetTypeSystem();
                if (targetType == (object)typeSystem.ObjectType.Resolve() ||
                    targetType == (object)typeSystem.DynamicType.Resolve())
                {
                    return true;
                }
            }

            return IsAssignableTo(expression, targetType);
        }

        /// <summary>
        /// Ordered chain of assignability tests in which the first one that succeeds returns true;
        /// the final array comparison decides whatever is left.
        /// </summary>
        public static bool IsAssignableTo(
            object expression,
            object targetType
        )
        {
            var sourceType = ((ExpressionModel.Expression2)expression).Type;
            var target = (ModelTypes.TypeInfo)targetType;

            if ((object)sourceType == targetType)
            {
                return true;
            }

            // Sources typed Nonary or Denary fit every target except those whose kind is
            // InternalCompilerType.
            if ((object)sourceType == (object)TypeDescriptor.Nonary ||
                (object)sourceType == (object)TypeDescriptor.Denary)
            {
                return ((ModelMembers.ArrayNode)targetType).Kind != TypeKind.InternalCompilerType;
            }

            // A generic-parameter target is decided only by FindGenericConversion, so the later
            // rules never apply to it.
            if (target.IsGenericParameter())
            {
                return FindGenericConversion(null, expression, targetType) != null;
            }

            if (BuildConversion(null, sourceType, targetType) != null)
            {
                return true;
            }

            if (HasImplicitOperator(sourceType, targetType, false))
            {
                return true;
            }

            if (FindUserConversion(null, sourceType, targetType) != null)
            {
                return true;
            }

            // When both types are callable, the answer depends only on ParametersMatch, and the
            // constant, array and pointer rules below are skipped.
            if (sourceType.IsCallable() && target.IsCallable())
            {
                return ParametersMatch(expression, targetType);
            }

            // Integer constants may go into smaller types when the value fits.
            var intConstant = expression as Int32Constant;
            if (intConstant != null)
            {
                int value = intConstant.Value;
                switch (target.TypeCode())
                {
                    case FieldDescriptor.FieldTypeCode.Byte:
                        // For example, a constant 200 fits Byte and returns true, while 300 breaks
                        // out of the switch and continues to the rules after it.
                        if (value >= 0 && value <= 255) return true;
                        break;
                    case FieldDescriptor.FieldTypeCode.SByte:
                        if (value >= -128 && value <= 127) return true;
                        break;
                    case FieldDescriptor.FieldTypeCode.Int16:
                        if (value >= -32768 && value <= 32767) return true;
                        break;
                    case FieldDescriptor.FieldTypeCode.UInt16:
                        if (value >= 0 && value <= 65535) return true;
                        break;
                    case FieldDescriptor.FieldTypeCode.UInt32:
                        // Any non-negative int fits UInt32 or UInt64, so -1 does not match either
                        // one here.
                        if (value >= 0) return true;
                        break;
                    case FieldDescriptor.FieldTypeCode.UInt64:
                        if (value >= 0) return true;
                        break;
                }
            }

            var longConstant = expression as Int64Constant;
            // A long constant converts only to UInt64, and only when it is zero or positive.
            if (longConstant != null &&
                target.TypeCode() == FieldDescriptor.FieldTypeCode.UInt64 &&
                longConstant.Value >= 0L)
            {
                return true;
            }

            if (expression is ArraySymbol && target.IsList())
            {
                // An array symbol fits a list target only when it is empty, and a non-empty one
                // returns false here without trying the later rules.
                return ((ArraySymbol)expression).IsEmpty();
            }

            // A source whose type code is Object converts to struct or enum targets and to nothing
            // else, because this branch always returns.
            if (sourceType.TypeCode() == FieldDescriptor.FieldTypeCode.Object)
            {
                var kind = ((ModelMembers.ArrayNode)targetType).Kind;
                return kind == TypeKind.Struct || kind == TypeKind.Enum;
            }

            // Any pointer converts to a pointer whose inner type has the Void kind.
            if (target.IsPointer() &&
                sourceType.IsPointer() &&
                ((PointerTypeProxy)targetType).Inner().Kind == TypeKind.Void)
            {
                return true;
            }

            return sourceType.IsArray() && ArrayEquality.TypesEqual(sourceType, targetType);
        }

        /// <summary>
        /// Scans the list, replacing best with each type that is assignable to the current best;
        /// for [A, B] with B assignable to A, best becomes B. A second pass returns null unless
        /// best is assignable to every other entry.
        /// </summary>
        public static ModelTypes.TypeInfo FindMostSpecific(
            IList<ModelTypes.TypeInfo> types
        )
        {
            ModelTypes.TypeInfo best = null;
            foreach (var type in types)
            {
                if (best == null)
                {
                    best = type;
                }
                else if (IsAssignableTo(new OperandBase(type), best))
                {
                    best = type;
                }
            }

            var bestOperand = new OperandBase(best);
            foreach (var type in types)
            {
                // Entries that are the same instance as best are skipped, so duplicates of the
                // winner do not cause a rejection.
                if ((object)best != (object)type && !IsAssignableTo(bestOperand, type))
                {
                    best = null;
                    break;
                }
            }
            return best;
        }

        /// <summary>
        /// Returns null for an empty list and the single element for a one-item list; otherwise it
        /// returns the only type that every other entry is assignable to.
        /// </summary>
        private static ModelTypes.TypeInfo FindUniqueMostSpecific(
            IList<ModelTypes.TypeInfo> types
        )
        {
            if (types.Count == 0)
            {
                return null;
            }
            if (types.Count == 1)
            {
                return types[0];
            }

            ModelTypes.TypeInfo result = null;
            for (int i = 0; i < types.Count; ++i)
            {
                bool matchesAll = true;
                for (int j = 0; j < types.Count; ++j)
                {
                    // Type i qualifies when each other type j converts to it; if X converts to Y
                    // but Y does not convert to X, only Y qualifies.
                    if (j != i && !IsAssignableTo(new OperandBase(types[j]), types[i]))
                    {
                        matchesAll = false;
                        break;
                    }
                }

                if (matchesAll)
                {
                    if (result == null)
                    {
                        result = types[i];
                    }
                    else
                    {
                        // A second qualifying type ends the search immediately and returns
                        // TypeDescriptor.Quinary instead of either candidate.
                        return TypeDescriptor.Quinary;
                    }
                }
            }
            // Null here means that no entry accepted all of the others.
            return result;
        }
    }
}
