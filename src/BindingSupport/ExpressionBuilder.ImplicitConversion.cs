/*
 * Decides, step by step, what an expression becomes when used as a given target type. Resolve
 * enters ResolveCore with explicit conversion off. ResolveCore casts its untyped arguments, then
 * runs a fixed chain of cases, each either returning or falling through: null values, identical
 * types, null-typed sources, special descriptor types, dynamic targets, value conversions,
 * generics, general lookups, enums, pointers, arrays and composites. A null return means no
 * conversion was found. ResolveWithCache tries TryResolve first and, on failure, has the
 * expression Generate against the target.
 */
using AccessModes;
using ArraySymbols;
using Ast;
using Binding;
using Bindings;
using Compilation;
using Configuration;
using Context;
using Data.Options;
using MemberKinds;
using Descriptors;
using ModelTypes;
using Dynamic.Conversion;
using Emit.Operands.Identity;
using OperationBindingFlags;
using MethodGroups;
using RefExpressions;
using DefaultValueExpressions;
using NullPointerLiterals;
using Lowering;
using Messages;
using Nodes.Sequence;
using PointerTypeProxies;
using TargetTypeConversions;
using IntLiteralNodes;
using Rewriting;
using ModelMembers;
using StructuralComparers;
using Templating;
using ExpressionModel;

namespace BindingSupport
{
    internal static partial class ExpressionBuilder
    {
        public static Expression2 Resolve(object options, object expression, object targetType, SourceLocation location)
        {
            return ResolveCore(options, expression, targetType, location, false);
        }

        /// <summary>
        /// The first check that returns wins, so reordering checks changes which conversion is
        /// chosen. explicitConversion only changes the lookup flags given to ResultBuilder.
        /// </summary>
        private static Expression2 ResolveCore(object options, object expression, object targetType, SourceLocation location, bool explicitConversion)
        {
            var opts = (OptionSet)options;
            var source = (Expression2)expression;
            var target = (TypeInfo)targetType;

            // A null value can go only to a reference target; any other target returns null at
            // once. Outside Legacy mode an ExpressionNode source goes to StaticFieldHoister, while
            // other sources continue to the checks below.
            if (source.State == EmitState.NullValue)
            {
                if (!target.IsReference())
                    return null;

                if (opts.GetCursor().GetSettings().GetCompiler().Mode != AccessMode.Legacy)
                {
                    var node = expression as ExpressionNode;
                    if (node != null)
                        return new StaticFieldHoister(target, node, location).Build(opts);
                }
            }

            TypeInfo sourceType = source.Type;

            // Because targetType is typed object, this comparison is by reference. Matching types
            // keep the expression unchanged, except for three descriptor types, which return null
            // even when both sides match.
            if (sourceType == targetType)
            {
                if (sourceType == TypeDescriptor.Quaternary
                    || sourceType == TypeDescriptor.Primary
                    || sourceType == TypeDescriptor.Nonary)
                    return null;
                return source;
            }

            if (sourceType.TypeCode() == FieldDescriptor.FieldTypeCode.Null)
            {
                // Class and array targets whose type code is Object get a direct binding. The
                // other listed kinds, and class or array targets with another code, go on to the
                // ResultBuilder below. Any unlisted kind returns null.
                switch (((ArrayNode)targetType).Kind)
                {
                    case TypeKind.Class:
                    case TypeKind.ArrayType:
                        if (target.TypeCode() == FieldDescriptor.FieldTypeCode.Object)
                            return BindingFactory.Create(expression, targetType);
                        break;
                    case TypeKind.Struct:
                    case TypeKind.Delegate:
                    case TypeKind.Enum:
                    case TypeKind.Interface:
                    case TypeKind.TypeParameter:
                        break;
                    default:
                        return null;
                }

                // The source becomes the single item of the list. Explicit flags are passed only
                // when explicitConversion is true, and Resolve never sets it.
                var items = new NodeList(1);
                items.Add(new ListItem(source));
                return new ResultBuilder(target, explicitConversion ? LookupFlags.Explicit : LookupFlags.None, items, location).Build(opts);
            }

            // A Nonary source binds directly to any target except one of kind
            // InternalCompilerType.
            if (sourceType == TypeDescriptor.Nonary)
            {
                if (((ArrayNode)targetType).Kind == TypeKind.InternalCompilerType)
                    return null;
                return BindingFactory.Create(expression, targetType);
            }

            if (sourceType == TypeDescriptor.Denary)
                return new ChainedResolver(new PassthroughNode(target, source.GetLocation()), source.GetLocation()).Build(opts);

            if (target.IsDynamic())
                return ResolveDynamic(options, expression, targetType);

            var value = expression as ValueNode;
            if (value != null)
            {
                // Any exception from FindConversion becomes a ConfigurationException that carries
                // the location. A null result falls through to the later checks.
                try
                {
                    value = value.FindConversion(target);
                }
                catch
                {
                    throw new ConfigurationException(StringTable.Get(44246), new object[] { location });
                }

                if (value != null)
                    return value;
            }

            // When both sides are generic, member matching decides the result. A generic source
            // that is a SequenceNode containing a match yields no conversion.
            if (sourceType.IsGeneric())
            {
                if (target.IsGeneric())
                    return ResolveMemberMatch(options, expression, targetType, location);

                if (expression is SequenceNode && SequenceNode.ContainsMatch(sourceType))
                    return null;
            }

            if (expression is ByRefType)
                return null;

            // Built-in conversion, type matching and user conversion are tried in this order, and
            // each runs only if the previous one returned null.
            Expression2 result = BuildConversion(expression, sourceType, targetType);
            if (result != null)
                return result;

            result = MatchType(expression, targetType, explicitConversion);
            if (result != null)
                return result;

            result = FindUserConversion(expression, sourceType, targetType);
            if (result != null)
                return result;

            var array = expression as ArraySymbol;
            // A constant ArraySymbol converted to an enum becomes a CompositeNode around the
            // integer literal 0, placed at the array's location.
            if (array != null && target.IsEnum() && array.IsConstant())
                return new EnumLiterals.CompositeNode(new IntLiteralNode(opts.GetSelection(), 0, array.GetLocation()), target);

            var pointer = targetType as PointerTypeProxy;
            if (pointer != null)
            {
                // An identical pointer type is kept as is. Any pointer source can be bound to a
                // pointer whose inner kind is Void.
                if (sourceType.IsPointer())
                {
                    if (sourceType == pointer)
                        return source;
                    if (pointer.Inner().Kind == TypeKind.Void)
                        return BindingFactory.Create(expression, targetType);
                }

                if (sourceType == TypeDescriptor.Quaternary)
                    return new ModuleResolver(target, location);
            }

            if (sourceType == TypeDescriptor.Primary)
            {
                // A null from ResolveInternal yields the shared IdentityOperand rather than null,
                // so a Primary source never reports failure here.
                Expression2 bound = ((MemberBinder)expression).ResolveInternal(opts, target);
                if (bound == null)
                    return IdentityOperand.Instance;
                return bound.Build(opts);
            }

            if (sourceType == TypeDescriptor.Secondary
                && targetType == opts.GetCursor().GetWellKnownTypes().SecondaryEntry)
                return source;

            // Equal array types keep the source only when they are the same reference. Otherwise
            // the source is bound to the target.
            if (sourceType.IsArray() && ArrayEquality.TypesEqual(sourceType, targetType))
            {
                if (sourceType == targetType)
                    return source;
                return BindingFactory.Create(expression, targetType);
            }

            // Only a CompositeNode reaches the collection and sequence checks. Every other
            // expression ends here with null.
            var composite = expression as CompositeNode;
            if (composite == null)
                return null;

            if (targetType == opts.GetCursor().GetWellKnownTypes().CollectionEntry
                || targetType == opts.GetCursor().GetWellKnownTypes().SequenceEntry)
                return composite.Resolve(opts, target);

            return null;
        }

        public static Expression2 ResolveWithCache(object options, object expression, object targetType, SourceLocation location)
        {
            Expression2 result = TryResolve(options, expression, targetType, location);
            if (result != null)
                return result;

            // The Septenary target is exempt from Generate. For any other target Generate runs
            // with false as its flag, and null is still returned.
            if (targetType != TypeDescriptor.Septenary)
                ((Expression2)expression).Generate((OptionSet)options, (TypeInfo)targetType, false);

            return null;
        }
    }
}
