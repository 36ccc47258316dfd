/*
 * Looks up a type by namespace, name, arity and kind, either once without diagnostics or on demand
 * with them, and caches the match in resolved. TryResolve and GetOrResolveTarget both call the
 * static ResolveTarget. ResolveTarget filters the candidates of the namespace scope and reports
 * missing, ambiguous or unusable matches through the context.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;

namespace WellKnownTypeLookups
{

    public partial class LazySymbol
    {
        private readonly string name;
        private readonly string namespaceName;
        private readonly int arity;
        private readonly MemberKinds.TypeKind kind;
        protected readonly ModuleCompilation.EmitContext context;
        protected ModelTypes.TypeInfo resolved;
        /// <summary>
        /// Set before the first silent lookup so that a failed TryResolve is never repeated;
        /// GetOrResolveTarget ignores this flag.
        /// </summary>
        private bool resolveAttempted;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetArity()
        {
            return arity;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsResolved()
        {
            return resolved != null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetName()
        {
            return name;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetNamespaceName()
        {
            return namespaceName;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ModelTypes.TypeInfo GetTarget()
        {
            return resolved;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool TryResolve()
        {
            if (resolved == null && !resolveAttempted)
            {
                resolveAttempted = true;
                // Passes reportErrors false, so a failure here stays silent and leaves resolved
                // null.
                resolved = ResolveTarget(this.context, kind, this.namespaceName, this.name, this.arity, false, false);
            }
            return resolved != null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetFullName()
        {
            // Joins namespace and name with a separator from the string table; a null or empty
            // namespace still leaves the separator in front of the name.
            return this.namespaceName + Messages.StringTable.XXj41KveaYT(25006) + this.name;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ModelTypes.TypeInfo ResolveTarget(object context, MemberKinds.TypeKind kind, object namespaceName, object name, int arity, bool createNamespace, bool reportErrors)
        {
            NamespaceScopes.LookupScope scope = ((ModuleCompilation.EmitContext)context).GetGlobalNamespace().GetNamespace((String)namespaceName, createNamespace);
            IList<ModelTypes.TypeInfo> candidates = null;
            // Candidates stay null when the scope or its entry for the name is missing, which
            // gives a code 518 report and a null result.
            if (scope != null)
                candidates = scope.GetTypesByName((String)name);
            if (candidates == null)
            {
                if (reportErrors)
                    ((MemberModel.CacheBackend)context).FindModule().O2unWMou62().aDJ4B20NUDw(518, Messages.StringTable.XXj41KveaYT(200066), (String)namespaceName, (String)name);
                return null;
            }

            ModelTypes.TypeInfo best = null;
            foreach (ModelTypes.TypeInfo candidate in candidates)
            {
                // A kind mismatch is tolerated only for a Struct candidate whose AMN4uXapeNY() is
                // an ArrayType when Void was requested.
                if (candidate.EXT02dbFP2 != kind)
                {
                    if (candidate.EXT02dbFP2 != MemberKinds.TypeKind.Struct || kind != MemberKinds.TypeKind.Void || !((object)candidate.AMN4uXapeNY() is TypeContainers.ArrayType))
                        continue;
                }

                // Arity must match exactly, e.g. a lookup with arity 0 skips a candidate whose
                // ahua6BB3Rod() returns 1.
                if (candidate.ahua6BB3Rod() != arity)
                    continue;

                // INTERNAL candidates that fail the IsInternalsVisibleTo check against the context count as
                // no match.
                if ((candidate.kTV0r8li2E() & ModifierFlags.ModifierFlags.INTERNAL) != 0 && !candidate.AMN4uXapeNY().IsInternalsVisibleTo(((ModuleCompilation.EmitContext)context).GetCompiledAssembly()))
                    continue;

                if (best == null)
                {
                    best = candidate;
                    continue;
                }

                // A second passing candidate makes the lookup ambiguous; best moves to it only
                // when the current best's IsCompiledFromSource() is false and the candidate's GetOrigin()
                // equals the context's.
                ModelTypes.TypeInfo previous = best;
                if (!best.AMN4uXapeNY().IsCompiledFromSource() && ((MemberModel.CacheBackend)context).FindModule().G7lnXCPPq9().NiO4qtMor7T.AMN4uXapeNY().GetOrigin() == candidate.AMN4uXapeNY().GetOrigin())
                    best = candidate;

                String fileName;
                if ((object)best.AMN4uXapeNY() is MemberModel.CacheBackend)
                    fileName = ((MemberModel.CacheBackend)(object)best.AMN4uXapeNY()).irVa6s446EH().VCl43c056hp();
                else
                    fileName = Path.GetFileName(((AssemblyHandles.AssemblyHandle)(object)best.AMN4uXapeNY().GetOrigin()).Location());

                ((MemberModel.CacheBackend)context).FindModule().O2unWMou62().BbP4BXOnDa0(previous);
                ((MemberModel.CacheBackend)context).FindModule().O2unWMou62().BbP4BXOnDa0(candidate);
                ((MemberModel.CacheBackend)context).FindModule().O2unWMou62().ReportGeneralWarning(1685, 1, Messages.StringTable.XXj41KveaYT(200182), new string[] { (String)namespaceName, (String)name, fileName });
                // Only the first ambiguity is reported: later candidates are never examined, and a
                // non-null best is still returned.
                break;
            }

            // Reached when candidates existed but none passed the filters.
            if (best == null && reportErrors)
            {
                ModelTypes.TypeInfo first = candidates[0];
                // A MissingType first candidate gives code 518; anything else gives code 520 at
                // its irVa6s446EH() location, or at gtw43pt4v0B with the candidate attached.
                if (first.EXT02dbFP2 == MemberKinds.TypeKind.MissingType)
                {
                    ((MemberModel.CacheBackend)context).FindModule().O2unWMou62().aDJ4B20NUDw(518, Messages.StringTable.XXj41KveaYT(200354), (String)namespaceName, (String)name);
                }
                else
                {
                    Context.SourceLocation location;
                    if ((object)first.AMN4uXapeNY() is MemberModel.CacheBackend)
                    {
                        location = ((MemberModel.CacheBackend)(object)first.AMN4uXapeNY()).irVa6s446EH();
                    }
                    else
                    {
                        location = Context.SourceLocation.gtw43pt4v0B;
                        ((MemberModel.CacheBackend)context).FindModule().O2unWMou62().BbP4BXOnDa0(first);
                    }
                    ((MemberModel.CacheBackend)context).FindModule().O2unWMou62().h494BMUOpMm(520, location, Messages.StringTable.XXj41KveaYT(200516), (String)namespaceName, (String)name);
                }
            }

            return best;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ModelTypes.TypeInfo GetOrResolveTarget()
        {
            // Unlike TryResolve, this retries on every call while resolved is null and repeats the
            // diagnostics each time.
            if (resolved == null)
                resolved = ResolveTarget(this.context, kind, this.namespaceName, this.name, this.arity, false, true);
            return resolved;
        }
    }

}
