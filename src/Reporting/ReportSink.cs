/*
 * The generated type kind the visitor (App.Visitors.NodeVisitor) walks member by member: a class
 * as the parser declares it (its container, name, modifiers and attributes), with the behaviour
 * of a declared type that ProxyTypeBase gives; the REPL's wrapper class is one too. A class that
 * names no base class derives from object, and one without an instance constructor makes a
 * default one.
 */
namespace Reporting
{
    public class ReportSink : CilModel.MethodDefinition
    {
        public ReportSink(ApJBE7dUI6rwduyLZNQ.ArrayType owner, eDFXroMjh9sgJBrG4ao.CacheOptions name, ModifierFlags.ModifierFlags modifiers, ItemRegistry.ItemCollection attributes)
            : base(owner, modifiers, name, attributes)
        {
        }

        public override System.AttributeTargets GetAttributeTargets()
        {
            return System.AttributeTargets.Class;
        }

        protected override Descriptors2.TypeInfo[] GetInterfaces(out Syntax.ExpressionNode baseClass)
        {
            Descriptors2.TypeInfo[] interfaces = base.GetInterfaces(out baseClass);
            if (baseClass == null)
            {
                Owner = GetModule().GetBuiltinTypes().Object;
            }
            return interfaces;
        }

        protected override bool CanEmitMembers()
        {
            // Made before the members are defined, so it is defined with them; a static class
            // has no instance constructor.
            if (generatedConstructor == null && (GetModifiers() & ModifierFlags.ModifierFlags.STATIC) == 0 && !HasInstanceConstructor())
            {
                generatedConstructor = DefineDefaultConstructor(false);
            }
            return base.CanEmitMembers();
        }

        private bool HasInstanceConstructor()
        {
            foreach (MemberModel.CacheBackend member in GetMembers())
            {
                AttributeModel.BindingOptions constructor = member as AttributeModel.BindingOptions;
                if (constructor != null && !constructor.IsStatic())
                {
                    return true;
                }
            }
            return false;
        }
    }
}
