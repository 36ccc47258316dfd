/*
 * The emit session's well-known attribute constructors that the attribute emitters attach
 * (method, dynamic and tuple-names attributes), and the assemblies their blobs referenced. A
 * session may install itself with SetCurrent before emitting; otherwise one is created on first
 * use. Each constructor is bound once and then handed out by Get or Resolve.
 */
using System.Collections.Generic;
using System.Reflection;
using ModelMethods;

namespace ComparisonSupport
{
    public sealed class EmitServices
    {
        [System.ThreadStatic]
        private static EmitServices current;

        public readonly WellKnownMember MethodAttributeSource = new WellKnownMember();
        public readonly WellKnownMember DynamicAttributeSource = new WellKnownMember();
        public readonly WellKnownMember NamesAttributeSource = new WellKnownMember();

        private readonly List<Assembly> referencedAssemblies = new List<Assembly>();
        public static EmitServices Current()
        {
            if (current == null)
            {
                current = new EmitServices();
            }
            return current;
        }

        public static void SetCurrent(EmitServices services)
        {
            current = services;
        }

        /// <summary>
        /// Records the assemblies an attribute blob referred to, so the emitted module references
        /// them; a null list is ignored.
        /// </summary>
        public static void ReleaseAssemblies(List<Assembly> assemblies)
        {
            if (assemblies == null)
            {
                return;
            }
            foreach (Assembly assembly in assemblies)
            {
                if (!Current().referencedAssemblies.Contains(assembly))
                {
                    Current().referencedAssemblies.Add(assembly);
                }
            }
        }

        public List<Assembly> GetReferencedAssemblies()
        {
            return referencedAssemblies;
        }

        /// <summary>
        /// One well-known constructor, bound by the session when its type is available.
        /// </summary>
        public sealed class WellKnownMember
        {
            private AttributeBuilderSource member;

            public void Set(AttributeBuilderSource value)
            {
                member = value;
            }

            /// <summary>
            /// The bound constructor, or null when the type it belongs to is not available.
            /// </summary>
            public AttributeBuilderSource Get()
            {
                return member;
            }

            /// <summary>
            /// The constructor needed at location; null when it is not available, which callers
            /// take as nothing to attach.
            /// </summary>
            public AttributeBuilderSource Resolve(Context.SourceLocation location)
            {
                return member;
            }
        }
    }
}
