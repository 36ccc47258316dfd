/*
 * Emits a nested expression scope and checks that it produced a result. Rewrite builds a fresh
 * EmitContext from the caller's options and inherits labels, locals, frame and state from an
 * enclosing EmitContext. It then asks the host to emit the scope and treats any rise in the
 * sibling cursor's error count as failure. After a clean emit it requires a value where one is
 * needed and writes the state back. For delegate emitters it then fixes TargetType. EmitSequence
 * runs the host's Prepare on cleared flow vectors and restores them afterwards, while ReleaseScope
 * marks the host and its ancestors as released.
 */
using BitSets;
using CodeEmit;
using Data.Options;
using MemberKinds;
using ModelTypes;
using ILWriting;
using EmitNodes;
using GeneratedMethods;
using Sinks;
using IlEmit;
using Hosting;
using Messages;
using Reachability;
using Cursors;
using Signatures;
using Targets;
using TreeBuilding;
using Visitation;
using FlowAnalysis;
using StatementExpressions;
using ParameterDeclarations;

namespace Expressions.Compilation
{
    /// <summary>
    /// Subclasses supply the label, the completeness test and the target, and every method here
    /// acts on the shared Context host.
    /// </summary>
    public abstract partial class ExpressionRewriter : BaseHandler
    {
        protected readonly EmitterHost Context;
        /// <summary>
        /// CheckResult reads its Kind whenever the host requires a value, and Rewrite may replace
        /// it with a delegate type.
        /// </summary>
        public TypeInfo TargetType;

        /// <summary>
        /// The type that declares the method made for this body; set when that method is built.
        /// </summary>
        private Emit.Generated.ProxyTypeBase proxyType;

        /// <summary>
        /// The type that declares the method made for this body (where its static delegate cache
        /// field goes); null before the method is built.
        /// </summary>
        public Emit.Generated.ProxyTypeBase GetProxyType()
        {
            return proxyType;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName]
        public EmitterHost GetContext()
        {
            return Context;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ExpressionRewriter Accept(OptionSet a)
        {
            // Passes itself as the node, so the new context's Node is this rewriter.
            return Rewrite(a, this);
        }

        protected class ClosureBuilder : MethodBody
        {
            public readonly ExpressionRewriter Owner;
            public readonly EmitTarget Source;

            public ClosureBuilder(Emit.Generated.ProxyTypeBase host, ExpressionRewriter owner, EmitTarget source, Syntax.ExpressionNode returnType, ModifierFlags.ModifierFlags modifiers, MemberNames.CacheOptions name, MethodSignature signature)
                : base(host, returnType, modifiers, name, signature, null)
            {
                Owner = owner;
                Source = source;
                if (owner != null)
                    owner.proxyType = host;
            }

            /// <summary>
            /// Defines the method's builder on the declaring type, once the method is defined.
            /// </summary>
            public void CompleteBuild()
            {
                DefineBuilder();
            }

            /// <summary>
            /// The method as calls and ldftn bind it.
            /// </summary>
            public ModelMethods.AttributeBuilderSource GetMethodSource()
            {
                return GetTarget();
            }

            /// <summary>
            /// The method's own type parameters, as the type arguments of its generic instance;
            /// null when it has none.
            /// </summary>
            public TreeModel.TreeNode[] GetTypeArguments()
            {
                TypeEmit.TypeParameterSet parameters = NraaoRYj7Nw();
                return parameters == null ? null : parameters.ArgumentTypes;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override ILWriter CreateBuilder(System.Reflection.Emit.ILGenerator a, TreeBuilder b)
            {
                // The writer receives Owner so that emitted code can reach the rewriter that built
                // this body.
                return new ILWriter(this, a, GetParameters(), b) { Owner = Owner };
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            protected override void Reset()
            {
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            protected override bool HasMoreItems()
            {
                // The base check runs first, then the open parameter types and the return type are
                // mapped through Source's type map.
                if (!base.HasMoreItems())
                    return false;
                if (Source != null && Source.GetTypeMap() != null)
                {
                    if (!Signature.IsClosed())
                    {
                        TypeInfo[] a = Source.GetTypeMap().MapAll(Signature.GetParameterTypes());
                        // The signature is rebuilt only when MapAll returns a different array
                        // object than the one it was given.
                        if (a != Signature.GetParameterTypes())
                            Signature = MethodSignature.FromArrays((Argument[])(object)Signature.GetArguments(), a);
                    }
                    ReturnType = Source.GetTypeMap().Map(ReturnType);
                }
                return true;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override void Finish()
            {
                // Finish needs a return label, so one is defined here if none exists yet.
                if (GetReturnLabel() == null)
                    DefineReturnLabel();
                base.Finish();
            }
        }

        [System.Runtime.CompilerServices.SpecialName]
        public abstract string ReadLabel();
        [System.Runtime.CompilerServices.SpecialName]
        public abstract bool IsComplete();
        [System.Runtime.CompilerServices.SpecialName]
        public abstract EmitTarget GetTarget();

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ExpressionRewriter Rewrite(OptionSet a, ExpressionRewriter b)
        {
            // A terminal host returns this rewriter without emitting anything.
            if (Context.IsTerminal())
                return this;
            var c = new EmitContext(a, Context, TargetType);
            c.Node = b;
            var e = this as ExpressionEmitter;
            // The cursor is set only for ExpressionEmitter instances with NeedsCursor, and it is
            // cleared again once delegate info is bound.
            if (a.HasAll(OptionSet.OptionFlags.NeedsCursor) && e != null)
                e.SetCursor(new FieldCursor());
            var i = a as EmitContext;
            if (i != null)
            {
                c.State = i.State;
                c.SetLabels(i.GetLabels());
                c.SetLocals(i.GetLocals());
                c.SetFrame(i.GetFrame());
            }
            // The error count is recorded before emitting, because success alone is not enough: if
            // the count goes from 2 to 3 while s is true, the method returns null.
            int o = a.GetSiblingCursor().GetErrorCount();
            bool s = GetContext().EmitScope(c);
            if (s && o == a.GetSiblingCursor().GetErrorCount())
            {
                // Visits a null node on the host before the result check.
                ConvertValue(default(ExpressionNode));
                if (!CheckResult(a.GetSiblingCursor()))
                    return null;
                // State flows back to the enclosing context only after a clean emit whose result
                // check passed.
                if (i != null)
                    i.State = c.State;
            }
            if (e != null && e.GetCursor() != null)
            {
                e.GetCursor().Bind(a);
                // Takes the first parameter type, so when the host is active a void type yields
                // ActionType, and an int type yields FuncType made generic over int.
                TargetType = e.GetCursor().GetParameterTypes()[0];
                e.SetCursor(null);
                if (Context.IsActive() && TargetType != null)
                {
                    TargetType = TargetType.Kind == TypeKind.Void
                        ? a.GetCursor().GetTypeRegistry().ActionType.Resolve()
                        : a.GetCursor().GetTypeRegistry().FuncType.Resolve().MakeGeneric(a, new TypeInfo[] { TargetType });
                }
            }
            if (s && o != a.GetSiblingCursor().GetErrorCount())
                return null;
            // Release spreads outward only when both this host and the caller's node context are
            // active.
            if (Context.IsActive() && Context.GetOwner().Scope.IsReleased() && a.Node != null && a.Node.Context.IsActive())
                a.Reference.Scope.MarkReleased(true);
            return s ? this : null;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override bool ShouldSkip()
        {
            return false;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool CheckResult(DiagnosticSink a)
        {
            // The checks pass when the host needs no value, the target is void, or the subclass
            // reports completion, and otherwise code 1643 is reported with this location and name.
            if (!Context.RequiresValue())
                return true;
            if (TargetType.Kind == TypeKind.Void)
                return true;
            if (IsComplete())
                return true;
            a.Report(1643, GetLocation(), StringTable.GetString(6062), GetName());
            return false;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void EmitSequence(CanHandleContext a)
        {
            // The outcome of the result check is ignored here, but its diagnostic is still
            // reported.
            ConvertValue(default(ExpressionNode));
            CheckResult(a.GetDiagnostics());
            BitVector reachable = a.GetReachable();
            EmitterHost host = a.GetHost();
            a.SetHost(GetContext());
            BitVector assigned = a.GetAssigned();
            BitVector defined = a.GetDefined();
            EmitNode current = a.GetCurrentNode();
            // Prepare starts with no defined, assigned or current node, and all five saved values
            // are restored afterwards so the caller's flow state is unchanged.
            a.SetDefined(null);
            a.SetAssigned(null);
            a.SetCurrentNode(null);
            Context.Match(a);
            a.SetHost(host);
            a.SetReachable(reachable);
            a.SetAssigned(assigned);
            a.SetDefined(defined);
            a.SetCurrentNode(current);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override ExpressionNode ConvertValue(ExpressionNode a)
        {
            Context.VisitNode(a);
            // Returns its input unchanged, because the host only visits the node.
            return a;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ReleaseScope()
        {
            EmitNodeType node = Context;
            // Walks up through parents, stopping at the first node already released or at the
            // root. For a chain A, B, C where B is released, only A is marked.
            while (!node.IsReleased())
            {
                node.SetReleased(true);
                node = node.Parent != null ? node.Parent.Node : null;
                if (node == null)
                    return;
            }
        }
    }
}
