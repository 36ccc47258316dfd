/*
 * One further declarator of a field declaration that names several fields at once: its name
 * (with the place it stands) and the expression that initialises it. The declaration keeps them
 * in a list and defines a sibling field for each.
 */
namespace KOXnEBKewMiGJULmyJa
{
    public class Descriptor
    {
        private readonly LocatedNames.SourceSpan name;
        private readonly Syntax.ExpressionNode initializer;

        public Descriptor(LocatedNames.SourceSpan name, Syntax.ExpressionNode initializer)
        {
            this.name = name;
            this.initializer = initializer;
        }

        /// <summary>
        /// The declarator's name and location.
        /// </summary>
        public LocatedNames.SourceSpan GetName()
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
