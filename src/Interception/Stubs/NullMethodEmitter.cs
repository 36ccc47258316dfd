/*
 * Placeholder parameter kind that emits nothing, accepts every attribute, and returns its type
 * unchecked.
 */
using System.Reflection.Emit;

namespace Interception.Stubs
{
    internal class NullMethodEmitter : yQSiTq12uwquu6rRWQX.Argument
    {
        public NullMethodEmitter(Context.SourceLocation location)
            : base(null, null, yQSiTq12uwquu6rRWQX.Argument.BindingKind.NONE, null, location)
        {
        }

        public override void EmitBody(MethodBuilder method, ConstructorBuilder constructor, int index, AttributeEmission.AttributeRegistry registry)
        {
        }

        public override bool AcceptsAttribute(agZypmd0NLwhnKu75fo.AttributeSpec attribute)
        {
            return true;
        }

        public override Descriptors2.TypeInfo ResolveMethod(Reflection2.VisitContext context, int index)
        {
            // No base resolution runs here, so ResolvedType is returned as it already stands.
            return ResolvedType;
        }
    }
}
