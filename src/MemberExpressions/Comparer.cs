/*
 * A member node: an expression standing for a named member (a property-like value reader) that
 * is read through Materialize, written through Write and registered with a type group under its
 * Caption and Identifier. Prepare and Attach set it up for one option set before it is
 * materialized; the binder its targets share is set from outside (member initializers).
 */
using Data.Options;
using ModelTypes;
using ILWriting;
using ExpressionModel;

namespace MemberExpressions
{
    public abstract class Comparer : Expression2
    {
        /// <summary>
        /// Where the member is bound; new nodes built from this one keep it.
        /// </summary>
        protected Context.SourceLocation Binding;

        /// <summary>
        /// The temporary all targets of one initializer share.
        /// </summary>
        public global::Binding.Binder Binder;

        private OptionSet prepared;
        private object attached;
        private bool referenced;

        public abstract string Caption();

        public abstract bool CanWrite();

        public abstract bool CanRead();

        protected abstract TypeInfo GetSourceInfo();

        public abstract Expression2 Read(OptionSet a);

        protected abstract Expression2 Materialize(OptionSet a);

        public abstract void Write(ILWriter a);

        public abstract string Identifier();

        /// <summary>
        /// How the member is named in messages.
        /// </summary>
        public virtual string GetLookupKey()
        {
            return Identifier();
        }

        public abstract void SetState(OptionSet a, StateValue b);

        public abstract void Register(OptionSet a, TypeArgumentLists.TypeGroup b);

        /// <summary>
        /// Records the option set the node is materialized with.
        /// </summary>
        public void Prepare(OptionSet a, Expression2 b)
        {
            prepared = a;
        }

        /// <summary>
        /// Attaches the object that backs the node (its value holder) for the prepared options.
        /// </summary>
        public void Attach<T>(OptionSet a, T b)
        {
            prepared = a;
            attached = b;
        }

        /// <summary>
        /// Completes the member for the options it is used with: instance is the expression
        /// written before the member (a type name for a static access), null for a simple name;
        /// original is the node it was named by. An instance member reached through a type name
        /// needs an object (120: null); a static member reached through a value is reported (176)
        /// and stays static. Subclasses keep a value instance of an instance member as their target.
        /// </summary>
        public virtual Comparer Finish(OptionSet a, Expression2 instance, Expression2 original)
        {
            Prepare(a, instance);
            if (instance is Typing.TypedNode)
            {
                if (!CanRead())
                {
                    a.GetSiblingCursor().Error(120, original == null ? location : original.GetLocation(), "{0}", GetLookupKey());
                    return null;
                }
            }
            else if (instance != null && CanRead())
            {
                a.GetSiblingCursor().Error(176, original == null ? location : original.GetLocation(), "{0}", GetLookupKey());
            }
            return this;
        }

        /// <summary>
        /// Whether Finish keeps instance as the member's target: a value written before an
        /// instance member.
        /// </summary>
        protected bool TakesInstance(Expression2 instance)
        {
            return instance != null && !(instance is Typing.TypedNode) && !CanRead();
        }

        /// <summary>
        /// Marks the member as referenced by name from expression b (a name resolved only for
        /// its text still counts as a use).
        /// </summary>
        public void MarkReferencedByName(OptionSet a, Expression2 b)
        {
            referenced = true;
        }

        public bool IsReferenced()
        {
            return referenced;
        }

        /// <summary>
        /// Whether member b answers the type description c: a member of type c, or any member
        /// when c is null.
        /// </summary>
        public static bool jjRfRfnHsU<T>(OptionSet a, T b, TypeInfo c)
        {
            if (c == null)
            {
                return true;
            }
            ModelMembers.ArrayNode member = (object)b as ModelMembers.ArrayNode;
            return member != null && ReferenceEquals(member.GetDeclaringType(), c);
        }
    }
}
