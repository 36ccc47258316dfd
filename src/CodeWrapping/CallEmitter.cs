/*
 * Represents an object-creation expression and turns it into a constant, a constructor call, an
 * activator call or an expression tree. ResolveTarget resolves the requested type and rejects
 * abstract types, static classes and interfaces that cannot be created. With no argument list,
 * built-in, enum and nullable types become a zero constant; imported interfaces are redirected to
 * their implementation type; all other types get a constructor lookup. ResolveTarget must run
 * first, because it sets ResultType and TargetMethod and may rewrite Inner. The emit methods then
 * either leave a new object on the stack or build a value type in place at an address, with
 * EmitWithContext as the shared core.
 */
using System;
using System.CodeDom.Compiler;
using System.CodeDom;
using System.Linq;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Diagnostics;
using System.Diagnostics.SymbolStore;
using System.Security;
using System.Security.Permissions;
using System.Security.Principal;
using System.Linq.Expressions;
using App.Visitors;
using NewDelegateExpressions;
using Compilation;
using Data.Options;
using DoubleLiterals;
using Dynamic.Conversion;
using Flags;
using IL.Constants;
using Rewriting;
using SingleLiterals;
using TreeModel;
using TypeAnalysis;
using Wrappers;
using ILWriting;
using Binder = Binding.Binder;
using VarianceAndAddressFlags;
using AddressableValues;
using ObjectFactories;
using Generics;
using EnumLiterals;
using Int32Literals; using UInt32Literals; using Int64Literals; using UInt64Literals; using Int16Literals; using UInt16Literals; using SByteLiterals; using ByteLiterals; using CharLiterals; using BoolLiterals; using CallResolution; using ArgumentWrappers;

namespace CodeWrapping
{
    public partial class CallEmitter : StatementExpressions.BaseHandler, BoxingSite
    {
        /// <summary>
        /// Argument list of the creation. Null means no argument list was written, which alone
        /// enables the zero-constant path in ResolveTarget; an empty list skips that path.
        /// </summary>
        protected NodeList Inner;

        /// <summary>
        /// Expression naming the type to create. ResolveTarget resolves it, and for interfaces
        /// replaces it with the result of ResolveMember.
        /// </summary>
        protected ExpressionModel.Expression2 Resolved;

        /// <summary>
        /// Constructor chosen by FindConstructor. It stays null for value types built without one,
        /// and emission then uses initobj instead of a call.
        /// </summary>
        protected ModelMethods.AttributeBuilderSource TargetMethod;

        public CallEmitter(ExpressionModel.Expression2 resolved, NodeList inner, Context.SourceLocation location) { this.Resolved = resolved; this.Inner = inner; this.location = location; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NodeList GetInner()
        {
            return this.Inner;
        }

        /// <summary>
        /// True only for an exact CallEmitter with no arguments and no constructor whose result
        /// type passes IsBuiltinValue; a derived class always gives false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsDefaultValue()
        {
            if (this.Inner != null || this.TargetMethod != null || !this.ResultType.IsBuiltinValue())
            {
                return false;
            }
            return base.GetType() == typeof(CallEmitter);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ExpressionModel.Expression2 GetResolved()
        {
            return this.Resolved;
        }

        /// <summary>
        /// Builds a zero-valued constant of the given type, which must be a ModelTypes.TypeInfo
        /// or the cast throws. Each numeric type code maps to its constant class with 0, char to
        /// '\0', bool to false and decimal to 0m. Enums recurse on the type from
        /// TargetHolder.GetTargetOf and wrap the result in a CompositeNode typed as the enum; if
        /// that type is Int32, the result is a CompositeNode around Int32Constant 0. Any other type
        /// gives null, and ResolveTarget then goes on to constructor lookup.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ValueNode WrapValue(object type, Context.SourceLocation location)
        {
            switch (((ModelTypes.TypeInfo) type).TypeCode())
            {
                case FieldDescriptor.FieldTypeCode.Int32:
                    return new Int32Constant((ModelTypes.TypeInfo) type, 0, location);
                case FieldDescriptor.FieldTypeCode.UInt32:
                    return new UInt32Constant((ModelTypes.TypeInfo) type, 0U, location);
                case FieldDescriptor.FieldTypeCode.Int64:
                    return new Int64Constant((ModelTypes.TypeInfo) type, 0L, location);
                case FieldDescriptor.FieldTypeCode.UInt64:
                    return new UInt64Constant((ModelTypes.TypeInfo) type, 0UL, location);
                case FieldDescriptor.FieldTypeCode.Double:
                    return new DoubleConstant((ModelTypes.TypeInfo) type, 0.0, location);
                case FieldDescriptor.FieldTypeCode.Single:
                    return new FloatConstant((ModelTypes.TypeInfo) type, 0.0, location);
                case FieldDescriptor.FieldTypeCode.Int16:
                    return new Int16Constant((ModelTypes.TypeInfo) type, 0, location);
                case FieldDescriptor.FieldTypeCode.UInt16:
                    return new UInt16Constant((ModelTypes.TypeInfo) type, 0, location);
                case FieldDescriptor.FieldTypeCode.SByte:
                    return new SByteConstant((ModelTypes.TypeInfo) type, 0, location);
                case FieldDescriptor.FieldTypeCode.Byte:
                    return new ByteConstant((ModelTypes.TypeInfo) type, 0, location);
                case FieldDescriptor.FieldTypeCode.Char:
                    return new CharConstant((ModelTypes.TypeInfo) type, '\0', location);
                case FieldDescriptor.FieldTypeCode.Boolean:
                    return new BoolNodeBase((ModelTypes.TypeInfo) type, false, location);
                case FieldDescriptor.FieldTypeCode.Decimal:
                    return new DecimalConstant((ModelTypes.TypeInfo) type, 0m, location);
            }
            if (((ModelTypes.TypeInfo) type).IsEnum())
            {
                return new CompositeNode(CallEmitter.WrapValue(TargetHolder.GetTargetOf(type), location), (ModelTypes.TypeInfo) type);
            }
            if (((ModelTypes.TypeInfo) type).IsNullable())
            {
                return ExpressionModel.NodeFactory.Create(type, location);
            }
            return null;
        }

        /// <summary>
        /// False when there is no argument list; otherwise the result of AnyItemMatches on it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool HasResolvedInner()
        {
            return this.Inner != null && this.Inner.AnyItemMatches();
        }

        /// <summary>
        /// Only an imported interface with an implementation type gets a result. It builds a new
        /// CallEmitter for the implementation type with the same arguments and processes it through
        /// a CallResolver aimed at the interface type. It returns null in every other case, and
        /// ResolveTarget then reports an error.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ExpressionModel.Expression2 ResolveMember(OptionSet options)
        {
            if (!this.ResultType.IsImportedInterface())
            {
                return null;
            }
            ModelTypes.TypeInfo implementationType = this.ResultType.GetImportInfo().GetImplementationType();
            if (implementationType == null)
            {
                return null;
            }
            CallEmitter creation = new CallEmitter(new PassthroughNode(implementationType, this.Location), this.Inner, this.Location);
            return new CallResolver(new PassthroughNode(this.ResultType, this.Location), creation, this.Location).Process(options);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override ExpressionModel.Expression2 ResolveCall(OptionSet options)
        {
            // With a constructor, the existing arguments are combined with an ArgumentEmitter for
            // it appended at the end. Without one, the only argument is an ArgumentWrapper of
            // ResultType.
            NodeList arguments;
            if (this.TargetMethod != null)
            {
                arguments = NodeList.Combine(options, this.Inner, new ExpressionModel.Expression2[]
                {
                    new ArgumentEmitter(this.TargetMethod, this.Location)
                });
            }
            else
            {
                arguments = new NodeList(1);
                arguments.Add(new Ast.ListItem(new ArgumentWrapper(this.ResultType, this.Location)));
            }
            return this.CreateCall(options, Messages.StringTable.Get(114096), arguments);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override ExpressionModel.Expression2 ResolveTarget(OptionSet options)
        {
            // A HeaderMatcher type expression only draws a warning; resolution goes on.
            if (this.Resolved is HeaderParsing.HeaderMatcher)
            {
                options.GetSiblingCursor().ReportWarning(8181, this.Location, Messages.StringTable.Get(114106));
            }
            this.ResultType = this.Resolved.Resolve(options, false);
            // A null type makes this return null before State changes.
            if (this.ResultType == null)
            {
                return null;
            }
            // State becomes Resolved before the abstract, static and interface checks, so it stays
            // Resolved on those error returns.
            this.State = ExpressionModel.EmitState.Resolved;
            if (this.ResultType.IsAbstract())
            {
                options.GetSiblingCursor().ReportError(1919, this.Location, Messages.StringTable.Get(114308), this.ResultType.GetName());
                return null;
            }
            // Runs only when no argument list was written. A zero constant, when WrapValue yields
            // one, replaces this node through ObjectFactory.
            if (this.Inner == null)
            {
                ValueNode defaultValue = CallEmitter.WrapValue(this.ResultType, this.Resolved.GetLocation());
                if (defaultValue != null)
                {
                    return ObjectFactory.Create(defaultValue, this);
                }
            }
            if (this.ResultType.IsByRef())
            {
                return new ReferenceBinder(this.ResultType, this.Inner, this.Location).Process(options);
            }
            // TreeNode types report an error when they lack both constructor flags and are not
            // structs, and another when arguments are given. Either way this node is returned, and
            // emission later creates them through the activator.
            TreeNode treeNode = this.ResultType as TreeNode;
            if (treeNode != null)
            {
                if ((treeNode.Flags() & (MemberFlags.HasConstructor | MemberFlags.HasDefaultConstructor)) == 0 && !ModelTypes.TypeInfo.IsStructType(treeNode))
                {
                    options.GetSiblingCursor().ReportError(304, this.Location, Messages.StringTable.Get(114442), this.ResultType.GetName());
                }
                if (this.Inner != null && this.Inner.Count != 0)
                {
                    options.GetSiblingCursor().ReportError(417, this.Location, Messages.StringTable.Get(114642), this.ResultType.GetName());
                }
                return this;
            }
            // The type is marked unresolved before the error is reported, and null is returned.
            if (this.ResultType.IsStaticClass())
            {
                options.GetSiblingCursor().MarkUnresolved(this.ResultType);
                options.GetSiblingCursor().ReportError(712, this.Location, Messages.StringTable.Get(114798), this.ResultType.GetName());
                return null;
            }
            if (this.ResultType.IsImportedInterface() || this.ResultType.IsInterface())
            {
                // Resolved is overwritten with the ResolveMember result even when that is null. A
                // non-null result is returned in place of this node; otherwise the type is marked
                // unresolved and an error is reported.
                if (!TypeHelpers.IsGenericKind(this.ResultType))
                {
                    this.Resolved = this.ResolveMember(options);
                    if (this.Resolved != null)
                    {
                        return this.Resolved;
                    }
                }
                options.GetSiblingCursor().MarkUnresolved(this.ResultType);
                options.GetSiblingCursor().ReportError(144, this.Location, Messages.StringTable.Get(114904), this.ResultType.GetName());
                return null;
            }
            bool needsInstance = false;
            // ValidateTypes sets needsInstance. It can only become true when Inner exists, so the
            // InsertAt below never runs on a null list.
            if (this.Inner != null)
            {
                this.Inner.ValidateTypes(options, out needsInstance);
            }
            // FindConstructor takes Inner by reference and may replace the argument list it holds.
            this.TargetMethod = ExpressionModel.Expression2.FindConstructor(options, this.ResultType, ref this.Inner, this.Location);
            if (!needsInstance)
            {
                return this;
            }
            // An instance argument of ResultType goes in at position 0, and DispatchEmitter
            // handles the call instead of this node.
            this.Inner.InsertAt(0, new Ast.ListItem(new ArgumentWrapper(this.ResultType, this.Location).Process(options), Ast.ListItem.ArgumentKind.Instance));
            return new DispatchEmitter(this.ResultType, this.Inner, this.Location).Process(options);
        }

        /// <summary>
        /// Closes the built-in activator over ResultType as its single generic argument and emits a
        /// call to it. If no activator is found, nothing is emitted.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void EmitActivatorCall(ILWriter writer)
        {
            ModelMethods.AttributeBuilderSource activator = writer.GetModule().GetContext().Builtins.FindActivator(this.Location);
            if (activator == null)
            {
                return;
            }
            ModelMethods.AttributeBuilderSource method = activator.MakeGeneric(writer.GetTypeContext(), new ModelTypes.TypeInfo[]
            {
                this.ResultType
            });
            writer.EmitMethod(OpCodes.Call, method);
        }

        /// <summary>
        /// Returns true when a new value is left on the stack, and false when a value type was
        /// built in place at the address given by site. For a value type with a site, where the
        /// site is a GenericParamRef or no constructor exists, that address is pushed before the
        /// arguments. Otherwise a by-ref GenericParamRef pushes its own address. Value types then
        /// get initobj or a constructor call on that address. TreeNode types use the activator, and
        /// all others use newobj.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual bool EmitWithContext(ILWriter writer, BoxingSite site)
        {
            bool isValueType = this.ResultType.IsValueType();
            GenericParamRef paramRef = site as GenericParamRef;
            // Spilling needs the SpillArguments flag and a non-empty matching argument list.
            // EmitFiltered replaces Inner with its result.
            bool spillArguments = writer.HasFlag(BitFlags.EmitFlag.SpillArguments) && this.Inner != null && this.Inner.AnyItemMatches();
            if (site != null && isValueType && (paramRef != null || this.TargetMethod == null))
            {
                if (spillArguments)
                {
                    this.Inner = this.Inner.EmitFiltered(writer, false, true);
                    // Clearing the flag here means the arguments are spilled only once, and before
                    // the site address is pushed.
                    spillArguments = false;
                }
                site.EmitWithTarget(writer, EmitFlags.Address);
            }
            else if (paramRef != null && paramRef.IsRef)
            {
                paramRef.EmitAddress(writer);
            }
            if (this.Inner != null)
            {
                if (spillArguments)
                {
                    this.Inner = this.Inner.EmitFiltered(writer, false, true);
                }
                this.Inner.Emit(writer);
            }
            if (isValueType)
            {
                if (this.TargetMethod == null)
                {
                    writer.EmitTyped(OpCodes.Initobj, this.ResultType);
                    return false;
                }
                if (paramRef != null)
                {
                    writer.MarkLocation(this.Location);
                    writer.EmitMethod(OpCodes.Call, this.TargetMethod);
                    return false;
                }
            }
            if (this.ResultType is TreeNode)
            {
                this.EmitActivatorCall(writer);
                return true;
            }
            writer.MarkLocation(this.Location);
            writer.EmitMethod(OpCodes.Newobj, this.TargetMethod);
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void EmitBody(ILWriter writer)
        {
            // A value type without a constructor gets a Binder as the site. EmitWithContext then
            // initobj's it in place and returns false, so the temporary is loaded afterwards. In
            // every other case the result is already on the stack.
            Binder temporary = null;
            if (this.TargetMethod == null && this.ResultType.IsValueType())
            {
                temporary = new Binder(this.ResultType);
            }
            if (this.EmitWithContext(writer, temporary))
            {
                return;
            }
            temporary.Emit(writer);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void EmitDiscard(ILWriter writer)
        {
            // A temporary is made only for struct types without a constructor. Any value that
            // EmitWithContext leaves on the stack is popped.
            Binder temporary = (this.TargetMethod != null || !ModelTypes.TypeInfo.IsStructType(this.ResultType)) ? null : new Binder(this.ResultType);
            if (this.EmitWithContext(writer, temporary))
            {
                writer.EmitOp(OpCodes.Pop);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual bool CanEmit(ILWriter writer)
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void PrepareEmit(FlowAnalysis.CanHandleContext context)
        {
            // With no argument list there is nothing to prepare.
            if (this.Inner != null)
            {
                this.Inner.EmitItems(context, null);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void EmitWithTarget(ILWriter writer, EmitFlags flags)
        {
            // Discards the temporary that EmitSegmentCore returns.
            this.EmitSegmentCore(writer, flags);
        }

        /// <summary>
        /// Always builds the value in a fresh Binder, emits that temporary with the requested flags
        /// and returns it. For TreeNode types the activator result is stored into the temporary.
        /// Otherwise the temporary's address is pushed and then filled either by calling the
        /// constructor on it, arguments first, or by initobj.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual BoxingSite EmitSegmentCore(ILWriter writer, EmitFlags flags)
        {
            Binder temporary = new Binder(this.ResultType);
            if (this.ResultType is TreeNode)
            {
                this.EmitActivatorCall(writer);
                temporary.Store(writer);
                temporary.EmitSegment(writer, flags);
                return temporary;
            }
            temporary.EmitSegment(writer, EmitFlags.Address);
            if (this.TargetMethod != null)
            {
                if (this.Inner != null)
                {
                    this.Inner.Emit(writer);
                }
                writer.EmitMethod(OpCodes.Call, this.TargetMethod);
            }
            else
            {
                writer.EmitTyped(OpCodes.Initobj, this.ResultType);
            }
            temporary.EmitSegment(writer, flags);
            return temporary;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void CopyStateTo(TreeCloning.CloneContext context, ExpressionModel.Expression2 target)
        {
            // Only Resolved and Inner are copied here, and Inner is converted with the same clone
            // context when present.
            CallEmitter copy = (CallEmitter) target;
            copy.Resolved = this.Resolved.Clone(context);
            if (this.Inner != null)
            {
                copy.Inner = this.Inner.ConvertAll(context);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Expression ToNewExpression(BitFlags flags)
        {
            // Needs a resolved constructor: TargetMethod's method base is cast to ConstructorInfo,
            // and the arguments are converted with the same flags.
            return Expression.New((ConstructorInfo) this.TargetMethod.GetMethodBase(), NodeList.ToExpressionArray(this.Inner, flags));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override object Accept(NodeVisitor visitor)
        {
            return visitor.Visit(this);
        }
    }
}
