/*
 * An array element access (array[index, ...]): the array expression and index list of the element
 * access node. Resolving checks the number of indexes against the array's rank, converts each
 * index to int, uint, long or ulong (the three last through ScopedEmitter, the native int an
 * element instruction takes) and gives the element type. Reading emits the array, the indexes and
 * ldelem (the Get method of a multi-dimensional array); an assignment emits the array, the indexes,
 * the value and stelem (the Set method).
 */
using System.Reflection.Emit;
using ArrayTypeProxies;
using Ast;
using Compilation;
using Context;
using Data.Options;
using ModelTypes;
using ILWriting;
using ExpressionModel;
using FlowAnalysis;

namespace App.Lookup
{
    public class Continuation : Expression2, AddressableValues.BoxingSite
    {
        private readonly ProxyNode call;
        /// <summary>
        /// The access is null-conditional (array?[index]).
        /// </summary>
        private bool strict;
        /// <summary>
        /// The access is the receiver of a null-conditional access, so a value type is lifted.
        /// </summary>
        private bool prepared;

        public Continuation(ProxyNode call, SourceLocation location)
        {
            this.call = call;
            this.location = location;
        }

        public void SetStrict(bool value)
        {
            strict = value;
        }

        /// <summary>
        /// Marks the access as the receiver of a null-conditional access.
        /// </summary>
        public void Prepare()
        {
            prepared = true;
        }

        protected override Expression2 ResolveNode(OptionSet options)
        {
            bool hasDynamic;
            call.Context.ValidateTypes(options, out hasDynamic);
            ArrayTypeProxy array = (ArrayTypeProxy)call.Inner.Type;
            int rank = call.Context.Count;
            if (array.GetRank() != rank)
            {
                options.GetSiblingCursor().Error(22, call.Location, "{0} {1}", rank, array.GetRank());
                return null;
            }
            type = array.Inner();
            if (prepared)
            {
                type = WrapType(options, type);
            }
            foreach (ListItem index in call.Context)
            {
                Expression2 converted = ConvertIndex(options, index.Expr);
                if (converted == null)
                {
                    return null;
                }
                index.Expr = converted;
            }
            state = EmitState.Variable;
            return this;
        }

        // The access as the target of an assignment resolves as it does for reading.
        public override Expression2 Rewrite(OptionSet options, Expression2 value)
        {
            return ResolveNode(options);
        }

        /// <summary>
        /// The index converted implicitly, in checked context, to the first of int, uint, long and
        /// ulong it converts to; other than int, it is then cast to a native int.
        /// </summary>
        private Expression2 ConvertIndex(OptionSet options, Expression2 index)
        {
            Pipeline.Stages.PipelineStage types = options.GetSelection();
            Expression2 converted;
            using (options.Set(OptionSet.OptionFlags.CheckedScope))
            {
                converted = BindingSupport.ExpressionBuilder.Resolve(options, index, types.Int, index.GetLocation())
                    ?? BindingSupport.ExpressionBuilder.Resolve(options, index, types.UInt, index.GetLocation())
                    ?? BindingSupport.ExpressionBuilder.Resolve(options, index, types.Long, index.GetLocation())
                    ?? BindingSupport.ExpressionBuilder.Resolve(options, index, types.ULong, index.GetLocation());
                if (converted == null)
                {
                    index.ReportConversionError(options, types.Int, false);
                    return null;
                }
            }
            if (converted.Type.TypeCode() == FieldDescriptor.FieldTypeCode.Int)
            {
                return converted;
            }
            return new Emit.Scoped.ScopedEmitter(converted, types.Int).Resolve(options);
        }

        // A null-conditional access tests the array and leaves the access for a null one.
        private NodeList LoadArrayAndIndexes(ILWriter writer, bool duplicateIndexes)
        {
            new ArgumentEmission.ArgumentLoader(call.Inner, false).EmitLoad(writer, strict);
            return call.Context.EmitFiltered(writer, duplicateIndexes, false);
        }

        public override void Emit(ILWriter writer)
        {
            ArrayTypeProxy array = (ArrayTypeProxy)call.Inner.Type;
            if (prepared)
            {
                writer.PushBranch(new CodeGeneration.Emit.BranchState(type, writer.DefineLabel()));
            }
            LoadArrayAndIndexes(writer, false);
            if (array.GetRank() == 1)
            {
                writer.Emit(OpCodes.Ldelem, array.Inner());
            }
            else
            {
                writer.Emit(OpCodes.Call, array.GetGetMethod());
            }
            if (prepared)
            {
                writer.PopBranch(type.IsNullableType() && (object)type != array.Inner() ? type : null);
            }
        }

        /// <summary>
        /// Loads the element, or with EmitFlags.Address its address (ldelema; the Address method of
        /// a multi-dimensional array), as a field of a struct element is reached through.
        /// </summary>
        public void EmitWithTarget(ILWriter writer, VarianceAndAddressFlags.EmitFlags flags)
        {
            if ((flags & VarianceAndAddressFlags.EmitFlags.Address) == 0)
            {
                Emit(writer);
                return;
            }
            ArrayTypeProxy array = (ArrayTypeProxy)call.Inner.Type;
            LoadArrayAndIndexes(writer, false);
            if (array.GetRank() == 1)
            {
                writer.Emit(OpCodes.Ldelema, array.Inner());
            }
            else
            {
                writer.Emit(OpCodes.Call, array.GetAddressMethod());
            }
        }

        /// <summary>
        /// Stores source into the element; with leaveCopy the stored value stays on the stack. A
        /// compound assignment keeps the array and the indexes in temporaries so that source can
        /// read the element again.
        /// </summary>
        public void EmitAssign(ILWriter writer, Expression2 source, bool leaveCopy, bool isCompound)
        {
            Expression2 arrayValue = call.Inner;
            if (isCompound)
            {
                Binding.Binder temporary = new Binding.Binder(arrayValue.Type);
                arrayValue.Emit(writer);
                temporary.Store(writer);
                call.Inner = temporary;
            }
            NodeList indexes = LoadArrayAndIndexes(writer, isCompound);
            if (indexes != null)
            {
                call.Context = indexes;
            }
            source.Emit(writer);
            call.Inner = arrayValue;
            Binding.Binder copy = null;
            if (leaveCopy)
            {
                writer.Emit(OpCodes.Dup);
                copy = new Binding.Binder(type);
                copy.Store(writer);
            }
            ArrayTypeProxy array = (ArrayTypeProxy)call.Inner.Type;
            if (array.GetRank() == 1)
            {
                writer.Emit(OpCodes.Stelem, array.Inner());
            }
            else
            {
                writer.Emit(OpCodes.Call, array.GetSetMethod());
            }
            if (copy != null)
            {
                copy.Emit(writer);
            }
        }

        public override void Analyze(CanHandleContext context)
        {
            call.Apply(context);
        }

        public override Expression2 VisitCallSite(OptionSet options)
        {
            return call.VisitCallSite(options);
        }

        public override System.Linq.Expressions.Expression BuildExpression(Flags.BitFlags flags)
        {
            return System.Linq.Expressions.Expression.ArrayIndex(call.Inner.MakeExpression(flags), NodeList.ToExpressionArray(call.Context, flags));
        }

        public override string Describe()
        {
            return call.Describe();
        }
    }
}
