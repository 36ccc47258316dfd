/*
 * Caches the result of a method emitter in a private static field on the module's helper type, so
 * the value is computed once and then reused. PrepareCall runs the base preparation and then
 * decides whether caching applies, defining the field when it does. EmitBody then wraps the base
 * IL in a load, test, compute and store sequence. PrepareCall must run first, because EmitBody
 * adds the cache only when hoistedField was set.
 */
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using ILWriting;
namespace Lowering
{
    internal class StaticFieldHoister : DelegateCreation.MethodEmitterBase
    {
        /// <summary>
        /// Null unless PrepareCall chose to cache; EmitBody reads it to decide whether to emit the
        /// cache check around the base body.
        /// </summary>
        private AttributeRecords.AccessorMethod hoistedField;

        public StaticFieldHoister(ModelTypes.TypeInfo delegateType, MethodGroups.ExpressionNode methodGroup, Context.SourceLocation location) { type = delegateType; slot = methodGroup; this.location = location; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsTreeConstant(object value)
        {
            TreeModel.TreeNode node = value as TreeModel.TreeNode;
            if (node != null)
                return node.IsRoot();
            Forwarding.ForwardingDescriptor forwarding = value as Forwarding.ForwardingDescriptor;
            if (forwarding != null)
                return IsTreeConstant(forwarding.Inner());
            ModelTypes.TypeInfo[] arguments = ((ModelTypes.TypeInfo)value).GetGenericArguments();
            for (int i = 0; i < arguments.Length; i++)
            {
                if (IsTreeConstant(arguments[i]))
                    return true;
            }
            if (((ModelTypes.TypeInfo)value).IsArray())
                return IsTreeConstant(((ModelMembers.ArrayNode)value).GetElementType());
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool CanHoist()
        {
            // Caching is refused if the result type, the source's element type or any of its type
            // arguments involves a root tree node.
            if (IsTreeConstant(resultType))
                return false;
            ModelMethods.AttributeBuilderSource source = slot.GetSource();
            if (IsTreeConstant(source.GetElementType()))
                return false;
            if (source.GetTypeArguments() == null)
                return true;
            ModelTypes.TypeInfo[] arguments = source.GetTypeArguments();
            for (int i = 0; i < arguments.Length; i++)
            {
                if (IsTreeConstant(arguments[i]))
                    return false;
            }
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override ExpressionModel.Expression2 PrepareCall(Data.Options.OptionSet options)
        {
            ExpressionModel.Expression2 result = base.PrepareCall(options);
            if (result == null)
                return global::Emit.Operands.Identity.IdentityOperand.Instance;
            // Deferred preparation is never cached.
            if (options.IsDeferred())
                return result;
            // A slot that already has a Target is left uncached; ReferenceBinder sets Target on
            // the slots it builds.
            if (slot.Target != null)
                return result;
            if (!CanHoist())
                return result;
            global::Emit.Generated.ProxyTypeBase proxyType = options.GetStringTable().ModuleRegistry.GetHelperType();
            // Post-increment gives each hoisted field a distinct index on the shared helper type:
            // a FieldCount of 2 yields index 2 and leaves 3 for the next field.
            int index = proxyType.FieldCount++;
            hoistedField = new AttributeRecords.AccessorMethod(proxyType, new Rewriting.PassthroughNode(resultType, location), ModifierFlags.ModifierFlags.PRIVATE | ModifierFlags.ModifierFlags.STATIC | ModifierFlags.ModifierFlags.COMPILER_GENERATED, new MemberNames.CacheOptions(Naming.ConstructorBuilder2.MakeName(null, Messages.StringTable.Get(6338), Messages.StringTable.Get(75234), index), location), null);
            hoistedField.Define();
            proxyType.AddMember(hoistedField);
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void EmitBody(ILWriter writer)
        {
            Label loaded = writer.DefineLabel();
            if (hoistedField != null)
            {
                // The cached value is tested for non-null or nonzero; if it is set, the
                // computation is skipped.
                writer.Emit(OpCodes.Ldsfld, hoistedField.GetField());
                writer.EmitBranch(OpCodes.Brtrue_S, loaded);
            }
            base.EmitBody(writer);
            if (hoistedField != null)
            {
                // Both paths reach the label with nothing left on the stack, so the final load
                // pushes the single result either way.
                writer.Emit(OpCodes.Stsfld, hoistedField.GetField());
                writer.MarkLabel(loaded);
                writer.Emit(OpCodes.Ldsfld, hoistedField.GetField());
            }
        }
    }
}
