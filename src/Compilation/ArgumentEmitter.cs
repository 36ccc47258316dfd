/*
 * The reflection object of a method as a value, for expression trees that name the method they
 * call: it loads the method token and turns it into the method's MethodInfo (the ConstructorInfo
 * of a constructor), and it is a value of that reflection type. A method of a generic type is
 * found through its declaring type's token too.
 */
using Context;
using ModelMethods;
using ExpressionModel;

namespace Compilation
{
    public class ArgumentEmitter : Expression2
    {
        private readonly AttributeBuilderSource method;

        public ArgumentEmitter(AttributeBuilderSource method, SourceLocation location)
        {
            this.method = method;
            this.location = location;
        }

        protected override Expression2 ResolveNode(Data.Options.OptionSet options)
        {
            ModuleCompilation.CoreTypes types = options.GetCursor().CoreTypes;
            type = (method.GetInfo() is System.Reflection.ConstructorInfo ? types.ConstructorInfoType : types.MethodInfoType).GetOrResolveTarget();
            state = EmitState.Value;
            return this;
        }

        public override void Emit(ILWriting.ILWriter writer)
        {
            System.Reflection.MethodBase info = method.GetInfo();
            writer.Emit(System.Reflection.Emit.OpCodes.Ldtoken, info);
            if (info.DeclaringType != null && info.DeclaringType.IsGenericType)
            {
                writer.Emit(System.Reflection.Emit.OpCodes.Ldtoken, info.DeclaringType);
                writer.Emit(System.Reflection.Emit.OpCodes.Call, ((System.Func<System.RuntimeMethodHandle, System.RuntimeTypeHandle, System.Reflection.MethodBase>)System.Reflection.MethodBase.GetMethodFromHandle).Method);
            }
            else
            {
                writer.Emit(System.Reflection.Emit.OpCodes.Call, ((System.Func<System.RuntimeMethodHandle, System.Reflection.MethodBase>)System.Reflection.MethodBase.GetMethodFromHandle).Method);
            }
            writer.Emit(System.Reflection.Emit.OpCodes.Castclass, info is System.Reflection.ConstructorInfo ? typeof(System.Reflection.ConstructorInfo) : typeof(System.Reflection.MethodInfo));
        }
    }
}
