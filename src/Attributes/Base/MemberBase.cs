/*
 * Base of the adapters that present a reflected member (a System.Type, method, field...) to the
 * compiler's model. It keeps the MemberInfo, the importer that turns reflection objects into
 * model members, and the lazily read attribute facts.
 */
namespace Attributes.Base
{
    public abstract class MemberBase
    {
        protected readonly System.Reflection.MemberInfo member;
        protected readonly IMemberImporter typeResolver;
        /// <summary>
        /// Null until LoadAttributes runs.
        /// </summary>
        protected AttributeCache attributeCache;

        protected MemberBase(System.Reflection.MemberInfo member, ImportContexts.PatchInfo patchInfo)
        {
            this.member = member;
            this.typeResolver = patchInfo.Importer;
        }

        public virtual string MemberName()
        {
            return member.Name;
        }

        protected void LoadAttributes()
        {
            attributeCache = new AttributeCache(member, typeResolver);
        }
    }

    /// <summary>
    /// The facts a reflected member's attributes and relations give, read once.
    /// </summary>
    public class AttributeCache
    {
        /// <summary>Declaring type.</summary>
        public readonly ModelTypes.TypeInfo U6k4JFLmlox;
        /// <summary>Element type of an array, pointer or by-reference type.</summary>
        public readonly ModelTypes.TypeInfo HnD4JWCn0hE;
        /// <summary>Name that indexer lookups use (DefaultMemberAttribute).</summary>
        public readonly string UPR4JehaZgh;
        /// <summary>AttributeUsage of an attribute class.</summary>
        public readonly System.AttributeUsageAttribute P4A4JXuVfN7;

        public AttributeCache(System.Reflection.MemberInfo member, IMemberImporter importer)
        {
            if (member.DeclaringType != null)
            {
                U6k4JFLmlox = importer.GxG44xrI9t0(member.DeclaringType);
            }
            System.Type type = member as System.Type;
            if (type != null && type.HasElementType)
            {
                HnD4JWCn0hE = importer.GxG44xrI9t0(type.GetElementType());
            }
            foreach (System.Reflection.CustomAttributeData data in System.Reflection.CustomAttributeData.GetCustomAttributes(member))
            {
                if (data.AttributeType == typeof(System.Reflection.DefaultMemberAttribute) && data.ConstructorArguments.Count == 1)
                {
                    UPR4JehaZgh = data.ConstructorArguments[0].Value as string;
                }
            }
            object[] usage = member.GetCustomAttributes(typeof(System.AttributeUsageAttribute), false);
            if (usage.Length != 0)
            {
                P4A4JXuVfN7 = (System.AttributeUsageAttribute)usage[0];
            }
        }
    }

    /// <summary>
    /// Turns reflection objects into model members for the reflected types.
    /// </summary>
    public interface IMemberImporter
    {
        /// <summary>The model's handle on a reflected assembly.</summary>
        AssemblyHandles.AssemblyHandle sbE44KLScna(System.Reflection.Assembly assembly);
        /// <summary>The model type of a reflected type.</summary>
        ModelTypes.TypeInfo GxG44xrI9t0(System.Type type);
        /// <summary>True when private members are left out of imports.</summary>
        bool ydJ44I3ca8Z();
        ModelMembers.ArrayNode v3x44nn6tv7(System.Type nestedType, ModelTypes.TypeInfo declaringType);
        /// <summary>Completes the import of a nested type registered before.</summary>
        void Me744hPfMvP(System.Type nestedType);
        ModelMembers.ArrayNode RoG44FRxLTB(System.Reflection.MethodBase method, ModelTypes.TypeInfo declaringType);
        ImportedEvents.ImportedEvent zMD44BvlypJ(System.Reflection.EventInfo eventInfo, ModelTypes.TypeInfo declaringType, ModelMethods.AttributeBuilderSource adder, ModelMethods.AttributeBuilderSource remover);
        ModelMembers.ArrayNode v8G44H9up9h(System.Reflection.FieldInfo field, ModelTypes.TypeInfo declaringType);
        ModelMembers.ArrayNode SFA4462Lwic(System.Reflection.PropertyInfo property, ModelTypes.TypeInfo declaringType, ModelMethods.AttributeBuilderSource getter, ModelMethods.AttributeBuilderSource setter);
    }
}
