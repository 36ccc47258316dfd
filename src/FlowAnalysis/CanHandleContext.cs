/*
 * The context that code nodes are checked with by the flow analysis. Besides the option bits and
 * lookups of its OptionSet base it carries the definite-assignment state: the current vector, the
 * vectors for a condition that came out true or false, the saved and initial vectors of a loop, the
 * assigned, defined and reachable sets of the body being checked, and the flags of the scope being
 * walked. It also knows the host, node and scope currently being processed, and the branch
 * bookkeeping of the code-node matcher.
 */
using System.Collections.Generic;
using BitSets;
using CodeModel;
using Data.Options;

namespace FlowAnalysis
{
    public class CanHandleContext : OptionSet
    {
        /// <summary>
        /// Receives the context when a branch statement hands control to its handler.
        /// </summary>
        public interface IHandler
        {
            void Handle(CanHandleContext context);
        }

        /// <summary>
        /// Where a jump lands: it collects the assignment states that the jumps bring to it, a
        /// variable counting as assigned there only when every jump assigned it.
        /// </summary>
        public class JumpTarget
        {
            private BitVector merged;

            public void Merge(BitVector incoming)
            {
                merged = merged == null ? incoming : BitVector.op_BitwiseAnd(merged, incoming);
            }
        }

        private BitVector state;
        private BitVector stateWhenTrue;
        private BitVector stateWhenFalse;
        private BitVector savedVector;
        private BitVector initialVector;
        private BitVector assigned;
        private BitVector defined;
        private BitVector reachable;
        private BitVector flags;
        private BitVector savedFlags;
        private bool unreachable;
        private bool unreachableReported;
        private readonly CanHandleContext owner;
        private readonly HashSet<object> assignedSymbols = new HashSet<object>();
        private readonly Dictionary<CodeNode, List<BitVector>> branches = new Dictionary<CodeNode, List<BitVector>>();
        private Hosting.EmitterHost host;
        private IlEmit.EmitNode currentNode;
        private IlEmit.EmitNode currentScope;
        private JumpTarget target;
        private IHandler handler;
        private object current;
        private object result;

        public CanHandleContext(MemberContexts.VisitContext inner) : base(inner)
        {
        }

        /// <summary>
        /// A context for a nested body; flags merged at its exits go to the enclosing context.
        /// </summary>
        public CanHandleContext(MemberContexts.VisitContext inner, CanHandleContext owner) : base(inner)
        {
            this.owner = owner;
        }

        public BitVector GetState() { return state; }
        public void SetState(BitVector value) { state = value; }

        /// <summary>
        /// Without a split by a condition, both branch vectors are the current one.
        /// </summary>
        public BitVector GetStateWhenTrue() { return stateWhenTrue ?? state; }
        public void SetStateWhenTrue(BitVector value) { stateWhenTrue = value; }
        public BitVector GetStateWhenFalse() { return stateWhenFalse ?? state; }
        public void SetStateWhenFalse(BitVector value) { stateWhenFalse = value; }

        public BitVector GetCurrentVector() { return state; }

        /// <summary>
        /// Setting a vector makes the code reachable again, as at a loop head.
        /// </summary>
        public void SetCurrentVector(BitVector value)
        {
            state = value;
            unreachable = false;
        }

        public BitVector GetInitialVector() { return initialVector; }
        public BitVector GetSavedVector() { return savedVector; }

        /// <summary>
        /// Makes the given vector current and keeps the one it replaces as the saved vector.
        /// </summary>
        public void RestoreVector(BitVector value)
        {
            savedVector = state;
            state = value;
        }

        public bool IsUnreachable() { return unreachable; }

        public BitVector GetAssigned() { return assigned; }
        public void SetAssigned(BitVector value) { assigned = value; }
        public BitVector GetDefined() { return defined; }
        public void SetDefined(BitVector value) { defined = value; }
        public BitVector GetReachable() { return reachable; }
        public void SetReachable(BitVector value) { reachable = value; }
        public BitVector GetFlags() { return flags; }
        public void SetFlags(BitVector value) { flags = value; }
        public BitVector GetSavedFlags() { return savedFlags; }

        /// <summary>
        /// The context whose saved flags take what nested scopes merge at their exits; a context
        /// without an enclosing one is its own owner.
        /// </summary>
        public CanHandleContext GetOwner() { return owner ?? this; }

        /// <summary>
        /// A variable stays assigned after the exit only if every path that reaches it assigned it,
        /// so the incoming flags are intersected with those already merged.
        /// </summary>
        public void MergeFlags(CanHandleContext from, BitVector incoming)
        {
            savedFlags = savedFlags == null ? incoming : BitVector.op_BitwiseAnd(savedFlags, incoming);
        }

        public BitVector Snapshot()
        {
            return state == null ? null : new BitVector(state);
        }

        public void Restore(BitVector saved)
        {
            state = saved;
        }

        public bool IsAssigned(object symbol)
        {
            return assignedSymbols.Contains(symbol);
        }

        /// <summary>
        /// Whether the symbol was marked assigned in that scope.
        /// </summary>
        public bool IsAssigned(object symbol, object scope)
        {
            return assignedSymbols.Contains(new KeyValuePair<object, object>(symbol, scope));
        }

        /// <summary>
        /// Records the symbol as assigned in that scope, and so as assigned at all.
        /// </summary>
        public void MarkAssigned(object symbol, object scope)
        {
            assignedSymbols.Add(symbol);
            assignedSymbols.Add(new KeyValuePair<object, object>(symbol, scope));
        }

        // Branch bookkeeping of the code-node matcher: the vectors that each branch target
        // receives, the vector before and after the primary branch, and whether unreachable code
        // was reported (162).
        public Dictionary<CodeNode, List<BitVector>> GetBranches() { return branches; }

        public void StoreBranches(Dictionary<CodeNode, List<BitVector>> value)
        {
            foreach (KeyValuePair<CodeNode, List<BitVector>> entry in value)
                branches[entry.Key] = entry.Value;
        }

        public BitVector XfGx0tocVM() { return state; }
        public BitVector zAjxsieKkt() { return state; }
        public void XYlxcEBB2V(BitVector value) { state = value; }
        public BitVector rZdxTKFttQ() { return savedVector; }
        public void RaqxKuqFAg(BitVector value) { savedVector = value; }
        public bool IsUnreachableReported() { return unreachableReported; }
        public void SetUnreachableReported(bool value) { unreachableReported = value; }
        public Sinks.DiagnosticSink XeFxtNhMdZ() { return GetSiblingCursor(); }

        public Hosting.EmitterHost GetHost() { return host; }
        public void SetHost(Hosting.EmitterHost value) { host = value; }
        public IlEmit.EmitNode GetCurrentNode() { return currentNode; }
        public void SetCurrentNode(IlEmit.EmitNode value) { currentNode = value; }
        public IlEmit.EmitNode GetCurrentScope() { return currentScope; }
        public void SetCurrentScope(IlEmit.EmitNode value) { currentScope = value; }
        public JumpTarget GetTarget() { return target; }
        public IHandler GetHandler() { return handler; }
        public object GetCurrent() { return current; }
        public void SetResult(object value) { result = value; }
        public Sinks.DiagnosticSink GetDiagnostics() { return GetSiblingCursor(); }
        public Sinks.DiagnosticSink GetReport() { return GetSiblingCursor(); }

        /// <summary>
        /// An entry resolves here when it is the one the context is currently on.
        /// </summary>
        public bool Resolves(object entry)
        {
            return ReferenceEquals(entry, current);
        }
    }
}
