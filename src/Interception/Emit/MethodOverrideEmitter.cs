/*
 * Resolves and emits a variable-length method parameter. ResolveMethod runs the base resolution,
 * checks that the result is a one-dimensional array, and records in a flag whether the attribute
 * is needed. EmitBody reads that flag, so ResolveMethod must run first.
 */
using System.Reflection.Emit;

namespace Interception.Emit
{
    internal class MethodOverrideEmitter : ParameterDeclarations.Argument
    {
        private bool emitParamArrayAttribute;

        public MethodOverrideEmitter(Syntax.ExpressionNode type, string name, ItemRegistry.ItemCollection attributes, Context.SourceLocation location)
            : base(type, name, ParameterDeclarations.Argument.BindingKind.PARAMS, attributes, location)
        {
        }

        public override ModelTypes.TypeInfo ResolveMethod(MemberContexts.VisitContext context, int index)
        {
            // A null from the base resolution means it has already failed, so none of the checks
            // below run.
            if (base.ResolveMethod(context, index) == null)
                return null;

            // Variable-length parameters must be single-dimension arrays
            ArrayTypeProxies.ArrayTypeProxy arrayType = ResolvedType as ArrayTypeProxies.ArrayTypeProxy;
            // A type that is not an array, or an array such as int[,] with rank 2, reports error
            // 225 and makes resolution fail.
            if (arrayType == null || arrayType.GetRank() != 1)
            {
                context.GetCursor().GetCompiler().GetReport().Error(225, GetLocation(), Messages.StringTable.Get(153896));
                return null;
            }

            // Overriding members take the attribute from the member they override
            MemberModel.CacheBackend member = context as MemberModel.CacheBackend;
            // True when the context is not a member or the member lacks OVERRIDE.
            emitParamArrayAttribute = member == null || (member.GetModifiers() & global::ModifierFlags.ModifierFlags.OVERRIDE) == 0;
            return ResolvedType;
        }

        public override void EmitBody(MethodBuilder method, ConstructorBuilder constructor, int index, AttributeEmission.AttributeRegistry registry)
        {
            base.EmitBody(method, constructor, index, registry);

            // False by default, so the attribute is skipped unless resolution set the flag.
            if (emitParamArrayAttribute)
                registry.ParamArrayAttribute.ApplyToParameter(builder);
        }
    }
}
