/*
 * The iterator that a method body containing yield turns into: the method it was made from, the
 * element type it yields and whether it implements the enumerable interfaces (VJf4dSqii7c) or only
 * the enumerator ones. Ebn4dpRc1lX is where a method declaration hands itself over once its body
 * is known to be an iterator.
 */
namespace MNeJ8Ly4T2iNhY6X1O5
{
    public class OwnerType
    {
        public readonly HrPCc1TyuJdlOR1vNAA.DescriptorBase Method;
        public readonly ModifierFlags.ModifierFlags Modifiers;

        /// <summary>
        /// The element type yielded.
        /// </summary>
        public Descriptors2.TypeInfo bPH4doFKo9v;

        /// <summary>
        /// True when the method returns an enumerable rather than an enumerator.
        /// </summary>
        public bool VJf4dSqii7c;

        public OwnerType(HrPCc1TyuJdlOR1vNAA.DescriptorBase method, ModifierFlags.ModifierFlags modifiers)
        {
            Method = method;
            Modifiers = modifiers;
        }

        /// <summary>
        /// Makes the iterator of method, declared in container with the given modifiers. The
        /// state-machine rewriting that builds the iterator type is not part of this build, so
        /// iterator methods are refused here.
        /// </summary>
        public static OwnerType Ebn4dpRc1lX(HrPCc1TyuJdlOR1vNAA.DescriptorBase method, object container, ModifierFlags.ModifierFlags modifiers)
        {
            throw new System.NotSupportedException(method.GetName());
        }
    }
}
