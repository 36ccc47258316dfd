/*
 * Holds a named binding made of a name, a source expression and a source location kept in the kind
 * field. The name and kind can be set only from inside the class, while the source can be replaced
 * from outside it.
 */
namespace TupleLiteralElements
{
    using Context;
    using TreeCloning;
    using System.Runtime.CompilerServices;
    using ExpressionModel;

    public partial class Binding4 {
        private string name;
        private Expression2 source;
        private SourceLocation kind;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Binding4 Rebind(CloneContext context) {
            return new Binding4(
                Name(),
                Source().Clone(context),
                Kind()
               );
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public string Name() {
            return this.name;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        private void SetName(string value) {
            this.name = value;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public Expression2 Source() {
            return this.source;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public void SetSource(Expression2 value) {
            this.source = value;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public SourceLocation Kind() {
            return this.kind;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        private void SetKind(SourceLocation value) {
            this.kind = value;
        }

        public Expression2 GetValue() {
            return Source();
        }
    }
}
