/*
 * Checks each constraint entry of a generic type parameter and merges the accepted ones into the
 * owner's type node. A processor is built over a span, a list of entry expressions and a location.
 * MergeEntries walks the entries once and, for each, reports diagnostics through the context's
 * reporter chain and then skips it, records it as a tree node in a collected list, or passes it to
 * the target's jXoagfuD5O1. The isMerging and isMerged flags stop repeated or reentrant merges.
 * MatchNodes, IsCompatible and ReportMismatch compare base types, and ApplyChanges and
 * ReportOrphans run later passes over the entries that are still non-null.
 */
using System;
using System.Collections.Generic;

namespace EntityMerge
{
    /// <summary>
    /// MergeEntries changes entries in place by setting placeholder slots to null, so every later
    /// pass over the list must skip null slots.
    /// </summary>
    public class MergeProcessor
    {
        private readonly LocatedNames.SourceSpan span;
        private readonly List<Syntax.ExpressionNode> entries;
        private readonly Context.SourceLocation location;
        /// <summary>
        /// Becomes true only after MergeEntries finishes its walk, so later calls return at once
        /// without repeating diagnostics.
        /// </summary>
        private bool isMerged;
        /// <summary>
        /// Is true only while MergeEntries is walking the entries, so a call that reaches the same
        /// processor again during that walk returns false.
        /// </summary>
        private bool isMerging;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public MergeProcessor(LocatedNames.SourceSpan span, List<Syntax.ExpressionNode> entries, Context.SourceLocation location)
        {
            ModuleStartup.Initializer.EnsureInitialized();
            this.span = span;
            this.entries = entries;
            this.location = location;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public List<Syntax.ExpressionNode> Entries()
        {
            return entries;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Context.SourceLocation Reporter()
        {
            return location;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public LocatedNames.SourceSpan Context()
        {
            return span;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool MatchNodes(object node, object baseType, object context, Context.SourceLocation loc)
        {
            // When the node is selected and the base type passes dLo4u4liC63, diagnostic 455 is
            // reported with a fixed string in place of a second type name, and no compatibility
            // check runs. The node object must pass the TreeNode, ArrayNode and TypeInfo casts, or
            // an InvalidCastException is thrown.
            if (((TreeModel.TreeNode)node).IsSelected() && ((ModelTypes.TypeInfo)baseType).dLo4u4liC63())
            {
                ((LAGbpMl7ehLMrm3ihES.BindingContext)context).GetCompilationContext().FindModule().O2unWMou62().V744BhMujCt(455, loc, Messages.StringTable.XXj41KveaYT(128230),
                    new string[]
                    {
                        ((ModelMembers.ArrayNode)node).NdwaPBBGKFe(),
                        Messages.StringTable.XXj41KveaYT(40896),
                        ((ModelMembers.ArrayNode)baseType).GetDiagnosticText(),
                    });
                return false;
            }

            // Otherwise the node's own eIwaqfFtswQ() is compared with baseType, and any mismatch
            // is reported inside IsCompatible.
            return IsCompatible(node, ((ModelTypes.TypeInfo)node).eIwaqfFtswQ(), baseType, context, loc);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static bool IsCompatible(object node, object first, object second, object context, Context.SourceLocation loc)
        {
            // Identical references match at once, without calling euk4aFneaEN.
            if (first == second)
            {
                return true;
            }

            // euk4aFneaEN is tried in both argument orders, so the check is symmetric: the pair
            // passes if either type is accepted against the other.
            if (ModelTypes.TypeInfo.euk4aFneaEN(first, second, false))
            {
                return true;
            }

            if (ModelTypes.TypeInfo.euk4aFneaEN(second, first, false))
            {
                return true;
            }

            // Reached only when all three tests fail, so a false result always comes with a
            // diagnostic already reported.
            ReportMismatch(context, node, first, second, loc);
            return false;
        }

        /// <summary>
        /// Uses the same code 455 and message as MatchNodes, but lists both type names instead of
        /// the fixed string.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void ReportMismatch(object context, object node, object first, object second, Context.SourceLocation loc)
        {
            ((LAGbpMl7ehLMrm3ihES.BindingContext)context).GetCompilationContext().FindModule().O2unWMou62().V744BhMujCt(455, loc, Messages.StringTable.XXj41KveaYT(128230),
                new string[]
                {
                    ((ModelMembers.ArrayNode)node).NdwaPBBGKFe(),
                    ((ModelMembers.ArrayNode)first).GetDiagnosticText(),
                    ((ModelMembers.ArrayNode)second).GetDiagnosticText(),
                });
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ApplyChanges(MemberContexts.VisitContext context, bool visitDescendants)
        {
            // Null slots are placeholders that MergeEntries removed. Entries with no Type are
            // skipped as well.
            foreach (var entry in entries)
            {
                if (entry == null)
                {
                    continue;
                }

                var type = entry.Type;
                if (type == null)
                {
                    continue;
                }

                // The descendant visit runs before the value write, and both receive the entry's
                // own m7vyGV3LWM() location.
                if (visitDescendants)
                {
                    type.TSfa6ljLiSx(context, entry.m7vyGV3LWM());
                }

                ObsoleteTypeChecks.ValueWriter.CheckObsoleteType(context, type, entry.m7vyGV3LWM());
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool MergeEntries(MemberContexts.VisitContext context, TypeParameterDeclarations.CallNode owner)
        {
            // Order matters: the finished check comes first, so a completed merge always returns
            // true even if it is called again.
            if (isMerged)
            {
                return true;
            }

            if (isMerging)
            {
                return false;
            }

            isMerging = true;

            TreeModel.TreeNode target = owner.Type;
            List<TreeModel.TreeNode> collected = null;
            bool hasInterface = false;
            // Seeds the target with NiO4qtMor7T before any entry is looked at. Accepted entries
            // are later passed to the same method.
            target.jXoagfuD5O1(context.GetCursor().FindModule().G7lnXCPPq9().NiO4qtMor7T);

            for (var index = 0; index < entries.Count; index++)
            {
                var entry = entries[index];
                // Placeholder entries only OR their Handler() bits into the target's flags, then
                // clear their slot so ApplyChanges and ReportOrphans skip them.
                if (entry is SpecialConstraints.PlaceholderVisitor)
                {
                    target.sXezJP93up(target.Flags() | ((SpecialConstraints.PlaceholderVisitor)(object)entry).Handler());
                    if (target.IsExpanded())
                    {
                        target.jXoagfuD5O1(context.GetCursor().FindModule().G7lnXCPPq9().pBA4qUbktL1);
                    }

                    entries[index] = null;
                    continue;
                }

                // An entry that resolves to null is skipped here without any diagnostic.
                ModelTypes.TypeInfo resolved = entry.Resolve(context, false);
                if (resolved == null)
                {
                    continue;
                }

                // The && short-circuits, so the ConstructedType cast runs only when ahua6BB3Rod()
                // is above zero.
                if (resolved.ahua6BB3Rod() > 0 && ((TypeResolution.ConstructedType)(object)resolved).ContainsUnresolvedType())
                {
                    context.GetCursor().FindModule().O2unWMou62().QtI4BKvky1N(1968, entry.m7vyGV3LWM(),
                        Messages.StringTable.XXj41KveaYT(128372), resolved.GetDiagnosticText());
                    continue;
                }

                // This branch has no continue, so the type is still checked below. The diagnostic
                // uses the processor's location, not the entry's.
                if (!context.GetStringTable().HasConsistentAccessibility(resolved))
                {
                    context.GetCursor().FindModule().O2unWMou62().BbP4BXOnDa0(resolved);
                    context.GetCursor().FindModule().O2unWMou62().h494BMUOpMm(703, location,
                        Messages.StringTable.XXj41KveaYT(128466), resolved.GetDiagnosticText(), context.GetName());
                }

                // These types only set hasInterface and are never passed to jXoagfuD5O1 at the end
                // of the loop. If JmHaqcaPcqO rejects one, 405 is reported first.
                if (resolved.PsY4ast5FQX())
                {
                    if (!target.JmHaqcaPcqO(resolved))
                    {
                        context.GetCursor().FindModule().O2unWMou62().h494BMUOpMm(405, entry.m7vyGV3LWM(),
                            Messages.StringTable.XXj41KveaYT(128628), resolved.GetDiagnosticText(), span.Value);
                    }

                    hasInterface = true;
                    continue;
                }

                var node = resolved as TreeModel.TreeNode;
                if (node != null)
                {
                    // The first tree node creates the list and cannot be a duplicate. For entries
                    // [A, A], the second A reports 405 and is skipped.
                    if (collected == null)
                    {
                        collected = new List<TreeModel.TreeNode>(2);
                    }
                    else if (collected.Contains(node))
                    {
                        context.GetCursor().FindModule().O2unWMou62().h494BMUOpMm(405, entry.m7vyGV3LWM(),
                            Messages.StringTable.XXj41KveaYT(128628), resolved.GetDiagnosticText(), span.Value);
                        continue;
                    }

                    if (owner.IsVariant())
                    {
                        // ~0 sets every EmitFlags bit.
                        TypeParameterVariance.Resolver.Resolve(resolved, ~(VarianceAndAddressFlags.EmitFlags)0, context);
                    }

                    // A node whose AMN4uXapeNY() is a CallNode that fails HasAcyclicConstraints reports 454
                    // and is not collected.
                    TypeParameterDeclarations.CallNode call = node.AMN4uXapeNY() as TypeParameterDeclarations.CallNode;
                    if (call != null && !call.HasAcyclicConstraints(context))
                    {
                        context.GetCursor().FindModule().O2unWMou62().h494BMUOpMm(454, entry.m7vyGV3LWM(),
                            Messages.StringTable.XXj41KveaYT(128734), node.GetName(), owner.GetDiagnosticText());
                        continue;
                    }

                    if (node.IsActive())
                    {
                        // When the target is active or expanded, the node's base is checked with
                        // MatchNodes. Otherwise it is checked against each active node already
                        // collected. The collected list is never null here, because it was created
                        // above.
                        if (target.IsActive() || target.IsExpanded())
                        {
                            if (!MatchNodes(target, node.eIwaqfFtswQ(), context, entry.m7vyGV3LWM()))
                            {
                                continue;
                            }
                        }
                        else
                        {
                            for (var y = 0; y < collected.Count; y++)
                            {
                                if (!collected[y].IsActive())
                                {
                                    continue;
                                }

                                if (!IsCompatible(target, collected[y].eIwaqfFtswQ(), node.eIwaqfFtswQ(), context, entry.m7vyGV3LWM()))
                                {
                                    // This break leaves only the inner loop. The mismatch is
                                    // already reported, and the node still goes on to the later
                                    // checks and can still be collected.
                                    break;
                                }
                            }
                        }
                    }

                    if (node.Links() != null)
                    {
                        ModelTypes.TypeInfo clone = node.CloneTree();
                        // This break leaves the whole entry loop, so the remaining entries are not
                        // examined. The collected nodes are still applied, and the processor is
                        // still marked as merged.
                        if (clone != null && !IsCompatible(target, clone, target.eIwaqfFtswQ(), context, entry.m7vyGV3LWM()))
                        {
                            break;
                        }
                    }

                    // Expanded nodes report 456 and are left out of the collected list.
                    if (node.IsExpanded())
                    {
                        context.GetCursor().FindModule().O2unWMou62().h494BMUOpMm(456, entry.m7vyGV3LWM(),
                            Messages.StringTable.XXj41KveaYT(128850), node.GetName(), owner.GetDiagnosticText());
                        continue;
                    }

                    collected.Add(node);
                    continue;
                }

                if (hasInterface || target.IsActive())
                {
                    context.GetCursor().FindModule().O2unWMou62().QtI4BKvky1N(406, entry.m7vyGV3LWM(),
                        Messages.StringTable.XXj41KveaYT(129046), resolved.GetDiagnosticText());
                }

                if (target.IsExpanded() || target.IsSelected())
                {
                    context.GetCursor().FindModule().O2unWMou62().QtI4BKvky1N(450, entry.m7vyGV3LWM(),
                        Messages.StringTable.XXj41KveaYT(129346), resolved.GetDiagnosticText());
                }

                var typeCode = resolved.gnNagUfJ3hF();
                // The listed type codes report 702 and Dynamic reports 1967 with no type name, and
                // all of these are skipped. Any other code falls through to the checks below.
                switch (typeCode)
                {
                    case FieldDescriptor.FieldTypeCode.Object:
                    case FieldDescriptor.FieldTypeCode.ValueType:
                    case FieldDescriptor.FieldTypeCode.Enum:
                    case FieldDescriptor.FieldTypeCode.Delegate:
                    case FieldDescriptor.FieldTypeCode.MulticastDelegate:
                    case FieldDescriptor.FieldTypeCode.Array:
                        context.GetCursor().FindModule().O2unWMou62().QtI4BKvky1N(702, entry.m7vyGV3LWM(),
                            Messages.StringTable.XXj41KveaYT(129518), resolved.GetDiagnosticText());
                        continue;

                    case FieldDescriptor.FieldTypeCode.Dynamic:
                        context.GetCursor().FindModule().O2unWMou62().t754Bqt9pBo(1967, entry.m7vyGV3LWM(),
                            Messages.StringTable.XXj41KveaYT(129606));
                        continue;
                }

                // Reports 701 at the processor's location, not the entry's, and skips the type.
                if (resolved.ln84ak3yTuK() || !resolved.YlP4aRMsmrR())
                {
                    context.GetCursor().FindModule().O2unWMou62().QtI4BKvky1N(701, location,
                        Messages.StringTable.XXj41KveaYT(129688), resolved.GetDiagnosticText());
                    continue;
                }

                // Reports 717, but the type is still added below.
                if (resolved.Cwo0KLkCE7())
                {
                    context.GetCursor().FindModule().O2unWMou62().QtI4BKvky1N(717, entry.m7vyGV3LWM(),
                        Messages.StringTable.XXj41KveaYT(129904), resolved.GetDiagnosticText());
                }

                // Only entries that passed every skipping check above reach this call.
                target.jXoagfuD5O1(resolved);
            }

            // Collected nodes are applied once, as an array, after the loop. If there were no
            // tree-node entries, the call is not made.
            if (collected != null)
            {
                target.oXdzl7RLg2(collected.ToArray());
            }

            // Both flags are set only after a complete walk, so the next call takes the early true
            // return.
            isMerging = false;
            isMerged = true;
            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ReportOrphans(Sinks.DiagnosticSink sink)
        {
            // Null placeholder slots are skipped. For each remaining entry whose Type fails
            // ojL0dB1h9b(), the Type is passed to BbP4BXOnDa0 and then 3024 is reported at the
            // processor's location.
            foreach (var entry in entries)
            {
                if (entry == null)
                {
                    continue;
                }

                if (entry.Type.ojL0dB1h9b())
                {
                    continue;
                }

                sink.BbP4BXOnDa0(entry.Type);
                sink.ltw4BFKZkYI(3024, 1, location, Messages.StringTable.XXj41KveaYT(130062), entry.Type.GetDiagnosticText());
            }
        }
    }
}
