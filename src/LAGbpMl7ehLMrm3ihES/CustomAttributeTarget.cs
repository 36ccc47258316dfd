/*
 * Base of everything that can carry custom attributes (types, members, parameters, return
 * values), holding the attributes applied to it. Each target says which attribute usages it
 * accepts and writes an applied attribute's constructor and blob onto its own builder; the
 * attribute registry's well-known slots let a target treat some attributes specially instead of
 * emitting them.
 */
namespace LAGbpMl7ehLMrm3ihES
{
    public abstract class CustomAttributeTarget : EventHandling.HandlerOwner
    {
        /// <summary>
        /// The AttributeUsage targets an attribute must allow to be applied here.
        /// </summary>
        public abstract System.AttributeTargets GetAttributeTargets();

        /// <summary>
        /// Emits one applied attribute: constructor is the bound attribute constructor and data
        /// its encoded blob.
        /// </summary>
        public abstract void WriteDefinition(EmitSupport.EmitContext attribute, ModelMethods.AttributeBuilderSource constructor, byte[] data, AttributeEmission.AttributeRegistry registry);

        /// <summary>
        /// Whether CLS-compliance checks apply to this target; targets that are never visible
        /// outside (parameters, return values) answer false.
        /// </summary>
        public virtual bool CanAccept()
        {
            return true;
        }

        /// <summary>
        /// The target specifiers (as in [return: ...]) valid here; null when only the default
        /// target is valid.
        /// </summary>
        public virtual string[] GetNames()
        {
            return null;
        }
    }
}
