/*
 * The node kind for a foreach loop with its binding, as the parser builds it: the type written for
 * the variable, the variable's binding, the collection, the body, the block the loop opened and
 * the place it was written (the error forms leave the parts the parser could not read null). The
 * visitor (App.Visitors.NodeVisitor) has a handler for it. Its checking and emission are not
 * written yet (no file of the first commit holds them): they stop with NotSupportedException where
 * they are met.
 */
using CodeModel;
using DQt3pIdq8jZQtE08W4t;
using LfCKQxlS38jLdna0WE4;
using Visitation2;

namespace CallSites
{
    public class CallSite : CodeNode
    {
        private Trees2.Expression2 variableType;
        private readonly BindingNodes.BindingNode variable;
        private Trees2.Expression2 collection;
        private CodeNode body;
        private readonly App.Tree.LayoutNode block;

        public CallSite(Trees2.Expression2 variableType, BindingNodes.BindingNode variable, Trees2.Expression2 collection, CodeNode body, App.Tree.LayoutNode block, Context.SourceLocation location)
        {
            this.variableType = variableType;
            this.variable = variable;
            this.collection = collection;
            this.body = body;
            this.block = block;
            Target = location;
        }

        public Trees2.Expression2 GetVariableType()
        {
            return variableType;
        }

        public BindingNodes.BindingNode GetVariable()
        {
            return variable;
        }

        public Trees2.Expression2 GetCollection()
        {
            return collection;
        }

        public CodeNode GetBody()
        {
            return body;
        }

        public App.Tree.LayoutNode GetBlock()
        {
            return block;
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
            CallSite copy = (CallSite)target;
            if (variableType != null)
            {
                copy.variableType = variableType.Clone(cloneContext);
            }
            if (collection != null)
            {
                copy.collection = collection.Clone(cloneContext);
            }
            if (body != null)
            {
                copy.body = body.Clone(cloneContext);
            }
        }
    }
}
