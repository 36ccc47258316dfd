/*
 * Represents a reference to the current instance, and its emit handler always writes the instance
 * itself. Visit calls Bind, which records the document range as the type and tests IsSymbolMatch.
 * On failure it reports one diagnostic through ReportDiagnostics. On success it takes the symbol
 * from the reference target's parent and may attach the reference root to that target and release
 * the node's scope. ResolveAssignment binds lazily and rejects writes to struct or value-kind
 * instances. Accept reports a read of a symbol that is not yet assigned.
 */
using System;
using System.Runtime.CompilerServices;
using App.Tree;
using App.Visitors;
using TreeCloning;
using Constants;
using Data.Options;
using Emission;
using Emitters;
using Expressions.Compilation;
using Generics;
using Handlers;
using Messages;
using ProxyCore;
using Scopes;
using SymbolModel;
using Targets;
using ExpressionModel;
using FlowAnalysis;
using ILWriting;

namespace App.Symbols
{
    public class BoundSymbol : GenericParamRef
    {
        /// <summary>
        /// The `this` reference written at location.
        /// </summary>
        public BoundSymbol(Context.SourceLocation location)
        {
            this.location = location;
        }

        /// <summary>
        /// Set by Bind from the parent of the reference target. It stays null when there is no
        /// reference or no parent, and CheckAssigned then skips its check.
        /// </summary>
        protected SymbolEntry Symbol;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDisplayName()
        {
            return StringTable.Get(3910);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool IsSynthetic()
        {
            return false;
        }

        /// <summary>
        /// The argument is ignored, because IsRef is derived from the type alone.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SetRefFlag(bool a)
        {
        }

        public override bool IsRef
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Depends on type, which Bind assigns from the document range.
                return type.IsRefType();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool IsBindable()
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override EmitHandler GetDefaultKind()
        {
            // One shared handler instance serves every node.
            return BoundSymbol.EmptyHandler.Instance;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override SymbolEntry GetSymbol()
        {
            return Symbol;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool IsLiteral()
        {
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CheckAssigned(CanHandleContext a)
        {
            // Error 188 is reported only when a symbol is known and the context says it is not yet
            // assigned.
            if (Symbol != null && !a.IsAssigned(Symbol))
            {
                a.GetReport().Error(188, location, StringTable.Get(116638));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void ReportDiagnostics(OptionSet a)
        {
            // Only the first matching case is reported. A closed option set without InstanceAccess
            // gives 26, otherwise a missing node gives 27, and anything else gives 1673.
            if (a.IsClosed() && !a.HasAll(OptionSet.OptionFlags.InstanceAccess))
            {
                a.GetSiblingCursor().Error(26, location, StringTable.Get(116788));
                return;
            }
            if (a.Node == null)
            {
                a.GetSiblingCursor().Error(27, location, StringTable.Get(117330));
                return;
            }
            a.GetSiblingCursor().Error(1673, location, StringTable.Get(116976));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Accept(CanHandleContext a)
        {
            this.CheckAssigned(a);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override ProxyBase FindOwner(ExpressionRewriter a)
        {
            // A null rewriter or a rewriter without a target yields no owner.
            if (a == null)
            {
                return null;
            }
            EmitTarget target = a.GetTarget();
            if (target == null)
            {
                return null;
            }
            return target.GetProxy();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsSymbolMatch(object a, bool b)
        {
            // The argument must be an OptionSet, otherwise the cast throws InvalidCastException.
            OptionSet options = (OptionSet)a;
            if (options.IsClosed())
            {
                return false;
            }
            // Checks run in order. A closed set or any ProbeMask bit fails. Then b set, no node,
            // or a document range that is not a ref type each succeed. Only a node with a ref-type
            // range depends on the node being an EmitterBase. For example, with b false, a node
            // present, a ref-type range and a non-EmitterBase node, the result is false.
            if (options.HasAny(OptionSet.OptionFlags.ProbeMask))
            {
                return false;
            }
            if (b)
            {
                return true;
            }
            if (options.Node == null)
            {
                return true;
            }
            if (!options.GetDocumentRange().IsRefType())
            {
                return true;
            }
            return (object)options.Node is EmitterBase;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void Bind(OptionSet a)
        {
            // State and type are set before the check, so even a failed bind leaves a typed
            // variable node.
            State = EmitState.Variable;
            type = a.GetDocumentRange();
            if (!BoundSymbol.IsSymbolMatch(a, false))
            {
                this.ReportDiagnostics(a);
                return;
            }
            LayoutNode reference = a.Reference;
            if (reference == null)
            {
                return;
            }
            AttributeTarget target = reference.Context.CreateTarget();
            if (target.GetParent() != null)
            {
                Symbol = target.GetParent().SymbolInfo;
            }
            ExpressionRewriter node = a.Node;
            // Capture happens only when a node exists, the options allow capture and the reference
            // root is non-empty.
            if (node == null || !a.CanCapture())
            {
                return;
            }
            if (reference.Root.IsEmpty())
            {
                return;
            }
            // The root is attached to the target first, and then the node's scope is released.
            target.Attach(reference.Root);
            node.ReleaseScope();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Expression2 Visit(OptionSet a)
        {
            this.Bind(a);
            return this;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Expression2 ResolveAssignment(OptionSet a, Expression2 b)
        {
            // Binds only if not already bound, whereas Visit rebinds every time.
            if (State == EmitState.Unresolved)
            {
                this.Bind(a);
            }
            // A non-struct that is not value-kind is always assignable. A non-struct value-kind is
            // assignable only under ConstructorScope. Structs always fall through to an error.
            if (!type.IsStruct())
            {
                if (!type.IsValueKind() || a.HasAll(OptionSet.OptionFlags.ConstructorScope))
                {
                    return this;
                }
            }
            // The error code depends on which sentinel operand is being assigned: Skipped gives
            // 459, ProxyOperand gives 1605, and anything else gives 1604.
            if (ReferenceEquals(b, OperandBase.Skipped))
            {
                a.GetSiblingCursor().Error(459, location, StringTable.Get(117442));
            }
            else if (ReferenceEquals(b, OperandBase.ProxyOperand))
            {
                a.GetSiblingCursor().Error(1605, location, StringTable.Get(117560));
            }
            else
            {
                a.GetSiblingCursor().Error(1604, location, StringTable.Get(117698));
            }
            return this;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool Equals(object obj)
        {
            // Every BoundSymbol, including subclasses such as PassThroughVisitor, counts as equal
            // to every other.
            return obj is BoundSymbol;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnChanged(CloneContext a, Expression2 b)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Reset()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override object AcceptVisitor(NodeVisitor a)
        {
            return a.Visit(this);
        }

        /// <summary>
        /// Emits the current instance on both the default and fallback paths, while Fail throws
        /// InvalidOperationException.
        /// </summary>
        private sealed class EmptyHandler : EmitHandler
        {
            public static readonly EmitHandler Instance = new BoundSymbol.EmptyHandler();

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void ExecuteDefault(ILWriter a)
            {
                a.EmitSelf();
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void Fail(ILWriter a)
            {
                throw new InvalidOperationException();
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void ExecuteFallback(ILWriter a)
            {
                a.EmitSelf();
            }
        }
    }
}
