/*
 * Array creation with an initializer: new T[] { a, b }, new T[,] { { a, b }, { c, d } }, and the
 * arrays the compiler builds itself (params arguments, collection values). The initializer's
 * nesting gives the length of each dimension; every element is converted to the element type.
 * Emit allocates the array (newarr, or the multi-dimensional constructor) and stores each
 * element at its index.
 */
using System.Collections.Generic;
using System.Reflection.Emit;
using ArrayTypeProxies;
using Blocks;
using Context;
using Data.Options;
using ModelTypes;
using Text.Chaining;
using ExpressionModel;

namespace Calls
{
    public class CallNode : Expression2
    {
        /// <summary>
        /// The element type as written; null for an implicitly typed array (new[] { .. }).
        /// </summary>
        protected Expression2 requestedType;
        protected Fragment rankSpecifier;
        protected CompiledBlock initializers;
        protected int dimensions;
        protected TypeInfo elementType;
        /// <summary>
        /// Length of each dimension, outermost first, as the initializer's nesting gives it.
        /// </summary>
        protected List<int> arguments;
        /// <summary>
        /// The initializer's elements in row-major order, after Rewrite.
        /// </summary>
        protected List<Expression2> elements;

        public CallNode(Expression2 requestedType, Fragment rankSpecifier, CompiledBlock initializers, SourceLocation location)
        {
            this.requestedType = requestedType;
            this.rankSpecifier = rankSpecifier;
            this.initializers = initializers;
            this.location = location;
        }

        /// <summary>
        /// A one-dimensional array of requestedType holding the block's elements.
        /// </summary>
        public CallNode(Expression2 requestedType, CompiledBlock initializers, SourceLocation location)
            : this(requestedType, Fragment.Create(1, location), initializers, location)
        {
        }

        public override Expression2 Visit(OptionSet options)
        {
            if (type != null)
            {
                return this;
            }
            dimensions = rankSpecifier.Rank;
            elementType = requestedType == null ? null : requestedType.Resolve(options, false);
            if (elementType != null)
            {
                elementType = ApplyInnerRanks(options, elementType, rankSpecifier.GetNext());
            }
            if (elementType == null || !ResolveSizes(options) || !ResolveInitializers(options) || !CheckSizes(options))
            {
                return null;
            }
            type = ArrayTypeProxy.GetOrCreateArrayTypeProxy(options.GetCursor(), elementType, dimensions);
            State = EmitState.Value;
            return this;
        }

        /// <summary>
        /// Walks the initializer dimension by dimension, recording each dimension's length and
        /// passing every element through Rewrite. False when a nested list is missing or when
        /// sibling lists differ in length.
        /// </summary>
        protected bool ResolveInitializers(OptionSet options)
        {
            arguments = new List<int>();
            elements = new List<Expression2>();
            return initializers == null || CollectLevel(options, initializers, 0);
        }

        private bool CollectLevel(OptionSet options, CompiledBlock block, int depth)
        {
            if (arguments.Count == depth)
            {
                arguments.Add(block.Count);
            }
            else if (arguments[depth] != block.Count)
            {
                return false;
            }
            for (int i = 0; i < block.Count; i++)
            {
                if (depth + 1 < dimensions)
                {
                    CompiledBlock nested = block[i] as CompiledBlock;
                    if (nested == null || !CollectLevel(options, nested, depth + 1))
                    {
                        return false;
                    }
                    continue;
                }
                Expression2 element = Rewrite(options, block[i]);
                if (element == null)
                {
                    return false;
                }
                elements.Add(element);
            }
            return true;
        }

        /// <summary>
        /// Resolves one element and converts it to the element type.
        /// </summary>
        public override Expression2 Rewrite(OptionSet options, Expression2 value)
        {
            value = value.ResolveExpression(options);
            if (value == null)
            {
                return null;
            }
            return BindingSupport.ExpressionBuilder.Convert(options, value, elementType, value.GetLocation());
        }

        public override void Emit(ILWriting.ILWriter writer)
        {
            ILGenerator il = writer.GetGenerator();
            System.Type runtimeElement = elementType.TypeFromHandle();
            ArrayTypeProxy arrayType = (ArrayTypeProxy)type;
            for (int d = 0; d < dimensions; d++)
            {
                if (sizes != null)
                {
                    EmitSize(writer, sizes[d]);
                    continue;
                }
                il.Emit(OpCodes.Ldc_I4, d < arguments.Count ? arguments[d] : 0);
            }
            if (dimensions == 1)
            {
                il.Emit(OpCodes.Newarr, runtimeElement);
            }
            else
            {
                il.Emit(OpCodes.Newobj, arrayType.GetConstructor());
            }
            int[] index = new int[dimensions];
            for (int i = 0; i < elements.Count; i++)
            {
                il.Emit(OpCodes.Dup);
                // Row-major position i split into one index per dimension.
                int rest = i;
                for (int d = dimensions - 1; d >= 0; d--)
                {
                    index[d] = rest % arguments[d];
                    rest /= arguments[d];
                }
                for (int d = 0; d < dimensions; d++)
                {
                    il.Emit(OpCodes.Ldc_I4, index[d]);
                }
                elements[i].Emit(writer);
                if (dimensions == 1)
                {
                    il.Emit(OpCodes.Stelem, runtimeElement);
                }
                else
                {
                    il.Emit(OpCodes.Call, arrayType.GetSetMethod());
                }
            }
        }

        /// <summary>
        /// The sizes written in the brackets (new T[n, m] ...); null when none were. Each is
        /// resolved and converted to the first of int, uint, long and ulong it converts to; with
        /// an initializer too, each must be a constant equal to the initializer's length.
        /// </summary>
        protected List<Expression2> sizes;
        protected bool isExplicit;
        protected bool isInferred;

        public CallNode(Expression2 requestedType, List<Expression2> sizes, Fragment rankSpecifier, CompiledBlock initializers, SourceLocation location)
            : this(requestedType, rankSpecifier, initializers, location)
        {
            this.sizes = sizes;
        }

        /// <summary>
        /// Written with explicit sizes.
        /// </summary>
        public void SetExplicit(bool value)
        {
            isExplicit = value;
        }

        /// <summary>
        /// Written with an initializer alone, its element type taken from the type written.
        /// </summary>
        public void SetInferred(bool value)
        {
            isInferred = value;
        }
    
        /// <summary>
        /// The element type of an array written with more rank specifiers after the first (new
        /// T[n][,]): the array types of the later specifiers, innermost last, around T.
        /// </summary>
        private static TypeInfo ApplyInnerRanks(OptionSet options, TypeInfo type, Fragment next)
        {
            if (next == null)
            {
                return type;
            }
            type = ApplyInnerRanks(options, type, next.GetNext());
            return next.Rank > 0 ? ArrayTypeProxy.GetOrCreateArrayTypeProxy(options.GetCursor(), type, next.Rank) : type;
        }

        private bool ResolveSizes(OptionSet options)
        {
            if (sizes == null)
            {
                return true;
            }
            Pipeline.Stages.PipelineStage stage = options.GetSelection();
            bool ok = true;
            for (int i = 0; i < sizes.Count; i++)
            {
                Expression2 size = sizes[i].Resolve(options);
                if (size == null)
                {
                    ok = false;
                    continue;
                }
                TypeInfo sizeType = stage.Int32;
                foreach (TypeInfo candidate in new TypeInfo[] { stage.Int32, stage.UInt, stage.Long, stage.ULong })
                {
                    if (candidate != null && BindingSupport.ExpressionBuilder.IsImplicitlyConvertible(size.Type, candidate))
                    {
                        sizeType = candidate;
                        break;
                    }
                }
                sizes[i] = BindingSupport.ExpressionBuilder.Convert(options, size, sizeType, size.GetLocation());
                ok &= sizes[i] != null;
            }
            return ok;
        }

        // With both sizes and an initializer, each size is a constant that the initializer's length matches.
        private bool CheckSizes(OptionSet options)
        {
            if (sizes == null || initializers == null)
            {
                return true;
            }
            for (int d = 0; d < sizes.Count && d < arguments.Count; d++)
            {
                Dynamic.Conversion.ValueNode constant = sizes[d] as Dynamic.Conversion.ValueNode;
                if (constant == null)
                {
                    options.GetSiblingCursor().Error(150, sizes[d].GetLocation(), "");
                    return false;
                }
                if (System.Convert.ToInt64(constant.GetValue()) != arguments[d])
                {
                    options.GetSiblingCursor().Error(847, sizes[d].GetLocation(), "{0}", constant.FormatValue());
                    return false;
                }
            }
            return true;
        }

        // A size on the stack as an int, checked for range when it is not one.
        private static void EmitSize(ILWriting.ILWriter writer, Expression2 size)
        {
            size.Emit(writer);
            switch (size.Type.TypeCode())
            {
                case FieldDescriptor.FieldTypeCode.UInt32:
                case FieldDescriptor.FieldTypeCode.UInt64:
                    writer.Emit(OpCodes.Conv_Ovf_I4_Un);
                    break;
                case FieldDescriptor.FieldTypeCode.Int64:
                    writer.Emit(OpCodes.Conv_Ovf_I4);
                    break;
            }
        }
    }
}
