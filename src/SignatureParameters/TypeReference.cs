/*
 * A parameter of a signature as the signature sees it: its name, its ref/out/params kind and
 * flags. Source arguments (Argument) and compiler-made ones (ArgumentInfo) implement it.
 */
namespace SignatureParameters
{
    public interface TypeReference
    {
        string GetName();

        ParameterDeclarations.Argument.BindingKind GetModifiers();

        ParameterDeclarations.Argument.BindingKind GetBindingKind();

        ParameterDeclarations.Argument.BindingKind y09agIGNjhf();

        ParameterDeclarations.Argument.BindingKind GetFlags();
    }
}
