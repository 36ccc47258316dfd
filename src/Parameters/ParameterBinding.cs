/*
 * The node kind for a statement that binds one variable for the body it guards, as the parser
 * builds it: the declaration (BindingKind, a declaration of one variable that checks and emits as
 * App.Traversal.BindingGroup), the body and the place it was written. The visitor
 * (App.Visitors.NodeVisitor) has a handler for it. Its own checking and emission are not written
 * yet (no file of the first commit holds them): they stop with NotSupportedException where they
 * are met.
 */
using CodeModel;
using DQt3pIdq8jZQtE08W4t;
using LfCKQxlS38jLdna0WE4;
using Visitation2;

namespace Parameters
{
    public class ParameterBinding : CodeNode
    {
        public class BindingKind : App.Traversal.BindingGroup
        {
            public BindingKind(Syntax.ExpressionNode type, BindingNodes.BindingNode target) : base(type, target)
            {
            }
        }

        private BindingKind declaration;
        private CodeNode body;

        public ParameterBinding(BindingKind declaration, CodeNode body, Context.SourceLocation location)
        {
            this.declaration = declaration;
            this.body = body;
            Target = location;
        }

        public BindingKind GetDeclaration()
        {
            return declaration;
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
            ParameterBinding copy = (ParameterBinding)target;
            copy.declaration = (BindingKind)declaration.Clone(cloneContext);
            if (body != null)
            {
                copy.body = body.Clone(cloneContext);
            }
        }
    }
}
