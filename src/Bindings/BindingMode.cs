/*
 * Which members a member lookup accepts: the kind of member (field, constructor, declared members)
 * and the restrictions on where it is found (declared on the type only, instance members only,
 * overrides, exact signature match).
 */
namespace Bindings
{
    [System.Flags]
    public enum BindingMode
    {
        Default = 0,
        Field = 1,
        Constructor = 2,
        Declared = 4,
        DeclaredOnly = 8,
        InstanceOnly = 16,
        Overrides = 32,
        Exact = 64
    }
}
