/*
 * A BoundSymbol variant whose Visit only marks itself as a variable and takes the symbol of the
 * reference target's parent. It skips the type assignment, match checks, diagnostics and scope
 * capture that Bind performs. Assignment resolves the same way, and FindOwner always reports no
 * owner.
 */
using System.Runtime.CompilerServices;
using App.Symbols;
using App.Tree;
using Data.Options;
using Emission;
using Expressions.Compilation;
using ProxyCore;
using Targets;
using ExpressionModel;

namespace App.Visiting
{
    internal sealed class PassThroughVisitor : BoundSymbol
    {
        /// <summary>
        /// A compiler-made `this` of the given type (the receiver of a generated call), at
        /// location.
        /// </summary>
        public PassThroughVisitor(ModelTypes.TypeInfo type, Context.SourceLocation location)
            : base(location)
        {
            this.type = type;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Expression2 Visit(OptionSet a)
        {
            State = EmitState.Variable;
            LayoutNode reference = a.Reference;
            // With no reference or no target parent, the node stays a variable and keeps no
            // symbol.
            if (reference == null)
            {
                return this;
            }
            AttributeTarget target = reference.Context.CreateTarget();
            if (target.GetParent() == null)
            {
                return this;
            }
            Symbol = target.GetParent().SymbolInfo;
            return this;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Expression2 ResolveAssignment(OptionSet a, Expression2 b)
        {
            return this.Visit(a);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override ProxyBase FindOwner(ExpressionRewriter a)
        {
            return null;
        }
    }
}
