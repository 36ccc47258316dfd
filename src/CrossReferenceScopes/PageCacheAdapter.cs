/*
 * Resolves page names against the page set in the cached options, falling back to the backend's
 * Parent resolver. Most queries forward straight to the backend. Only EvaluateQuery with arity
 * zero consults the cached set. On a name match it passes the entry's index to VXroRmk60F on the
 * entry's Type and returns a TypeLookup.
 */
using System;
using ModelTypes;
using Syntax;
using LAGbpMl7ehLMrm3ihES;
using MethodDispatch;
using TypeEmit;
using Metadata.Helpers;
using MemberContexts;
using ModuleCompilation;
using MemberModel;
using MemberNames;
using Context;
using TypeParameterDeclarations;

namespace CrossReferenceScopes
{
    internal sealed class PageCacheAdapter : VisitContext, BindingContext
    {
        private readonly CacheBackend backend;
        private CacheOptions options;

        public PageCacheAdapter(CacheBackend backend, CacheOptions options)
        {
            this.backend = backend;
            this.options = options;
        }

        public TypeInfo GetDocumentRange() => this.backend.GetHandle();

        public TypeParameterSet GetSourceSpan() => this.options.P9a8uqBte9;

        public CacheBackend GetStringTable() => this.backend.GetStringTable();

        /// <summary>
        /// Always reports the adapter as open, whatever state the backend is in.
        /// </summary>
        public bool IsEmpty() => false;

        public bool IsClosed() => this.backend.IsClosed();

        public bool IsFinalized() => this.backend.IsClosed();

        public EmitContext GetCursor() => this.backend.GetState();

        public string GetName() => this.backend.GetName();

        public CallContext LookupEntry(string name, int arity)
        {
            return null;
        }

        public ExpressionNode EvaluateQuery(string name, int arity, Lookup.BindingKind kind,
            SourceLocation location)
        {
            // Only arity-zero requests search the cached set; any other arity goes straight to the
            // backend.
            if (arity != 0)
                return backend.Parent.EvaluateQuery(name, arity, kind, location);
            TypeParameterSet members = this.GetSourceSpan();
            // A null set also defers to the backend.
            if (members == null)
                return backend.Parent.EvaluateQuery(name, arity, kind, location);
            // The first entry whose NdwaPBBGKFe() equals the name wins, so later duplicates are
            // never reached.
            for (int num = 0; num < members.Count; ++num)
            {
                CallNode t = members[num];
                if (t.NdwaPBBGKFe() != name)
                    continue;
                // Records the matching index on the entry's Type before building the lookup; a
                // match at index 2 passes 2.
                t.Type.VXroRmk60F(num);
                return new TypeLookup(t, location);
            }

            // When no entry matches, the backend resolves the request.
            return backend.Parent.EvaluateQuery(name, arity, kind, location);
        }

        public ExpressionNode FindByName(string name) => this.backend.FindByName(name);

        public EmitContext GetCompilationContext() => this.backend.GetState();
    }
}
