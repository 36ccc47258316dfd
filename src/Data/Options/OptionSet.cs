/*
 * Holds a set of option bits, answers whether given bits are set, and forwards name lookups,
 * document details and cursor access to the wrapped Inner context. FlagScope changes chosen bits
 * of Flags in place and puts their earlier values back when disposed, so a temporary change can
 * sit in a using block. Scopes that touch the same bits must be disposed in reverse order of
 * creation, since each restores the values it saw.
 */
using System;

namespace Data.Options
{
    public partial class OptionSet : MemberContexts.VisitContext, LAGbpMl7ehLMrm3ihES.BindingContext
    {
        /// <summary>
        /// Read by HasAll, HasAny and the Is checks; FlagScope writes it directly.
        /// </summary>
        protected OptionSet.OptionFlags Flags;
        public Expressions.Compilation.ExpressionRewriter Node;
        public ExpressionModel.Expression2 Sink;
        public App.Tree.LayoutNode Reference;
        public readonly MemberContexts.VisitContext Inner;
        public Pipeline.Stages.PipelineStage GetSelection() => this.Inner.GetCursor().GetScope().GetStage();
        public virtual EmitNodes.EmitNodeType GetReferenceInfo() => this.Reference.Root;
        public IteratorMethods.OwnerType AsTargetNode() => (object) this.Node as IteratorMethods.OwnerType;
        public ModelTypes.TypeInfo GetDocumentRange() => this.Inner.GetDocumentRange();
        public TypeEmit.TypeParameterSet GetSourceSpan() => this.Inner.GetSourceSpan();
        public MemberModel.CacheBackend GetStringTable() => this.Inner.GetStringTable();
        public bool IsRetained() { return (this.Flags & OptionSet.OptionFlags.Retained) != 0; }
        public bool IsDeferred() { return (this.Flags & OptionSet.OptionFlags.Deferred) != 0; }
        public bool IsEmpty() => this.Inner.IsEmpty();
        public bool IsClosed() => this.Inner.IsClosed();
        /// <summary>
        /// True when either this set carries Finalized or the inner context reports finalized, so
        /// clearing the bit here cannot hide a finalized inner context.
        /// </summary>
        public bool IsFinalized() => this.HasAll(OptionSet.OptionFlags.Finalized) || this.Inner.IsFinalized();
        public bool HasChildren() => this.GetCursor().GetScope().HasChildren();
        public bool IsImmediate() => !this.IsDeferred();
        public ModuleCompilation.EmitContext GetCursor() => this.Inner.GetCursor();
        public ModuleCompilation.EmitContext GetCompilationContext() => this.GetCursor();
        public Sinks.DiagnosticSink GetSiblingCursor() => this.GetCursor().GetScope().GetDiagnosticSink();

        /// <summary>
        /// Rules apply in order: no node gives false; a complete node revisits only for suppressed
        /// diagnostics or implicit roots; a method-body emitter revisits on suppression or a
        /// synthesized root, and otherwise falls through to the last rule, which revisits when the
        /// diagnostic's node context is not the owner of Reference's context.
        /// </summary>
        public bool ShouldRevisit(Diagnostics.DiagnosticContext a)
        {
            if (this.Node == null)
                return false;
            if (this.Node.IsComplete())
                return a.IsSuppressed() || a.GetNode().Root.IsImplicit();
            if (this.Node is MethodBodyRewriting.MethodBodyEmitter && (a.IsSuppressed() || a.GetNode().Root.IsSynthesized() || this.Reference.Root.IsSynthesized()))
                return true;
            return !ReferenceEquals(a.GetNode().Context, this.Reference.Context.GetOwner());
        }

        /// <summary>
        /// With a of zero, HasAll is always true and HasAny always false.
        /// </summary>
        public bool HasAll(OptionSet.OptionFlags a) => (this.Flags & a) == a;
        public bool HasAny(OptionSet.OptionFlags a) => (this.Flags & a) != 0;
        public OptionSet.FlagScope Set(OptionSet.OptionFlags options) => new OptionSet.FlagScope(this, options);
        public OptionSet.FlagScope SetFlags(
          OptionSet.OptionFlags a,
          bool b)
        {
            // Using a as the new value means false clears every bit of a and true sets every one.
            return new OptionSet.FlagScope(this, a, b ? a : 0);
        }

        public string GetName() => this.Inner.GetName();
        public MethodDispatch.CallContext LookupEntry(string a, int b) => this.Inner.LookupEntry(a, b);
        public Syntax.ExpressionNode EvaluateQuery(string a, int b, Lookup.BindingKind c, global::Context.SourceLocation e) => this.Inner.EvaluateQuery(a, b, c, e);
        public Syntax.ExpressionNode FindByName(string a) => this.Inner.FindByName(a);

        public partial struct FlagScope : IDisposable
        {
            private readonly OptionSet owner;
            private readonly OptionSet.OptionFlags mask;
            private readonly OptionSet.OptionFlags saved;

            internal FlagScope(
              OptionSet a,
              OptionSet.OptionFlags b,
              OptionSet.OptionFlags c)
            {
                this.owner = a;
                // The complement lets both the constructor and Dispose clear the masked bits with
                // one AND.
                this.mask = ~b;
                this.saved = a.Flags & b;
                // Only bits in b change, and bits of c outside b are dropped. Example: Flags 0101,
                // b 0011, c 0011 gives saved 0001 and Flags 0111; Dispose clears 0011 and ORs 0001
                // back, giving 0101.
                a.Flags = a.Flags & this.mask | c & b;
            }

            /// <summary>
            /// A second Dispose writes the same result; bits outside the mask that changed during
            /// the scope are kept.
            /// </summary>
            public void Dispose() => this.owner.Flags = this.owner.Flags & this.mask | this.saved;
        }
    }
}
