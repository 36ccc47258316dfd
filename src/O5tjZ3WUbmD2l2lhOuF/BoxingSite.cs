/*
 * A value that can be emitted either as a value or through its address (a temporary, a generic
 * parameter reference, a wrapped expression): EmitWithTarget with EmitFlags.Address pushes the
 * address, otherwise the value.
 */
using DQt3pIdq8jZQtE08W4t;
using JsGdx7KuSjImLkxCiUQ;

namespace O5tjZ3WUbmD2l2lhOuF
{
    public interface BoxingSite
    {
        void EmitWithTarget(ILWriter writer, EmitFlags flags);
    }
}
