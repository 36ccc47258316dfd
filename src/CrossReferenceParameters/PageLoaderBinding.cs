/*
 * Keeps the page that its Loader expression resolves to, so it can be read later through GetPage.
 */
using ModelTypes;
using Syntax;
using MemberContexts;
using ParameterDeclarations;

namespace CrossReferenceParameters
{
    internal class PageLoaderBinding
    {
        public readonly Argument.BindingKind Token;

        public ExpressionNode Loader;

        private TypeInfo page;

        public TypeInfo GetPage() => this.page;

        public PageLoaderBinding(ExpressionNode loader)
        {
            this.Loader = loader;
        }

        /// <summary>
        /// Each call re-resolves with false and replaces the earlier page; before any call, GetPage
        /// returns null.
        /// </summary>
        public void SetSource(VisitContext context)
            => this.page = this.Loader.Resolve(context, false);
    }
}
