/*
 * Resolves a wrapped expression lazily when it is evaluated or assigned. EvaluateNext first
 * decides, through UpdateDeferred and IsDirty, whether this node runs in deferred mode. It then
 * calls Resolve, which evaluates Inner, stores its type in CachedType and picks a continuation, a
 * bound member or an enumerator over bindings. That result is then evaluated or assigned. Resolve
 * replaces Inner with its evaluated form, so later calls see the already-evaluated expression.
 */
using System;
using System.Collections.Generic;
using App.Visitors;
using Compilation;
using Context;
using Components;
using Data.Options;
using Descriptors;
using TreeCloning;
using ILWriting;
using Messages;
using ModelMembers;
using ExpressionModel;
using FlowAnalysis;

namespace App.Lookup
{
    public partial class ProxyNode : Expression2
    {
        public NodeList Context;

        public Expression2 Inner;

        /// <summary>
        /// Only UpdateDeferred sets this to true, and nothing here resets it, so once a proxy turns
        /// deferred it stays deferred on every later evaluation.
        /// </summary>
        private bool deferred;

        private bool strict;

        private ModelTypes.TypeInfo CachedType;

        public bool Strict
        {
            get
            {
                return strict;
            }
            set
            {
                strict = value;
            }
        }

        public override SourceLocation GetCurrentRoot()
        {
            return Inner.GetCurrentRoot();
        }

        public override bool HasChildren()
        {
            return Inner.HasChildren() || Context.AnyItemMatches();
        }

        private Expression2 Resolve(OptionSet options, bool deferredMode)
        {
            // In deferred mode the Deferred option is on while Inner is evaluated. Afterwards it is
            // as the caller had it, so the steps below see the caller's setting.
            using (options.SetFlags(OptionSet.OptionFlags.Deferred, deferredMode || options.IsDeferred()))
            {
                Inner = Inner.Evaluate(options);
            }
            if (Inner == null)
            {
                return null;
            }

            CachedType = Inner.Type;
            // In strict mode an unresolvable type is reported and stops resolution before any of
            // the other branches are tried.
            if (Strict && !Expression2.IsResolvable(CachedType))
            {
                ReportUnresolved(options, Location, StringTable.Get(62436), CachedType);
                return null;
            }

            if (CachedType.IsArray())
            {
                Continuation continuation = new Continuation(this, Location);
                continuation.SetStrict(Strict);
                if (deferredMode)
                {
                    // A continuation or enumerator is prepared only in deferred mode; otherwise it
                    // is returned unprepared.
                    continuation.Prepare();
                }
                return continuation;
            }

            if (CachedType.IsPointer())
            {
                return Inner.Bind(options, CachedType, Context);
            }

            // This branch only runs for a type that is not bindable. A component whose target is a
            // Target binds through that target's descriptor instead of through CachedType.
            ComponentBase component = Inner as ComponentBase;
            if (component != null)
            {
                Target target = component.GetTarget() as Target;
                if (target != null)
                {
                    return Inner.Bind(options, target.GetDescriptor(), Context);
                }
            }

            IList<ArrayNode> bindings = MemberTables.BindingContext.FindBindings(CachedType, MemberTables.BindingContext.Default, false);
            // A null lookup is an error only for non-Dynamic type codes. A Dynamic type reaches
            // the enumerator with null bindings.
            if (bindings == null && CachedType.TypeCode() != FieldDescriptor.FieldTypeCode.Dynamic)
            {
                NotifyListener(options, CachedType, Location);
                return null;
            }

            Enumerator2 enumerator = new Enumerator2(bindings, CachedType, this);
            enumerator.SetStrict(Strict);
            if (deferredMode)
            {
                enumerator.Prepare();
            }
            return enumerator;
        }

        public override Expression2 CreateBinding(OptionSet options)
        {
            // The expression-tree form of Inner comes first, then those of the Context items, as
            // the arguments of the factory call.
            NodeList arguments = NodeList.CreateBound(options, Context, new Expression2[]
            {
                Inner.VisitCallSite(options)
            });
            return BuildInvocation(options, StringTable.Get(119910), arguments);
        }

        /// <summary>
        /// The parameters are typed object and cast inside, so options must be an OptionSet and
        /// type an ArrayNode. A Septenary type is skipped silently.
        /// </summary>
        public static void NotifyListener(object options, object type, SourceLocation location)
        {
            if (type != (object)TypeDescriptor.Septenary)
            {
                ((OptionSet)options).GetSiblingCursor()
                    .Report(21, location, StringTable.Get(119934), ((ArrayNode)type).Describe());
            }
        }

        public override bool IsDirty()
        {
            // Strict alone makes the node dirty, so a strict proxy always becomes deferred when
            // evaluated outside a deferred context.
            return Strict || Inner.IsDirty();
        }

        private void UpdateDeferred(OptionSet options)
        {
            // When the caller is already evaluating in deferred mode, the field is left unchanged
            // and this node does not start its own deferral.
            if (options.HasAll(OptionSet.OptionFlags.Deferred))
            {
                return;
            }
            if (IsDirty())
            {
                deferred = true;
            }
        }

        protected override Expression2 EvaluateNext(OptionSet options)
        {
            UpdateDeferred(options);
            Expression2 resolved = Resolve(options, deferred);
            if (resolved == null)
            {
                return null;
            }

            return resolved.Evaluate(options);
        }

        public override Expression2 EvaluateAssign(OptionSet options, Expression2 value)
        {
            // Assignment never resolves in deferred mode, so its continuation or enumerator is not
            // prepared.
            Expression2 resolved = Resolve(options, false);
            if (resolved == null)
            {
                return null;
            }

            return resolved.Assign(options, value);
        }

        public override void ThrowUnsupported(ILWriter writer)
        {
            throw new Exception(StringTable.Get(120058));
        }

        public override void Apply(CanHandleContext context)
        {
            // Inner is applied before the context items.
            Inner.Apply(context);
            Context.EmitItems(context, null);
        }

        public override string Describe()
        {
            return Inner.Describe();
        }

        protected override void CloneInto(CloneContext cloneContext, Expression2 target)
        {
            ProxyNode clone = (ProxyNode)target;
            clone.Inner = Inner.Clone(cloneContext);
            // With no Context the clone keeps whatever Context it already had; only Inner is
            // copied.
            if (Context == null)
            {
                return;
            }

            clone.Context = Context.ConvertAll(cloneContext);
        }

        public override object Accept(NodeVisitor visitor)
        {
            return visitor.Visit(this);
        }
    }
}
