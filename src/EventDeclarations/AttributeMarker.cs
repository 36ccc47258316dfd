/*
 * An event declaration: a member reached through add and remove accessors. A field-like event
 * that nothing raises stays unimplemented, which the declaring type reports as unused.
 */
namespace EventDeclarations
{
    public abstract class AttributeMarker : MemberDeclarations.AttributeSpec
    {
        public override System.AttributeTargets GetAttributeTargets()
        {
            return System.AttributeTargets.Event;
        }
    }
}
