/*
 * A numeric conversion that no single opcode does, such as one to or from decimal or through a
 * native integer: it is carried out by a call to the conversion operator of the types involved,
 * optionally going through an intermediate type first. The operator (op_Implicit or op_Explicit,
 * from the child's type to the target) is looked up on the source type, then on the target.
 */
using System.Reflection.Emit;
using ModelTypes;
using ILWriting;
using ExpressionModel;

namespace BindingSupport
{
    public class ConvertNode : Expression2
    {
        private readonly Expression2 child;
        private readonly TypeInfo sourceType;
        private readonly bool isExplicit;

        public ConvertNode(Expression2 child, TypeInfo type) : this(child, child.Type, type, false)
        {
        }

        public ConvertNode(Expression2 child, TypeInfo type, bool isExplicit) : this(child, child.Type, type, isExplicit)
        {
        }

        public ConvertNode(Expression2 child, TypeInfo sourceType, TypeInfo type, bool isExplicit)
        {
            this.child = child;
            this.sourceType = sourceType;
            this.isExplicit = isExplicit;
            Type = type;
            location = child.GetLocation();
            State = EmitState.Value;
        }

        public override void Emit(ILWriter writer)
        {
            child.Emit(writer);
            System.Type from = child.Type.GetSystemType();
            System.Type to = Type.GetSystemType();
            System.Reflection.MethodInfo method = FindOperator(sourceType.GetSystemType(), from, to) ?? FindOperator(to, from, to);
            if (method == null)
            {
                ThrowUnsupported(writer);
            }
            writer.Emit(OpCodes.Call, method);
        }

        private static System.Reflection.MethodInfo FindOperator(System.Type owner, System.Type from, System.Type to)
        {
            foreach (System.Reflection.MethodInfo method in owner.GetMethods(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static))
            {
                if ((method.Name == "op_Implicit" || method.Name == "op_Explicit") && method.ReturnType == to
                    && method.GetParameters().Length == 1 && method.GetParameters()[0].ParameterType == from)
                {
                    return method;
                }
            }
            return null;
        }
    }
}
