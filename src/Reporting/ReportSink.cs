/*
 * The generated type kind the visitor (App.Visitors.NodeVisitor) walks member by member: a class
 * as the parser declares it (its container, name, modifiers and attributes), with the behaviour
 * of a declared type that ProxyTypeBase gives; the REPL's wrapper class is one too. A class that
 * names no base class derives from object, and one without an instance constructor makes a
 * default one (and a static one where static fields have initializers).
 */
namespace Reporting
{
    public class ReportSink : CilModel.MethodDefinition
    {
        public ReportSink(TypeContainers.ArrayType owner, MemberNames.CacheOptions name, ModifierFlags.ModifierFlags modifiers, ItemRegistry.ItemCollection attributes)
            : base(owner, modifiers, name, attributes)
        {
        }

        public override System.AttributeTargets GetAttributeTargets()
        {
            return System.AttributeTargets.Class;
        }

        /// <summary>
        /// An abstract class can't be instantiated and a sealed one can't be derived from; a
        /// static class is both.
        /// </summary>
        protected override System.Reflection.TypeAttributes GetTypeAttributes()
        {
            System.Reflection.TypeAttributes attributes = base.GetTypeAttributes() | System.Reflection.TypeAttributes.Class;
            if ((GetModifiers() & (ModifierFlags.ModifierFlags.ABSTRACT | ModifierFlags.ModifierFlags.STATIC)) != 0)
            {
                attributes |= System.Reflection.TypeAttributes.Abstract;
            }
            if ((GetModifiers() & (ModifierFlags.ModifierFlags.SEALED | ModifierFlags.ModifierFlags.STATIC)) != 0)
            {
                attributes |= System.Reflection.TypeAttributes.Sealed;
            }
            return attributes;
        }

        protected override ModelTypes.TypeInfo[] GetInterfaces(out Syntax.ExpressionNode baseClass)
        {
            ModelTypes.TypeInfo[] interfaces = base.GetInterfaces(out baseClass);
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

        /// <summary>
        /// Static field initializers (a decimal constant's) run in a static constructor: one with
        /// an empty body is made when the class declares none.
        /// </summary>
        protected override bool PrepareRecords()
        {
            if (GetInitializers() != null && !HasConstructor(true))
            {
                AttributeModel.BindingOptions constructor = DefineDefaultConstructor(true);
                constructor.SetBody(new Targets.AttributeTarget(this, Signatures.MethodSignature.Empty, GetLocation(), 0));
                if (!constructor.DefineBuilder())
                {
                    return false;
                }
            }
            return base.PrepareRecords();
        }

        private bool HasInstanceConstructor()
        {
            return HasConstructor(false);
        }

        private bool HasConstructor(bool isStatic)
        {
            foreach (MemberModel.CacheBackend member in GetMembers())
            {
                AttributeModel.BindingOptions constructor = member as AttributeModel.BindingOptions;
                if (constructor != null && constructor.IsStatic() == isStatic)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
