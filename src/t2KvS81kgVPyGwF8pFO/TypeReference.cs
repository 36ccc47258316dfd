/*
 * A parameter of a signature as the signature sees it: its name, its ref/out/params kind and
 * flags. Source arguments (Argument) and compiler-made ones (ArgumentInfo) implement it.
 */
namespace t2KvS81kgVPyGwF8pFO
{
    public interface TypeReference
    {
        string GetName();

        yQSiTq12uwquu6rRWQX.Argument.BindingKind GetModifiers();

        yQSiTq12uwquu6rRWQX.Argument.BindingKind GetBindingKind();

        yQSiTq12uwquu6rRWQX.Argument.BindingKind y09agIGNjhf();

        yQSiTq12uwquu6rRWQX.Argument.BindingKind GetFlags();
    }
}
