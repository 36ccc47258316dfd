/*
 * The iterator that a method body containing yield turns into: the method it was made from, the
 * element type it yields and whether it implements the enumerable interfaces (VJf4dSqii7c) or only
 * the enumerator ones. Ebn4dpRc1lX is where a method declaration hands itself over once its body
 * is known to be an iterator: the return type must be one of the four iterator interfaces, and the
 * parameters may be neither ref/out nor pointers. The iterator class (IteratorEmitScope) is made
 * then, nested in the declaring type. w5j4dQJw5dH writes the body of the class's Dispose.
 */
using System.Reflection.Emit;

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

        /// <summary>
        /// The class the iterator's state and body are moved into.
        /// </summary>
        internal llLMSPyMXAnEFE43BUp.IteratorEmitScope Storey;

        public OwnerType(HrPCc1TyuJdlOR1vNAA.DescriptorBase method, ModifierFlags.ModifierFlags modifiers)
        {
            Method = method;
            Modifiers = modifiers;
        }

        /// <summary>
        /// Makes the iterator of method, declared in container with the given modifiers; null
        /// (with the error reported) when the method cannot be an iterator.
        /// </summary>
        public static OwnerType Ebn4dpRc1lX(HrPCc1TyuJdlOR1vNAA.DescriptorBase method, object container, ModifierFlags.ModifierFlags modifiers)
        {
            Descriptors2.TypeInfo returnType = method.zceao9qtbu6();
            if (returnType == null)
            {
                return null;
            }
            Descriptors2.TypeInfo elementType;
            bool isEnumerable;
            if (!CheckType(returnType, method.WQja61UN5vD().G7lnXCPPq9(), out elementType, out isEnumerable))
            {
                method.Tkx8iTinMg().Error(1624, method.irVa6s446EH(), "{0} {1}", method.GetName(), returnType.ToDisplayString());
                return null;
            }
            Signatures.MethodSignature parameters = method.vxx4w4plOsk;
            if (parameters != null)
            {
                for (int i = 0; i < parameters.GetCount(); i++)
                {
                    yQSiTq12uwquu6rRWQX.Argument parameter = parameters.GetParameters()[i] as yQSiTq12uwquu6rRWQX.Argument;
                    Context.SourceLocation location = parameter != null ? parameter.GetLocation() : method.irVa6s446EH();
                    if ((parameters.GetParameters()[i].GetModifiers() & yQSiTq12uwquu6rRWQX.Argument.BindingKind.RefOutMask) != 0)
                    {
                        method.Tkx8iTinMg().Error(1623, location, "{0}", parameters.GetParameters()[i].GetName());
                        return null;
                    }
                    if (parameters.Types != null && parameters.Types[i] != null && parameters.Types[i].IsPointer())
                    {
                        method.Tkx8iTinMg().Error(1637, location, "{0}", parameters.GetParameters()[i].GetName());
                        return null;
                    }
                }
            }
            if ((modifiers & ModifierFlags.ModifierFlags.UNSAFE) != 0)
            {
                method.Tkx8iTinMg().Error(1629, method.irVa6s446EH(), "{0}", method.GetName());
            }
            OwnerType iterator = new OwnerType(method, modifiers);
            iterator.bPH4doFKo9v = elementType;
            iterator.VJf4dSqii7c = isEnumerable;
            Emit.Generated.ProxyTypeBase host = container as Emit.Generated.ProxyTypeBase ?? method.J2qWb4f34A;
            iterator.Storey = new llLMSPyMXAnEFE43BUp.IteratorEmitScope(iterator, host);
            host.YcEePfJ7lW().Add(iterator.Storey);
            return iterator;
        }

        /// <summary>
        /// The non-generic enumerable and enumerator yield object; the generic ones yield their
        /// type argument. Any other type is not an iterator type.
        /// </summary>
        private static bool CheckType(Descriptors2.TypeInfo returnType, Metadata3.CoreTypes types, out Descriptors2.TypeInfo elementType, out bool isEnumerable)
        {
            elementType = null;
            isEnumerable = false;
            if (ReferenceEquals(returnType, types.NAo4KHVou6r) || ReferenceEquals(returnType, types.RJ04K9HKhE5))
            {
                elementType = types.NiO4qtMor7T;
                isEnumerable = ReferenceEquals(returnType, types.NAo4KHVou6r);
                return true;
            }
            Descriptors2.TypeInfo[] arguments = returnType.GetTypeArguments();
            if (arguments == null || arguments.Length != 1)
            {
                return false;
            }
            object definition = returnType.GetDefinition();
            if (types.Cxv4K0lR5jT != null && types.Cxv4K0lR5jT.TryResolve() && ReferenceEquals(definition, types.Cxv4K0lR5jT.GetTarget().GetDefinition()))
            {
                elementType = arguments[0];
                isEnumerable = true;
                return true;
            }
            if (types.InM4KcUSAEC != null && types.InM4KcUSAEC.TryResolve() && ReferenceEquals(definition, types.InM4KcUSAEC.GetTarget().GetDefinition()))
            {
                elementType = arguments[0];
                return true;
            }
            return false;
        }

        /// <summary>
        /// The Dispose body: marks the iterator as disposing and moves it to its finished state
        /// (-1), so that no later MoveNext resumes it.
        /// </summary>
        public void w5j4dQJw5dH(DQt3pIdq8jZQtE08W4t.ILWriter writer)
        {
            writer.W8fWkdmrPt();
            writer.lsMWEnLGYY(1);
            writer.NQlW8PKqL2(OpCodes.Stfld, Storey.WriteAccessor().LuJkl1YVWf());
            writer.W8fWkdmrPt();
            writer.lsMWEnLGYY(-1);
            writer.NQlW8PKqL2(OpCodes.Stfld, Storey.gJm4dlEdqy5().LuJkl1YVWf());
        }
    }
}
