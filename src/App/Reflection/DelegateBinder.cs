/*
 * Resolves a type from this assembly's manifest module by adding a constant to typemdt. It then
 * fills each field of that type with a delegate of that same type. Each delegate is bound to a
 * method resolved from the field's own metadata token plus a constant.
 */
using System;

namespace App.Reflection
{
    class DelegateBinder
    {
        internal delegate void ValueCallback(object o);
        internal static System.Reflection.Module ManifestModule;
        static DelegateBinder()
        {
            ManifestModule = typeof(DelegateBinder).Assembly.ManifestModule;
        }

        internal static void BindDelegatesByToken(int typemdt)
        {
            var tbl = ManifestModule.ResolveType(0x02000000 + typemdt);
            foreach (var i in tbl.GetFields())
            {
                var mtd = (System.Reflection.MethodInfo)ManifestModule.ResolveMethod(i.MetadataToken + 0x06000000);
                // The null target works only for static fields; an instance field returned by
                // GetFields would make SetValue throw.
                i.SetValue(null, (MulticastDelegate)Delegate.CreateDelegate(tbl, mtd));
            }
        }
    }
}
