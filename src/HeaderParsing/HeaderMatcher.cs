/*
 * Resolves a composite type written as a group of element types with optional names, and checks
 * those names. Resolve picks a type by element count from the current scope's parameters and
 * resolves it against the group through NodeMatcher. It then runs ValidateNames, which reports
 * each bad name and replaces it with null in the shared names list. The result is wrapped by
 * HeaderValueSet.Create only when at least one name survives and resolution succeeded, so later
 * lookups see only valid names.
 */
namespace HeaderParsing
{
    using TypeArgumentLists;
    using Context;
    using ModelTypes;
    using ExpressionModel;
    using HeaderValues;
    using Messages;
    using MemberContexts;
    using System.Runtime.CompilerServices;
    using Typing;
    using SCG = System.Collections.Generic;
    using SG = System.Globalization;
    using ST = System.Text;

    internal class HeaderMatcher : TypedNode {
        private TypeGroup group;
        /// <summary>
        /// One entry per slot of group, with the same indexes; null means the slot is unnamed.
        /// ValidateNames overwrites rejected entries with null, so this list changes during
        /// Resolve.
        /// </summary>
        private SCG.List<string> names;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HeaderMatcher(TypeGroup group, SCG.List<string> names, SourceLocation location) {
            this.group = group;
            this.names = names;
            this.Location = location;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override TypeInfo Resolve(VisitContext context, bool force = false) {
            int count = this.group.GetCount();
            // Groups of more than seven elements throw here, before any state is changed.
            if (count > 7) {
                throw new System.NotImplementedException(StringTable.Get(196180));
            }
            // State is set to resolved before the lookups below, so it stays resolved even when
            // null is returned.
            this.State = EmitState.Resolved;
            // The scope parameter at position count - 1 supplies the type for a group of count
            // elements: for three elements it reads Parameters[2].
            TypeInfo elementType = context.GetCursor().CurrentScope().Parameters[count - 1].GetTypeInfo();
            if (elementType == null) {
                return null;
            }
            GenericTypeExpressions.NodeMatcher matcher = new GenericTypeExpressions.NodeMatcher(elementType, this.group, this.Location);
            this.ResolvedType = matcher.Resolve(context, false);
            // Names are validated only when present, and validation runs and reports its
            // diagnostics before the resolved type is checked for null. The unnamed type is
            // returned when no name survives.
            if (this.names == null || !this.ValidateNames(context) || this.ResolvedType == null) {
                return this.ResolvedType;
            }
            this.ResolvedType = HeaderValueSet.Create(context.GetCursor(), this.ResolvedType, this.names);
            return this.ResolvedType;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ValidateNames(VisitContext context) {
            // first holds the index of the first name that passed the reserved and positional
            // checks; the duplicate search starts from there.
            int first = -1;
            for (int index = 0; index < this.names.Count; index++) {
                string name = this.names[index];
                // Unnamed slots are skipped and never count as duplicates.
                if (name == null) {
                    continue;
                }
                if (IsReservedName(name)) {
                    context.GetCursor().GetEnvironment()
                     .GetDiagnostics().ReportError(
                        8126,
                        this.Location,
                        StringTable.Get(196204),
                        name);
                    // Nulling the entry keeps the rejected name out of the duplicate search and
                    // out of the wrapped type.
                    this.names[index] = null;
                    continue;
                }
                // A name that begins with the item-name prefix that GetItemName also builds must
                // match its own position. At index 0 the prefix plus 1 passes and the prefix plus
                // 2 is rejected. A suffix that does not parse as an unsigned number is treated as
                // an ordinary name.
                if (name.StartsWith(
                    StringTable.Get(25798),
                    System.StringComparison.Ordinal)
                ) {
                    string suffix = name.Substring(4);
                    uint number;
                    if (uint.TryParse(suffix,
                        SG.NumberStyles.Integer,
                        SG.CultureInfo.InvariantCulture,
                        out number) &&
                        number != index + 1
                    ) {
                        context.GetCursor().GetEnvironment()
                         .GetDiagnostics().ReportErrorDetail(
                            8125,
                            this.Location,
                            StringTable.Get(196288),
                            name,
                            suffix);
                        this.names[index] = null;
                        continue;
                    }
                }
                if (first < 0) {
                    first = index;
                    continue;
                }
                // Compares the name with every earlier slot from first on; rejected or unnamed
                // slots hold null and never match. For names a, null, a the third slot is reported
                // and cleared, and the first is kept.
                for (int other = first; other < index; other++) {
                    if (name == this.names[other]) {
                        context.GetCursor().GetEnvironment()
                         .GetDiagnostics().ReportError(
                            8127,
                            this.Location,
                            StringTable.Get(196414),
                            name);
                        this.names[index] = null;
                        break;
                    }
                }
            }
            // True when at least one name passed the reserved and positional checks, even if later
            // copies were dropped as duplicates.
            return first >= 0;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool IsReservedName(string name) {
            // Ordinal, case-sensitive comparison against six fixed names from the string table.
            return name == StringTable.Get(196504)
                || name == StringTable.Get(196526)
                || name == StringTable.Get(6564)
                || name == StringTable.Get(6720)
                || name == StringTable.Get(196552)
                || name == StringTable.Get(6580);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ToString3() {
            // Builds a text form slot by slot: each slot's own text, then the separator and the
            // name when the slot is named.
            ST.StringBuilder builder = new ST.StringBuilder();
            for (int index = 0; index < this.group.GetCount(); index++) {
                builder.Append(
                    this.group.Slots[index]
                     .ToString3()
                );
                if (this.names != null && this.names[index] != null) {
                    builder.Append(StringTable.Get(514));
                    builder.Append(this.names[index]);
                }
                if (index != this.group.GetCount() - 1) {
                    builder.Append(StringTable.Get(40330));
                }
            }
            return builder.ToString();
        }
    }
}
