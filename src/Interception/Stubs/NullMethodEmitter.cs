/*
 * Placeholder parameter kind that emits nothing, accepts every attribute, and returns its type
 * unchecked.
 */
using System.Reflection.Emit;

namespace Interception.Stubs
{
    internal class NullMethodEmitter : ParameterDeclarations.Argument
    {
        public NullMethodEmitter(Context.SourceLocation location)
            : base(null, null, ParameterDeclarations.Argument.BindingKind.NONE, null, location)
        {
        }

        public override void EmitBody(MethodBuilder method, ConstructorBuilder constructor, int index, AttributeEmission.AttributeRegistry registry)
        {
        }

        public override bool AcceptsAttribute(MemberDeclarations.AttributeSpec attribute)
        {
            return true;
        }

        public override ModelTypes.TypeInfo ResolveMethod(MemberContexts.VisitContext context, int index)
        {
            // No base resolution runs here, so ResolvedType is returned as it already stands.
            return ResolvedType;
        }
    }
}
