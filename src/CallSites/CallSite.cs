/*
 * The node kind for a foreach loop with its binding, as the parser builds it: the type written for
 * the variable, the variable's binding, the collection, the body, the block the loop opened and
 * the place it was written (the error forms leave the parts the parser could not read null). The
 * visitor (App.Visitors.NodeVisitor) has a handler for it. It is a loop (CodeModel.Emitter), the
 * target of the break and continue statements of its body. Over a one-dimensional array it walks
 * a copy of the array with an index; over anything else it calls GetEnumerator, then MoveNext
 * before each pass and reads Current into the variable (converted explicitly to the variable's
 * type; `var` takes the element's type), inside a try block whose finally part disposes an
 * enumerator that is IDisposable (tested at run time when only the object can tell).
 */
using System.Reflection.Emit;
using Ast;
using Bindings;
using CodeModel;
using Compilation;
using ModelTypes;
using ILWriting;
using MemberFilters;
using TreeCloning;
using MemberTables;
using Reachability;
using ModelMembers;
using Visitation;
using FlowAnalysis;

namespace CallSites
{
    public class CallSite : Emitter
    {
        private ExpressionModel.Expression2 variableType;
        private readonly BindingNodes.BindingNode variable;
        private ExpressionModel.Expression2 collection;
        private readonly App.Tree.LayoutNode block;

        // What the check leaves for emission: the array copy or the enumerator, the index of an
        // array walk, the enumerator's MoveNext call, the element converted to the variable's
        // type, and the Dispose call of an enumerator that is (or may be) IDisposable.
        private BindingNodes.BindingNode copy;
        private BindingNodes.BindingNode counter;
        private ExpressionModel.Expression2 moveNext;
        private ExpressionModel.Expression2 current;
        private BindingNodes.BindingNode disposable;
        private ExpressionModel.Expression2 dispose;
        private bool disposeChecked;

        public CallSite(ExpressionModel.Expression2 variableType, BindingNodes.BindingNode variable, ExpressionModel.Expression2 collection, CodeNode body, App.Tree.LayoutNode block, Context.SourceLocation location)
        {
            this.variableType = variableType;
            this.variable = variable;
            this.collection = collection;
            SetBody(body);
            this.block = block;
            Target = location;
        }

        public ExpressionModel.Expression2 GetVariableType()
        {
            return variableType;
        }

        public BindingNodes.BindingNode GetVariable()
        {
            return variable;
        }

        public ExpressionModel.Expression2 GetCollection()
        {
            return collection;
        }

        public App.Tree.LayoutNode GetBlock()
        {
            return block;
        }

        // The first instance member matching the access on the type, its bases or its interfaces.
        private static ArrayNode FindMember(TypeInfo type, FieldAccess access)
        {
            ArrayNode member = BindingContext.FindMember(type, access, BindingMode.InstanceOnly);
            if (member != null || type.GetInterfaces() == null)
            {
                return member;
            }
            foreach (TypeInfo face in type.GetInterfaces())
            {
                member = FindMember(face, access);
                if (member != null)
                {
                    return member;
                }
            }
            return null;
        }

        // The call of a method without arguments on the instance, resolved.
        private ExpressionModel.Expression2 Call(EmitContext context, ArrayNode method, TypeInfo type, ExpressionModel.Expression2 instance)
        {
            MethodGroups.ExpressionNode call = MethodGroups.ExpressionNode.CreateCall(method, type, Target);
            call.Instance = instance;
            return new Bindings.BindingNode(call, new NodeList(0)).Resolve(context);
        }

        private void ReportNotEnumerable(EmitContext context, TypeInfo type, string member)
        {
            context.GetSiblingCursor().Report(1579, Target, "{0} {1}", type.GetName(), member);
        }

        public override bool Matches(EmitContext context)
        {
            // The error forms were reported by the parser.
            if (variable == null || collection == null || GetBody() == null)
            {
                return false;
            }
            collection = collection.Resolve(context);
            if (collection == null)
            {
                return false;
            }
            TypeInfo type = collection.Type;
            TypeInfo declared = null;
            App.Traversal.ChildWalker implicitType = variableType as App.Traversal.ChildWalker;
            if (implicitType != null && implicitType.Walk(context))
            {
                implicitType = null;
            }
            if (implicitType == null)
            {
                declared = variableType.Resolve(context, false);
                if (declared == null)
                {
                    return false;
                }
            }
            ExpressionModel.Expression2 element;
            ArrayTypeProxies.ArrayTypeProxy array = type as ArrayTypeProxies.ArrayTypeProxy;
            if (array != null && array.GetRank() == 1)
            {
                copy = BindingNodes.BindingNode.Create(type, block, Target, true);
                counter = BindingNodes.BindingNode.Create(context.GetSelection().Int32, block, Target, true);
                NodeList index = new NodeList(1);
                index.Add(new ListItem(counter.CreateReference(context, Target)));
                element = new App.Lookup.ProxyNode(copy.CreateReference(context, Target), index, Target).Resolve(context);
            }
            else
            {
                ArrayNode getEnumerator = FindMember(type, FieldAccess.Method("GetEnumerator", 0, Signatures.MethodSignature.Empty, null));
                if (getEnumerator == null)
                {
                    ReportNotEnumerable(context, type, "GetEnumerator");
                    return false;
                }
                ExpressionModel.Expression2 enumerator = Call(context, getEnumerator, type, collection);
                if (enumerator == null)
                {
                    return false;
                }
                TypeInfo enumeratorType = enumerator.Type;
                copy = BindingNodes.BindingNode.Create(enumeratorType, block, Target, true);
                collection = enumerator;
                ArrayNode next = FindMember(enumeratorType, FieldAccess.Method("MoveNext", 0, Signatures.MethodSignature.Empty, null));
                ModelProperties.PropertyDefinition currentProperty = FindMember(enumeratorType, FieldAccess.Property("Current", null)) as ModelProperties.PropertyDefinition;
                if (next == null || currentProperty == null || currentProperty.Get == null)
                {
                    ReportNotEnumerable(context, enumeratorType, next == null ? "MoveNext" : "Current");
                    return false;
                }
                moveNext = Call(context, next, enumeratorType, copy.CreateReference(context, Target));
                PropertyBinding.PropertyAccessor read = PropertyBinding.PropertyAccessor.Create(currentProperty, Target);
                read.Target = copy.CreateReference(context, Target);
                element = read.Resolve(context);
                if (moveNext == null)
                {
                    return false;
                }
                if (array != null && implicitType != null && element != null)
                {
                    // The untyped enumerator of a multi-dimensional array: `var` takes the
                    // element type of the array, which Current is converted to.
                    implicitType.Bind(context, new Rewriting.PassthroughNode(array.Inner(), Target));
                    declared = array.Inner();
                    implicitType = null;
                }
                if (!ResolveDispose(context, enumeratorType))
                {
                    return false;
                }
            }
            if (element == null)
            {
                return false;
            }
            if (implicitType != null)
            {
                implicitType.Bind(context, element);
                declared = element.Type;
            }
            variable.Type = declared;
            variable.Resolve(context);
            current = ReferenceEquals(element.Type, declared) ? element : BindingSupport.ExpressionBuilder.EmitConversion(context, element, declared, Target);
            if (current == null)
            {
                return false;
            }
            if (dispose == null)
            {
                return base.Matches(context);
            }
            // The body stands in the try block of the enumerator's disposal: its jumps and returns
            // leave it.
            using (context.Set(Data.Options.OptionSet.OptionFlags.Init))
            {
                return base.Matches(context);
            }
        }

        // The Dispose call of an enumerator whose type is IDisposable, or of the IDisposable the
        // enumerator may turn out to be when its type is not sealed.
        private bool ResolveDispose(EmitContext context, TypeInfo enumeratorType)
        {
            TypeInfo releaseType = context.GetSelection().ReleaseType;
            bool isDisposable = enumeratorType.TypeCode() == FieldDescriptor.FieldTypeCode.Disposable || enumeratorType.IsAssignableTo(releaseType, true);
            if (!isDisposable && (TypeInfo.IsValueType(enumeratorType) || enumeratorType.IsSealed()))
            {
                return true;
            }
            ArrayNode method = FindMember(releaseType, FieldAccess.Method("Dispose", 0, Signatures.MethodSignature.Empty, null));
            if (method == null)
            {
                ReportNotEnumerable(context, releaseType, "Dispose");
                return false;
            }
            disposeChecked = !isDisposable || !TypeInfo.IsValueType(enumeratorType);
            ExpressionModel.Expression2 instance;
            if (isDisposable)
            {
                instance = copy.CreateReference(context, Target);
                if (!TypeInfo.IsValueType(enumeratorType))
                {
                    instance = BindingSupport.ExpressionBuilder.Convert(context, instance, releaseType, Target);
                }
            }
            else
            {
                disposable = BindingNodes.BindingNode.Create(releaseType, block, Target, true);
                instance = disposable.CreateReference(context, Target);
            }
            dispose = instance == null ? null : Call(context, method, TypeInfo.IsValueType(enumeratorType) ? enumeratorType : releaseType, instance);
            return dispose != null;
        }

        private static void EmitStatement(ILWriter writer, ExpressionModel.Expression2 expression)
        {
            StatementExpressions.BaseHandler statement = expression as StatementExpressions.BaseHandler;
            if (statement != null)
            {
                statement.EmitStatement(writer);
                return;
            }
            expression.Emit(writer);
            if (expression.Type != null && expression.Type.TypeCode() != FieldDescriptor.FieldTypeCode.Void)
            {
                writer.Emit(OpCodes.Pop);
            }
        }

        protected override void EmitInstructions(ILWriter writer)
        {
            collection.Emit(writer);
            copy.EmitStore(writer);
            if (counter != null)
            {
                writer.Emit(OpCodes.Ldc_I4_0);
                counter.EmitStore(writer);
            }
            if (dispose != null)
            {
                writer.BeginExceptionBlock();
            }
            Label continueLabel = writer.ContinueLabel;
            Label breakLabel = writer.BreakLabel;
            writer.ContinueLabel = writer.DefineLabel();
            writer.BreakLabel = writer.DefineLabel();
            Label loop = writer.DefineLabel();
            // The first pass starts at the test: the index against the length, or MoveNext.
            Label test = counter != null ? writer.DefineLabel() : writer.ContinueLabel;
            writer.Emit(OpCodes.Br, test);
            writer.MarkLabel(loop);
            current.Emit(writer);
            variable.EmitStore(writer);
            GetBody().Generate(writer);
            writer.MarkLabel(writer.ContinueLabel);
            if (counter != null)
            {
                // The index moves on once the pass is done, and the walk goes on below the length.
                counter.EmitLoad(writer, false);
                writer.Emit(OpCodes.Ldc_I4_1);
                writer.Emit(OpCodes.Add);
                counter.EmitStore(writer);
                writer.MarkLabel(test);
                counter.EmitLoad(writer, false);
                copy.EmitLoad(writer, false);
                writer.Emit(OpCodes.Ldlen);
                writer.Emit(OpCodes.Conv_I4);
                writer.Emit(OpCodes.Blt, loop);
            }
            else
            {
                moveNext.EmitBranch(writer, loop, true);
            }
            writer.MarkLabel(writer.BreakLabel);
            writer.ContinueLabel = continueLabel;
            writer.BreakLabel = breakLabel;
            if (dispose == null)
            {
                return;
            }
            writer.BeginFinallyBlock();
            Label done = writer.DefineLabel();
            if (disposable != null)
            {
                copy.EmitLoad(writer, false);
                writer.Emit(OpCodes.Isinst, disposable.Type);
                disposable.EmitStore(writer);
                disposable.EmitLoad(writer, false);
                writer.Emit(OpCodes.Brfalse, done);
            }
            else if (disposeChecked)
            {
                copy.EmitLoad(writer, false);
                writer.Emit(OpCodes.Brfalse, done);
            }
            EmitStatement(writer, dispose);
            writer.MarkLabel(done);
            writer.EndExceptionBlock();
        }

        protected override bool IsReachable(CanHandleContext context)
        {
            collection.Analyze(context);
            // The body may run no pass at all, so the state after the loop is the state before it.
            BitSets.BitVector exit = new BitSets.BitVector(context.GetInitialVector());
            context.RestoreVector(context.GetSavedVector());
            GetBody().Match(context);
            context.SetCurrentVector(exit);
            return false;
        }

        public override ExpressionNode Rewrite(ExpressionNode state)
        {
            if (state.IsUnreachable())
            {
                return state;
            }
            base.Rewrite(state);
            GetBody().Transform(state);
            return state;
        }

        public override object Accept(App.Visitors.NodeVisitor visitor)
        {
            return visitor.Visit(this);
        }

        protected override void CopyTo(CloneContext cloneContext, CodeNode target)
        {
            CallSite copyNode = (CallSite)target;
            if (variableType != null)
            {
                copyNode.variableType = variableType.Clone(cloneContext);
            }
            if (collection != null)
            {
                copyNode.collection = collection.Clone(cloneContext);
            }
            if (GetBody() != null)
            {
                copyNode.SetBody(GetBody().Clone(cloneContext));
            }
        }
    }
}
