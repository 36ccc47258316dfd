/*
 * An event declaration: a member reached through add and remove accessors. A field-like event
 * that nothing raises stays unimplemented, which the declaring type reports as unused.
 */
namespace MhAeYIoJigirm0NBL7v
{
    public abstract class AttributeMarker : agZypmd0NLwhnKu75fo.AttributeSpec
    {
        public override System.AttributeTargets GetAttributeTargets()
        {
            return System.AttributeTargets.Event;
        }
    }
}
