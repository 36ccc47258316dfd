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
        public readonly ModelTypes.TypeInfo DeclaringType;
        /// <summary>Element type of an array, pointer or by-reference type.</summary>
        public readonly ModelTypes.TypeInfo ElementType;
        /// <summary>Name that indexer lookups use (DefaultMemberAttribute).</summary>
        public readonly string DefaultMemberName;
        /// <summary>AttributeUsage of an attribute class.</summary>
        public readonly System.AttributeUsageAttribute AttributeUsage;

        public AttributeCache(System.Reflection.MemberInfo member, IMemberImporter importer)
        {
            if (member.DeclaringType != null)
            {
                DeclaringType = importer.ImportType(member.DeclaringType);
            }
            System.Type type = member as System.Type;
            if (type != null && type.HasElementType)
            {
                ElementType = importer.ImportType(type.GetElementType());
            }
            foreach (System.Reflection.CustomAttributeData data in System.Reflection.CustomAttributeData.GetCustomAttributes(member))
            {
                if (data.AttributeType == typeof(System.Reflection.DefaultMemberAttribute) && data.ConstructorArguments.Count == 1)
                {
                    DefaultMemberName = data.ConstructorArguments[0].Value as string;
                }
            }
            object[] usage = member.GetCustomAttributes(typeof(System.AttributeUsageAttribute), false);
            if (usage.Length != 0)
            {
                AttributeUsage = (System.AttributeUsageAttribute)usage[0];
            }
        }
    }

    /// <summary>
    /// Turns reflection objects into model members for the reflected types.
    /// </summary>
    public interface IMemberImporter
    {
        /// <summary>The model's handle on a reflected assembly.</summary>
        AssemblyHandles.AssemblyHandle ImportAssembly(System.Reflection.Assembly assembly);
        /// <summary>The model type of a reflected type.</summary>
        ModelTypes.TypeInfo ImportType(System.Type type);
        /// <summary>True when private members are left out of imports.</summary>
        bool IgnoresPrivateMembers();
        ModelMembers.ArrayNode v3x44nn6tv7(System.Type nestedType, ModelTypes.TypeInfo declaringType);
        /// <summary>Completes the import of a nested type registered before.</summary>
        void AttachBaseTypes(System.Type nestedType);
        ModelMembers.ArrayNode ImportMethod(System.Reflection.MethodBase method, ModelTypes.TypeInfo declaringType);
        ImportedEvents.ImportedEvent ImportEvent(System.Reflection.EventInfo eventInfo, ModelTypes.TypeInfo declaringType, ModelMethods.AttributeBuilderSource adder, ModelMethods.AttributeBuilderSource remover);
        ModelMembers.ArrayNode ImportField(System.Reflection.FieldInfo field, ModelTypes.TypeInfo declaringType);
        ModelMembers.ArrayNode ImportProperty(System.Reflection.PropertyInfo property, ModelTypes.TypeInfo declaringType, ModelMethods.AttributeBuilderSource getter, ModelMethods.AttributeBuilderSource setter);
    }
}
