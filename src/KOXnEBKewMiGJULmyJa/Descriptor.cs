/*
 * One further declarator of a field declaration that names several fields at once: its name
 * (with the place it stands) and the expression that initialises it. The declaration keeps them
 * in a list and defines a sibling field for each.
 */
namespace KOXnEBKewMiGJULmyJa
{
    public class Descriptor
    {
        private readonly e3qSG4MMuHUi5heuXuq.SourceSpan name;
        private readonly Syntax.ExpressionNode initializer;

        public Descriptor(e3qSG4MMuHUi5heuXuq.SourceSpan name, Syntax.ExpressionNode initializer)
        {
            this.name = name;
            this.initializer = initializer;
        }

        /// <summary>
        /// The declarator's name and location.
        /// </summary>
        public e3qSG4MMuHUi5heuXuq.SourceSpan GetName()
        {
            return name;
        }

        /// <summary>
        /// The initialiser expression.
        /// </summary>
        public Syntax.ExpressionNode GetInitializer()
        {
            return initializer;
        }
    }
}
