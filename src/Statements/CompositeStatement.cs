/*
 * Groups child nodes in insertion order and forwards each compile phase to them in that order:
 * checking, emitting, matching, rewriting, cloning and visiting. The group's own results come from
 * fixed values or from the last child, not from combining what the children return.
 */
using Visitation;
using Reachability;
using TreeCloning;
using ILWriting;
using System;
using System.Collections.Generic;
using CodeModel;
using FlowAnalysis;
using App.Visitors;
namespace Statements
{
    public class CompositeStatement : CodeNode
    {
        private List<CodeNode> _statements;

        public IList<CodeNode> GetStatements() => _statements;

        public void Add(CodeNode statement)
        {
            _statements.Add(statement);
        }

        /// <summary>
        /// Every child is checked for its side effects on the context, but their answers are
        /// discarded, so the group always reports true.
        /// </summary>
        public override bool CanApply(EmitContext context)
        {
            foreach (CodeNode statement in _statements)
            {
                statement.CanApply(context);
            }
            return true;
        }

        protected override void EmitBody(ILWriter writer)
        {
            foreach (CodeNode statement in _statements)
            {
                statement.Generate(writer);
            }
        }

        /// <summary>
        /// Children are matched for their effects on the context only, and the group itself never
        /// claims a match.
        /// </summary>
        protected override bool TryMatch(CanHandleContext context)
        {
            foreach (CodeNode statement in _statements)
            {
                statement.Match(context);
            }
            return false;
        }

        /// <summary>
        /// Each child receives the original var, not the previous child's result, and only the last
        /// child's result is returned; with no children the input var comes back unchanged.
        /// </summary>
        public override ExpressionNode Transform(ExpressionNode var)
        {
            ExpressionNode lastVar = default;

            base.Transform(var);
            lastVar = var;
            foreach (CodeNode statement in _statements)
            {
                lastVar = statement.Transform(var);
            }

            return lastVar;
        }

        /// <summary>
        /// A fresh list is given to the clone so it never shares child storage with the source, and
        /// each child is cloned through the same context.
        /// </summary>
        protected override void CopyTo(CloneContext context, CodeNode target)
        {
            CompositeStatement compound = (CompositeStatement)target;
            var list = new List<CodeNode>(_statements.Count);

            compound._statements = list;

            foreach (CodeNode statement in _statements)
            {
                list.Add(statement.Clone(context));
            }
        }

        public override object Accept(NodeVisitor visitor)
        {
            return visitor.Visit(this);
        }

        /// <summary>
        /// Two statements that stand as one, in their order.
        /// </summary>
        public CompositeStatement(CodeNode first, CodeNode second)
        {
            _statements = new List<CodeNode>();
            _statements.Add(first);
            _statements.Add(second);
            Target = first.Target;
        }
    }
}
