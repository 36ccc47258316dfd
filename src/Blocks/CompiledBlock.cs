/*
 * The element list of an array initializer: the expressions between the braces, in order, with the
 * location of the opening brace. An array creation takes its length and element values from it.
 */
using System.Collections.Generic;
using Context;
using ExpressionModel;

namespace Blocks
{
    public class CompiledBlock : Expression2
    {
        private readonly List<Expression2> elements;

        public CompiledBlock(int capacity, SourceLocation location)
        {
            elements = new List<Expression2>(capacity);
            this.location = location;
        }

        public CompiledBlock(List<Expression2> elements, SourceLocation location)
        {
            this.elements = elements;
            this.location = location;
        }

        public void Add(Expression2 element)
        {
            elements.Add(element);
        }

        public int Count
        {
            get { return elements.Count; }
        }

        public Expression2 this[int index]
        {
            get { return elements[index]; }
            set { elements[index] = value; }
        }

        private App.Traversal.BindingGroup declaration;

        /// <summary>
        /// The variable declaration the initializer is written in (null outside one).
        /// </summary>
        public void Attach(App.Traversal.BindingGroup declaration)
        {
            this.declaration = declaration;
        }

        public App.Traversal.BindingGroup GetDeclaration()
        {
            return declaration;
        }
    }
}
