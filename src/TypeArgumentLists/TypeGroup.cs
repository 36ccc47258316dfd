/*
 * Collects expression nodes as the members of a group and resolves them on demand into a parallel
 * array of TypeInfo held in slots. ResolveMembers keeps a successful result, so later calls return
 * at once. Any failure, or any change in the errorCount read from the context during resolution,
 * discards the array so the next call starts over. FormatMembers joins the member names with
 * commas, and Clone copies the member list by reference.
 */
using System.Collections.Generic;
using System.Text;
using ModelTypes;
using Messages;
using MemberContexts;
using Syntax;

namespace TypeArgumentLists
{
	public partial class TypeGroup
	{
        private List<ExpressionNode> members;

        /// <summary>
        /// Null until a resolution succeeds; once it is set, ResolveMembers does no further work.
        /// </summary>
        private TypeInfo[] slots;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Add(ExpressionNode type)
        {
            members.Add(type);
        }

        /// <summary>
        /// Setting this directly also marks the group as resolved, because ResolveMembers only
        /// checks it for non-null.
        /// </summary>
        public TypeInfo[] Slots
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return slots;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                slots = value;
            }
        }

        public int Count
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return members.Count;
            }
        }

        public virtual bool IsStrict
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return false;
            }
        }

        public List<ExpressionNode> Members
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return members;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string FormatMembers()
        {
            // A null member adds no text but keeps its comma, so members A, null, C give "A,,C".
            StringBuilder text = new StringBuilder();
            for (int i = 0; i < Count; i++)
            {
                ExpressionNode member = members[i];
                if (member != null)
                {
                    text.Append(member.GetName());
                }
                if (i + 1 < Count)
                {
                    text.Append(',');
                }
            }
            return text.ToString();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual bool ResolveMembers(VisitContext context, bool quiet)
        {
            // Members added later through Add get no slot until the array is cleared.
            if (slots != null)
            {
                return true;
            }
            int count = members.Count;
            bool result = true;
            slots = new TypeInfo[count];
            // This value is read before the loop and compared after it, so any change to it during
            // member resolution discards the slots even when every member produced a type.
            int errorCount = context.GetCursor().FindModule().O2unWMou62().Qia4B8Hr96Y();
            for (int num = 0; num < count; num++)
            {
                TypeInfo resolved = members[num].Resolve(context, false);
                if (resolved == null)
                {
                    result = false;
                    // The loop goes on, so every member is checked and all problems are reported
                    // in one pass.
                    continue;
                }
                slots[num] = resolved;
                if (resolved.Cwo0KLkCE7())
                {
                    context.GetCursor().FindModule().O2unWMou62().QtI4BKvky1N(718, members[num].m7vyGV3LWM(), StringTable.XXj41KveaYT(130812), resolved.GetName());
                    result = false;
                }
                // Both checks run, so a single member can yield both message 718 and message 306.
                if (resolved.phl4aLGA6Do() || resolved.IsVoid() || resolved.YsL4afBaQvT())
                {
                    context.GetCursor().FindModule().O2unWMou62().QtI4BKvky1N(306, members[num].m7vyGV3LWM(), StringTable.XXj41KveaYT(130930), resolved.GetName());
                    result = false;
                }
            }
            if (!result || errorCount != context.GetCursor().FindModule().O2unWMou62().Qia4B8Hr96Y())
            {
                // If result is true but the count changed, the method still returns true while
                // slots stays null, so callers must check Slots before using it.
                slots = null;
            }
            return result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public TypeGroup Clone()
        {
            // The clone shares the same member nodes, but calling Add on the clone does not change
            // this group's list.
            TypeGroup result = new TypeGroup(new ExpressionNode[0]);
            foreach (ExpressionNode member in members)
            {
                result.members.Add(member);
            }
            return result;
        }
    }
}
