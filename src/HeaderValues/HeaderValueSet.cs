/*
 * Wraps an already constructed composite type together with its element names, so elements can be
 * reached by name while all type behaviour comes from the wrapped type. Names are positional:
 * entry i names the item that GetItemName(i) spells. FindChild turns a name into that item field
 * and binds it on the wrapped type. AreEquivalent and AreNamesEqual compare two signatures or two
 * types only by their names, and treat a plain type and a named one as different.
 */
namespace HeaderValues
{
    using Bindings;
    using Context;
    using MemberFilters;
    using MemberTables;
    using ModelTypes;
    using Messages;
    using MemberContexts;
    using ModelMembers;
    using System.Runtime.CompilerServices;
    using TypeResolution;
    using SCG = System.Collections.Generic;
    using SG = System.Globalization;

    internal partial class HeaderValueSet : TypeInfo {
        /// <summary>
        /// Children, ElementType, Members and the display text all come from this wrapped type; the
        /// names add nothing to them.
        /// </summary>
        private ConstructedType baseType;
        private SCG.IList<string> names;
        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public SCG.IList<string> Names() {
            return this.names;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public override TypeInfo[] Children() {
            return this.baseType.GetTypeArguments();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Dispose(bool disposing) {
            // Copies the wrapped type's member list into Members.
            this.Members = this.baseType.GetMembers();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override System.Type ToSystemType() {
            return this.baseType.GetRuntimeType();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ArrayNode FindChild(VisitContext context,
            string name,
            SourceLocation location) {
            // Linear, case-sensitive search in which the first slot carrying the name decides the
            // result. A name that matches no slot yields null with no diagnostic. For names null,
            // b and the name b, slot 1 maps to GetItemName(1), which is the prefix followed by 2.
            for (int index = 0; index < this.names.Count; index++) {
                string candidate = this.names[index];
                if (candidate == null || candidate != name) {
                    continue;
                }
                string itemName = GetItemName(index);
                ArrayNode node = BindingContext.Bind(
                    this.baseType,
                    FieldAccess.Field(
                        itemName,
                        null
                    ),
                    BindingMode.Field
                );
                if (node != null) {
                    return node;
                }
                // A name that matches but cannot be bound as a field of the wrapped type is
                // reported with diagnostic 8128, naming the item and the wrapped type.
                context.GetCursor().GetEnvironment()
                 .GetDiagnostics().ReportErrorDetail(
                    8128,
                    location,
                    StringTable.Get(196564),
                    itemName,
                    this.baseType.ToDisplayString());
                return null;
            }
            return null;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ToString2() {
            // The text leaves out the element names.
            return this.baseType.ToDisplayString();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string ToText() {
            return baseType.ToDisplayString();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static HeaderValueSet Create(object compiler,
            object type,
            SCG.IList<string> names) {
            // The type must be a ConstructedType, or the cast throws.
            return new HeaderValueSet((ConstructedType)type,
                names);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetItemName(int index) {
            // Positions are 1-based and culture-invariant: index 0 gives the prefix followed by 1,
            // the form that ValidateNames accepts only at that position.
            return StringTable.Get(
                25798
            ) +
                (index + 1).ToString(SG.CultureInfo.InvariantCulture);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool AreEquivalent(object first,
            object second) {
            // Both arguments must implement IAttributeSource. The loop runs over the second
            // signature's parameter count and stops at the first parameter whose names differ.
            TypeInfo[] secondTypes = ((IAttributeSource)second).GetContext().GetParameterTypes();
            TypeInfo[] firstTypes = ((IAttributeSource)first).GetContext().GetParameterTypes();
            for (int index = 0; index < ((IAttributeSource)second).GetContext().GetParameterCount(); index++) {
                if (!AreNamesEqual(firstTypes[index],
                    secondTypes[index])) {
                    return false;
                }
            }
            return true;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool AreNamesEqual(object first,
            object second) {
            HeaderValueSet right = second as HeaderValueSet;
            HeaderValueSet left = first as HeaderValueSet;
            // Two unnamed types are equal by name, and an unnamed type against a named one is
            // unequal, before any list is read.
            if (right == null && left == null) {
                return true;
            }
            if (right == null || left == null) {
                return false;
            }
            SCG.IList<string> rightNames = right.names;
            SCG.IList<string> leftNames = left.names;
            // Entries compare by ordinal string equality over the second list's length, so null
            // matches only null. The lists a, null and a, null are equal; a, null and a, b are
            // not.
            for (int index = 0; index < rightNames.Count; index++) {
                if (rightNames[index] != leftNames[index]) {
                    return false;
                }
            }
            return true;
        }
    }
}
