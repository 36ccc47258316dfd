/*
 * An indexer access (value[argument, ...]) on a value of a type that has indexers: the indexers
 * found on the type; overload resolution over their getters picks one for the element access
 * node's arguments. Reading calls the getter on the value with the arguments; an assignment
 * calls the setter with the arguments and the value.
 */
using System.Collections.Generic;
using Ast;
using Compilation;
using Data.Options;
using ModelTypes;
using ILWriting;
using ModelProperties;
using ModelMethods;
using ModelMembers;
using ExpressionModel;
using FlowAnalysis;

namespace App.Lookup
{
    public class Enumerator2 : Expression2
    {
        private readonly IList<ArrayNode> members;
        private readonly ProxyNode call;
        /// <summary>
        /// The access is null-conditional (value?[argument]).
        /// </summary>
        private bool strict;
        /// <summary>
        /// The access is the receiver of a null-conditional access, so a value type is lifted.
        /// </summary>
        private bool prepared;
        private PropertyDefinition indexer;

        public Enumerator2(IList<ArrayNode> members, TypeInfo type, ProxyNode call)
        {
            this.members = members;
            this.call = call;
            Type = type;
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
            List<ArrayNode> getters = new List<ArrayNode>();
            Dictionary<AttributeBuilderSource, PropertyDefinition> owners = new Dictionary<AttributeBuilderSource, PropertyDefinition>();
            foreach (ArrayNode member in members)
            {
                PropertyDefinition property = member as PropertyDefinition;
                if (property != null && property.HasGetter())
                {
                    getters.Add(property.Get);
                    owners[property.Get] = property;
                }
            }
            if (getters.Count == 0)
            {
                options.GetSiblingCursor().Error(154, location, "{0}", type.GetName());
                return null;
            }
            NodeList arguments = call.Context;
            AttributeBuilderSource getter = new OverloadResolution.CollectionNode(getters, OverloadResolution.CollectionNode.ResolutionFlags.None, location).BindArguments<AttributeBuilderSource>(options, ref arguments);
            if (getter == null)
            {
                return null;
            }
            call.Context = arguments;
            indexer = owners[getter];
            type = getter.GetReturnType();
            if (prepared)
            {
                type = WrapType(options, type);
            }
            state = EmitState.Variable;
            return this;
        }

        // The indexer as the target of an assignment: chosen as for reading, and it must have a
        // setter.
        public override Expression2 Rewrite(OptionSet options, Expression2 value)
        {
            if (ResolveNode(options) == null)
            {
                return null;
            }
            if (!indexer.HasSetter())
            {
                options.GetSiblingCursor().Error(200, location, "{0}", indexer.Describe());
                return null;
            }
            return this;
        }

        public override void Emit(ILWriter writer)
        {
            if (prepared)
            {
                writer.PushBranch(new CodeGeneration.Emit.BranchState(type, writer.DefineLabel()));
            }
            CallEmission.MethodCallEmitter emitter = default(CallEmission.MethodCallEmitter);
            emitter.receiver = call.Inner;
            emitter.tailPrefix = strict;
            emitter.Emit(writer, indexer.Get, call.Context, location);
            if (prepared)
            {
                writer.PopBranch(type.IsNullableType() && (object)type != indexer.Get.GetReturnType() ? type : null);
            }
        }

        /// <summary>
        /// Calls the setter with the arguments and source; with leaveCopy the stored value stays
        /// on the stack. The source of a compound assignment reads the element again, so the
        /// receiver and the arguments are first kept in temporaries and evaluated once.
        /// </summary>
        public void EmitAssign(ILWriter writer, Expression2 source, bool leaveCopy, bool isCompound)
        {
            Expression2 receiver = call.Inner;
            NodeList written = call.Context;
            if (isCompound)
            {
                if (!receiver.Type.IsValueType())
                {
                    call.Inner = Spill(writer, receiver);
                }
                call.Context = new NodeList(written.Count);
                foreach (ListItem argument in written)
                {
                    call.Context.Add(new ListItem(Spill(writer, argument.Expr)));
                }
            }
            EmitStore(writer, source, leaveCopy);
            call.Inner = receiver;
            call.Context = written;
        }

        private static Expression2 Spill(ILWriter writer, Expression2 value)
        {
            Binding.Binder temporary = new Binding.Binder(value.Type);
            value.Emit(writer);
            temporary.Store(writer);
            return temporary;
        }

        private void EmitStore(ILWriter writer, Expression2 source, bool leaveCopy)
        {
            Binding.Binder copy = leaveCopy ? new Binding.Binder(source.Type) : null;
            NodeList arguments = new NodeList(call.Context.Count + 1);
            arguments.AppendList(call.Context);
            arguments.Add(new ListItem(copy == null ? source : new CopiedValue(source, copy)));
            CallEmission.MethodCallEmitter emitter = default(CallEmission.MethodCallEmitter);
            emitter.receiver = call.Inner;
            emitter.EmitCore(writer, indexer.Set, arguments, true, location);
            if (copy != null)
            {
                copy.Emit(writer);
            }
        }

        public override void Analyze(CanHandleContext context)
        {
            call.Apply(context);
        }

        // The expression-tree form: a call of the getter on the value with the arguments.
        public override Expression2 VisitCallSite(OptionSet options)
        {
            NodeList arguments = NodeList.CreateBound(options, call.Context, call.Inner.VisitCallSite(options), new ArgumentEmitter(indexer.Get, location));
            return CreateMemberCall(options, Messages.StringTable.Get(103152), arguments);
        }

        public override System.Linq.Expressions.Expression BuildExpression(Flags.BitFlags flags)
        {
            return Bindings.BindingNode.Build(flags, call.Inner, indexer.Get, call.Context);
        }

        public override string Describe()
        {
            return call.Describe();
        }

        // The assigned value, kept in a temporary as it is passed to the setter.
        private sealed class CopiedValue : Expression2
        {
            private readonly Expression2 value;
            private readonly Binding.Binder copy;

            public CopiedValue(Expression2 value, Binding.Binder copy) : base(value.GetLocation())
            {
                this.value = value;
                this.copy = copy;
                type = value.Type;
            }

            public override void Emit(ILWriter writer)
            {
                value.Emit(writer);
                writer.Emit(System.Reflection.Emit.OpCodes.Dup);
                copy.Store(writer);
            }
        }
    }
}
