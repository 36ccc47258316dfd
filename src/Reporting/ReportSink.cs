/*
 * The generated type kind the visitor (App.Visitors.NodeVisitor) walks member by member: a class
 * as the parser declares it (its container, name, modifiers and attributes), with the behaviour
 * of a declared type that ProxyTypeBase gives; the REPL's wrapper class is one too.
 */
namespace Reporting
{
    public class ReportSink : global::Emit.Generated.ProxyTypeBase
    {
        public ReportSink(ApJBE7dUI6rwduyLZNQ.ArrayType owner, eDFXroMjh9sgJBrG4ao.CacheOptions name, ModifierFlags.ModifierFlags modifiers, ItemRegistry.ItemCollection attributes)
            : base(owner, modifiers, name, attributes)
        {
        }

        public override System.AttributeTargets GetAttributeTargets()
        {
            return System.AttributeTargets.Class;
        }
    }
}
