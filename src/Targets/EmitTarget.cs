/*
 * Where the variables captured by a body are kept: a generated proxy type that holds them as
 * fields, together with the map that turns the type parameters of the enclosing method into those
 * of the proxy type. It is itself a compiler-generated class declaration (the hoisted storey).
 * The body that owns the storey creates its instance first (EmitInstantiation), into Definition.
 */
using ProxyCore;

namespace Targets
{
    public abstract class EmitTarget : CilModel.MethodDefinition
    {
        /// <summary>
        /// The generated type that holds the captured variables; null until a subclass provides it.
        /// </summary>
        public virtual ProxyBase GetProxy()
        {
            return null;
        }

        /// <summary>
        /// Null when the enclosing method has no type parameters to map.
        /// </summary>
        public virtual TypeMap GetTypeMap()
        {
            return null;
        }

        /// <summary>
        /// The instance of the storey: the expression (a temporary or a field) that holds it once
        /// the enclosing body has created it; null before that.
        /// </summary>
        public Trees2.Expression2 Definition;

        /// <summary>
        /// The expression that reaches the storey instance from the code being written. Code in
        /// the body that created the storey reads Definition directly; a subclass whose bodies
        /// reach it through another storey's field overrides this.
        /// </summary>
        public virtual Trees2.Expression2 GetReceiver(DQt3pIdq8jZQtE08W4t.ILWriter writer)
        {
            return Definition;
        }

        /// <summary>
        /// Creates the instance of the storey at the start of the body (block) that owns it and
        /// keeps it in Definition: a temporary of the storey's type, which takes a new instance of
        /// a class and is itself the instance of a struct.
        /// </summary>
        public Trees2.Expression2 EmitInstantiation(DQt3pIdq8jZQtE08W4t.ILWriter writer, App.Tree.LayoutNode block)
        {
            Hosting.LocalSlot instance = Hosting.LocalSlot.Create(Parent, block, GetLocation(), true);
            instance.GetLocal().DeclareLocal(writer);
            if (!Parent.IsValueType())
            {
                Metadata2.AttributeBuilderSource constructor = O1ijN5Tl4jIwuC7wf63.BindingContext.FindConstructor(Parent, gOvvgJTdYY2XTYm8bVf.FieldAccess.ForParameters(null), Bindings.BindingMode.DeclaredOnly) as Metadata2.AttributeBuilderSource;
                writer.EmitMember(System.Reflection.Emit.OpCodes.Newobj, constructor);
                instance.GetLocal().PsMaMgmpL6J(writer);
            }
            Definition = instance;
            return instance;
        }
    }
}
