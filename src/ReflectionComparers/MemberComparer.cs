/*
 * Orders reflected members for display: static members come before instance ones, then members are
 * ordered by name, and methods are also ordered by parameter types. Each public Sort method sorts
 * the given array in place with one of four shared comparers built by the static constructor. Each
 * comparer wraps one private compare method through a CompareCallback delegate, and Compare just
 * forwards to it. Every compare method casts its arguments directly, so the array must hold the
 * member kind its sorter expects.
 */
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Tuples;
using TripleTuples;

namespace ReflectionComparers
{
    internal partial class MemberComparer : IComparer
    {
        /// <summary>
        /// The comparison this instance applies; Compare hands both objects to it unchanged.
        /// </summary>
        private MemberComparer.CompareCallback compareCallback;

        private static MemberComparer memberInfoComparer;

        private static MemberComparer methodComparer;

        private static MemberComparer propertyComparer;

        private static MemberComparer eventComparer;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int Compare(object x, object y)
        {
            return compareCallback.Invoke(x, y);
        }

        /// <summary>
        /// Puts delegate types (subclasses of MulticastDelegate) before all other types. Within the
        /// same group, types are ordered by their simple Name, so same-named types from different
        /// namespaces compare equal. Example: Action against int returns -1, and int against Action
        /// returns 1.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int CompareTypes(object a, object b)
        {
            var left = (Type)a;
            var right = (Type)b;
            if (left.IsSubclassOf(typeof(MulticastDelegate)) == right.IsSubclassOf(typeof(MulticastDelegate)))
            {
                return string.Compare(left.Name, right.Name);
            }

            if (!left.IsSubclassOf(typeof(MulticastDelegate)))
            {
                return 1;
            }

            return -1;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int CompareNames(object a, object b)
        {
            return string.Compare(((MemberInfo)a).Name, ((MemberInfo)b).Name);
        }

        /// <summary>
        /// Sorts the array in place by member name alone and returns that same array cast to
        /// MemberInfo[].
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MemberInfo[] SortMemberInfos(object a)
        {
            Array.Sort((Array)a, memberInfoComparer);
            return (MemberInfo[])a;
        }

        /// <summary>
        /// Orders static methods before instance ones, then by name, then by parameter types
        /// position by position, and last by parameter count.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int CompareMethods(object a, object b)
        {
            var left = (MethodBase)a;
            var right = (MethodBase)b;
            if (left.IsStatic != right.IsStatic)
            {
                if (left.IsStatic)
                {
                    return -1;
                }

                return 1;
            }

            int result = CompareNames(a, b);
            if (result != 0)
            {
                return result;
            }

            // Only positions both lists share are compared, so an empty list skips the loop.
            // Example: Foo(int) against Foo(int, string) finds no difference in the loop, and the
            // shorter list sorts first with -1. Foo(Action) against Foo(int) returns -1 at the
            // first position.
            ParameterInfo[] leftParameters = left.GetParameters();
            ParameterInfo[] rightParameters = right.GetParameters();
            int count = Math.Min(leftParameters.Length, rightParameters.Length);
            for (int index = 0; index < count; index++)
            {
                result = CompareTypes(leftParameters[index].ParameterType, rightParameters[index].ParameterType);
                if (result != 0)
                {
                    return result;
                }
            }

            return leftParameters.Length.CompareTo(rightParameters.Length);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MethodBase[] SortMethods(object a)
        {
            Array.Sort((Array)a, methodComparer);
            return (MethodBase[])a;
        }

        /// <summary>
        /// A property's static-ness is read from its getter, or from its setter when it cannot be
        /// read, and non-public accessors are included. Static properties come first, and ties are
        /// broken by name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int CompareProperties(object a, object b)
        {
            var left = (PropertyInfo)a;
            var right = (PropertyInfo)b;
            MethodInfo leftAccessor = left.CanRead ? left.GetGetMethod(true) : left.GetSetMethod(true);
            bool leftStatic = leftAccessor.IsStatic;
            MethodInfo rightAccessor = right.CanRead ? right.GetGetMethod(true) : right.GetSetMethod(true);
            bool rightStatic = rightAccessor.IsStatic;
            if (leftStatic != rightStatic)
            {
                if (leftStatic)
                {
                    return -1;
                }

                return 1;
            }

            return CompareNames(a, b);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static PropertyInfo[] SortProperties(object a)
        {
            Array.Sort((Array)a, propertyComparer);
            return (PropertyInfo[])a;
        }

        /// <summary>
        /// An event's static-ness is taken from its add accessor, non-public ones included. Static
        /// events come first, and the rest is ordered by name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int CompareEvents(object a, object b)
        {
            var left = (EventInfo)a;
            var right = (EventInfo)b;
            bool leftStatic = left.GetAddMethod(true).IsStatic;
            bool rightStatic = right.GetAddMethod(true).IsStatic;
            if (leftStatic != rightStatic)
            {
                if (leftStatic)
                {
                    return -1;
                }

                return 1;
            }

            return CompareNames(a, b);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static EventInfo[] SortEvents(object a)
        {
            Array.Sort((Array)a, eventComparer);
            return (EventInfo[])a;
        }

        /// <summary>
        /// Builds the four shared comparers once, before any Sort method can run.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static MemberComparer()
        {
            memberInfoComparer = new MemberComparer(new CompareCallback(CompareNames));
            methodComparer = new MemberComparer(new CompareCallback(CompareMethods));
            propertyComparer = new MemberComparer(new CompareCallback(CompareProperties));
            eventComparer = new MemberComparer(new CompareCallback(CompareEvents));
        }

        private delegate int CompareCallback(object a, object b);

        private MemberComparer(CompareCallback compareCallback)
        {
            this.compareCallback = compareCallback;
        }
    }
}
