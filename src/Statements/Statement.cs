/*
 * Base of assignments, which also stand as statements: a target that receives a value and the
 * source expression that gives it. The target must be something that can be assigned, and the
 * assignment has the type of the target.
 */
using System;
using System.Reflection.Emit;
using Context;
using Data.Options;
using ILWriting;
using ExpressionModel;

namespace Statements
{
    public abstract class Statement : StatementExpressions.BaseHandler
    {
        /// <summary>
        /// What is assigned to.
        /// </summary>
        protected Expression2 Component;

        /// <summary>
        /// The value that is assigned.
        /// </summary>
        protected Expression2 Inner;

        protected Statement(Expression2 target, Expression2 source, SourceLocation location)
        {
            Component = target;
            Inner = source;
            this.location = location;
        }

        /// <summary>
        /// The source is resolved first, then the target as the receiver of that value; the
        /// assignment takes the target's type, and a source of another type is converted to it
        /// (a failed conversion has been reported and fails the assignment). This is the last step
        /// of the resolve chain, so subclasses that set up Component or Inner in an earlier step
        /// (ScopedWrapper in Prepare) and call the base reach it.
        /// </summary>
        protected override Expression2 ReplaceSymbol(OptionSet options)
        {
            Expression2 source = Inner.Resolve(options);
            if (source == null)
                return null;
            Inner = source;

            // Compiler temporaries are assignable as they are; anything else is resolved as the
            // receiver of the value.
            Expression2 target = Component is Binding.Binder || Component is App.Nodes.TraversalNode
                ? Component
                : Component.Assign(options, source);
            if (target == null)
                return null;
            Component = target;

            Type = target.Type;
            State = EmitState.Value;
            if (!ReferenceEquals(target.Type, source.Type))
            {
                Expression2 converted = BindingSupport.ExpressionBuilder.Convert(options, source, target.Type, source.GetLocation());
                if (converted == null)
                    return null;
                Inner = converted;
            }
            return this;
        }

        /// <summary>
        /// Stores the value and leaves a copy of it on the stack.
        /// </summary>
        public override void Emit(ILWriter writer)
        {
            EmitAssignment(writer, true);
        }

        /// <summary>
        /// Stores the value and leaves nothing on the stack.
        /// </summary>
        public override void EmitStatement(ILWriter writer)
        {
            ExecuteScoped(writer);
        }

        /// <summary>
        /// The statement form itself: stores the value, leaving nothing (ScopedWrapper wraps it
        /// in the Scoped emit flag).
        /// </summary>
        public override void ExecuteScoped(ILWriter writer)
        {
            EmitAssignment(writer, false);
        }

        /// <summary>
        /// A compound assignment (x op= y) reads its target within the source: the target keeps
        /// what it evaluated for the store (instance, indexes) so that the read does not evaluate
        /// it again.
        /// </summary>
        protected virtual bool IsCompound()
        {
            return false;
        }

        /// <summary>
        /// The target stores the source: a field, a property, a hoisted temporary, an array
        /// element, an indexer, a local temporary, or any other target through its Assign (the
        /// discard pops the value).
        /// </summary>
        protected void EmitAssignment(ILWriter writer, bool leaveCopy)
        {
            Components.ComponentBase field = Component as Components.ComponentBase;
            if (field != null)
            {
                field.EmitAccess(writer, Inner, leaveCopy, IsCompound());
                return;
            }
            PropertyBinding.PropertyAccessor property = Component as PropertyBinding.PropertyAccessor;
            if (property != null)
            {
                property.EmitAccess(writer, Inner, leaveCopy, IsCompound());
                return;
            }
            App.Nodes.TraversalNode hoisted = Component as App.Nodes.TraversalNode;
            if (hoisted != null)
            {
                hoisted.EmitAssign(writer, Inner, leaveCopy, IsCompound());
                return;
            }
            App.Lookup.Continuation element = Component as App.Lookup.Continuation;
            if (element != null)
            {
                element.EmitAssign(writer, Inner, leaveCopy, IsCompound());
                return;
            }
            App.Lookup.Enumerator2 indexer = Component as App.Lookup.Enumerator2;
            if (indexer != null)
            {
                indexer.EmitAssign(writer, Inner, leaveCopy, IsCompound());
                return;
            }
            Binding.Binder temporary = Component as Binding.Binder;
            if (temporary != null)
            {
                Inner.Emit(writer);
                if (leaveCopy)
                    writer.Emit(OpCodes.Dup);
                temporary.Store(writer);
                return;
            }
            // Any other target (the discard) stores the value through its own Assign.
            Inner.Emit(writer);
            if (leaveCopy)
                writer.Emit(OpCodes.Dup);
            Component.Assign(writer);
        }
    }
}
