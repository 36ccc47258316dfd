/*
 * The node kind for a for loop as the parser assembles it over several reductions: the place it
 * was written, then its initializer, its condition, its iterator and its body as they are reduced.
 * The visitor (App.Visitors.NodeVisitor) has a handler for it. Its checking and emission are not
 * written yet (no file of the first commit holds them): they stop with NotSupportedException where
 * they are met.
 */
using CodeModel;
using DQt3pIdq8jZQtE08W4t;
using LfCKQxlS38jLdna0WE4;
using Visitation2;

namespace ForStatements
{
    public class ForStatement : CodeNode
    {
        private CodeNode initializer;
        private CodeNode body;
        public CallTargets.CallTarget Condition;
        public CodeNode Iterator;

        public ForStatement(Context.SourceLocation location)
        {
            Target = location;
        }

        public void SetInitializer(CodeNode value)
        {
            initializer = value;
        }

        public void SetBody(CodeNode value)
        {
            body = value;
        }

        public CodeNode GetInitializer()
        {
            return initializer;
        }

        public CodeNode GetBody()
        {
            return body;
        }

        protected override bool TryMatch(CanHandleContext matchContext)
        {
            throw new System.NotSupportedException(GetType().FullName);
        }

        protected override void EmitBody(ILWriter writer)
        {
            throw new System.NotSupportedException(GetType().FullName);
        }

        protected override void CopyTo(CloneContext cloneContext, CodeNode target)
        {
            ForStatement copy = (ForStatement)target;
            if (initializer != null)
            {
                copy.initializer = initializer.Clone(cloneContext);
            }
            if (Condition != null)
            {
                copy.Condition = (CallTargets.CallTarget)Condition.Clone(cloneContext);
            }
            if (Iterator != null)
            {
                copy.Iterator = Iterator.Clone(cloneContext);
            }
            if (body != null)
            {
                copy.body = body.Clone(cloneContext);
            }
        }
    }
}
