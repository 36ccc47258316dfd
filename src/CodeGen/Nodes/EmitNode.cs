/*
 * Resolves and emits a stack allocation expression. ResolveType checks the count and the calling
 * context, then resolves the element type, and BindMember chooses the result type. EmitIl writes
 * the count multiplied by the element size, followed by localloc. By default the result is a
 * pointer to the element type. When TryBindConstructor has found a (void*, int) constructor on a
 * container type, EmitIl also passes the buffer to that constructor with newobj. ResolveType must
 * run before EmitIl or EmitTypeCheck, because both read the fields it fills.
 */
using System;
using System.Runtime.CompilerServices;

namespace CodeGen.Nodes
{
    /// <summary>
    /// IsConstant is always false and Transform always throws, so this node is only ever resolved
    /// and then emitted.
    /// </summary>
    public class EmitNode : ExpressionModel.Expression2
    {
        /// <summary>
        /// Filled by ResolveType from typeExpression and null until then.
        /// </summary>
        private ModelTypes.TypeInfo elementType;

        private ExpressionModel.Expression2 typeExpression;

        private ExpressionModel.Expression2 countExpression;

        /// <summary>
        /// Set only by TryBindConstructor. While it is null, EmitIl leaves the raw localloc pointer
        /// as the result.
        /// </summary>
        private ModelMethods.AttributeBuilderSource constructorSource;

        public EmitNode(ExpressionModel.Expression2 typeExpression, ExpressionModel.Expression2 countExpression, Context.SourceLocation location) : base(location) { this.typeExpression = typeExpression; this.countExpression = countExpression; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public ExpressionModel.Expression2 GetLeft()
        {
            return typeExpression;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public ExpressionModel.Expression2 GetRight()
        {
            return countExpression;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool IsConstant()
        {
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override ExpressionModel.Expression2 VisitCallSite(Data.Options.OptionSet options)
        {
            throw new NotSupportedException(Messages.StringTable.Get(14504));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override ExpressionModel.Expression2 ResolveType(Data.Options.OptionSet options)
        {
            // A null count or element type ends resolution with null. The two Report calls below
            // do not stop resolution.
            countExpression = countExpression.Resolve(options);
            if (countExpression == null)
            {
                return null;
            }

            if (countExpression.Type.TypeCode() != FieldDescriptor.FieldTypeCode.Int32)
            {
                // A count of any other type, such as a long, is converted to int. If that
                // conversion fails, the node resolves to null.
                countExpression = BindingSupport.ExpressionBuilder.ResolveWithCache(options, countExpression, options.GetSelection().IntType, location);
                if (countExpression == null)
                {
                    return null;
                }
            }

            Dynamic.Conversion.ValueNode valueNode = countExpression as Dynamic.Conversion.ValueNode;
            if (valueNode != null && valueNode.IsNullable())
            {
                options.GetSiblingCursor().Report(247, location, Messages.StringTable.Get(121536));
            }

            if (options.HasAny(Data.Options.OptionSet.OptionFlags.ProtectedRegion))
            {
                options.GetSiblingCursor().Report(255, location, Messages.StringTable.Get(121624));
            }

            elementType = typeExpression.ResolveAsType(options, false);
            if (elementType == null)
            {
                return null;
            }

            // A false result from ReportMismatch also ends resolution with null.
            if (!TypeAnalysis.TypeHelpers.ReportMismatch(options.GetCursor(), elementType, location))
            {
                return null;
            }

            // The state becomes Value after binding, even when an override of BindMember has
            // fallen back to Septenary.
            BindMember(options, elementType);
            state = ExpressionModel.EmitState.Value;
            return this;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void BindMember(Data.Options.OptionSet options, ModelTypes.TypeInfo memberType)
        {
            resolvedType = PointerTypeProxies.PointerTypeProxy.GetOrCreatePointer(options.GetCursor(), memberType);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void EmitIl(ILWriting.ILWriter writer)
        {
            // A known byte size is emitted as a constant, so an element of 4 bytes with a count of
            // 10 makes localloc reserve 40 bytes. A size of 0 falls back to the sizeof opcode at
            // run time.
            int size = FieldDescriptor.GetByteSize(elementType);
            countExpression.EmitIl(writer);

            System.Reflection.Emit.LocalBuilder countLocal = null;
            // The count is kept in a temporary only when a constructor is bound and IsReferenceKind
            // is false for it, so the count expression is evaluated once and loaded after localloc,
            // above the pointer. Otherwise the count is emitted again after localloc.
            if (constructorSource != null && !TypeCheckSamples.TypeKindChecks.IsReferenceKind(countExpression))
            {
                writer.Emit(System.Reflection.Emit.OpCodes.Dup);
                countLocal = writer.DeclareLocal(countExpression.Type);
                writer.Emit(System.Reflection.Emit.OpCodes.Stloc, countLocal);
            }

            if (size != 0)
            {
                writer.EmitInt(size);
            }
            else
            {
                writer.EmitTyped(System.Reflection.Emit.OpCodes.Sizeof, elementType);
            }

            // Mul_Ovf_Un throws on overflow rather than passing a wrapped byte count to localloc.
            writer.Emit(System.Reflection.Emit.OpCodes.Mul_Ovf_Un);
            writer.Emit(System.Reflection.Emit.OpCodes.Localloc);

            if (constructorSource == null)
            {
                return;
            }

            if (countLocal == null)
            {
                countExpression.EmitIl(writer);
            }
            else
            {
                writer.Emit(System.Reflection.Emit.OpCodes.Ldloc, countLocal);
                writer.ReleaseLocal(countLocal, countExpression.Type);
            }

            writer.EmitWithMember(System.Reflection.Emit.OpCodes.Newobj, constructorSource);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void EmitTypeCheck(Data.Options.OptionSet options, ModelTypes.TypeInfo targetType, bool isExplicit)
        {
            // The cast relies on resolvedType being the PointerTypeProxy set by the base
            // BindMember, and it throws for any other type.
            ModelTypes.TypeInfo pointedType = ((PointerTypeProxies.PointerTypeProxy)resolvedType).Inner();
            options.GetSiblingCursor().ReportFormatted(8346, location, Messages.StringTable.Get(121710), pointedType.GetName(), targetType.GetName());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void CopyTo(TreeCloning.CloneContext context, ExpressionModel.Expression2 target)
        {
            // Only the two source expressions are copied. elementType and constructorSource stay
            // unset, so the copy must be resolved again.
            EmitNode copy = (EmitNode)target;
            copy.countExpression = countExpression.Clone(context);
            copy.typeExpression = typeExpression.Clone(context);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override object Accept(App.Visitors.NodeVisitor visitor)
        {
            return visitor.Visit(this);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool TryBindConstructor(Data.Options.OptionSet options, ModelTypes.TypeInfo containerType)
        {
            // Looks only at members declared on containerType whose signature is a void pointer
            // followed by an int.
            constructorSource = MemberTables.BindingContext.Lookup(containerType, MemberFilters.FieldAccess.Constructor(Signatures.MethodSignature.CreateFromTypes(new ModelTypes.TypeInfo[]
            {
                PointerTypeProxies.PointerTypeProxy.GetOrCreatePointer(options.GetCursor(), options.GetCursor().GetCompiler().GetBuiltinTypes().VoidType),
                options.GetCursor().GetCompiler().GetBuiltinTypes().IntType
            })), Bindings.BindingMode.DeclaredOnly) as ModelMethods.AttributeBuilderSource;

            if (constructorSource == null)
            {
                // When no such constructor exists, the result type becomes Septenary and the
                // method returns false.
                resolvedType = Descriptors.TypeDescriptor.Septenary;
                return false;
            }

            resolvedType = containerType;
            return true;
        }
    }
}
