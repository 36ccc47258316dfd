/*
 * Substitutes type arguments for the type parameters of a generic method signature, and imports
 * types with a per-instance cache. MethodSignature pairs each type parameter with the type
 * argument at the same index. ResolveType walks a type recursively. It swaps matching parameter
 * nodes for their arguments and rebuilds array, pointer, by-ref and generic types around the
 * results. TypeImporter memoizes SubstituteTypeArguments results per type and maps parameters to arguments
 * through either of its two parameter stores. ImportTypes returns its input array when nothing
 * changed, so callers can detect "no change" by reference.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Metadata.Signatures
{
    /// <summary>
    /// Holds an owner, a return type and two parallel arrays, where typeParameters[i] is replaced
    /// by typeArguments[i].
    /// </summary>
    public struct MethodSignature
    {
        private readonly ModelTypes.TypeInfo returnType;
        private readonly TreeModel.TreeNode[] typeParameters;
        private readonly ModelTypes.TypeInfo[] typeArguments;
        private readonly LAGbpMl7ehLMrm3ihES.BindingContext owner;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public MethodSignature(LAGbpMl7ehLMrm3ihES.BindingContext owner, ModelTypes.TypeInfo returnType, TreeModel.TreeNode[] typeParameters, ModelTypes.TypeInfo[] typeArguments)
        {
            ModuleStartup.Initializer.EnsureInitialized();
            // MapParameter pairs the two arrays by index, so unequal lengths are rejected here
            // rather than risking an out-of-range read later.
            if (typeParameters.Length != typeArguments.Length) throw new ArgumentException(Messages.StringTable.XXj41KveaYT(130760));
            this.owner = owner;
            this.returnType = returnType;
            this.typeParameters = typeParameters;
            this.typeArguments = typeArguments;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public LAGbpMl7ehLMrm3ihES.BindingContext Owner()
        {
            return owner;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ModelTypes.TypeInfo ReturnType()
        {
            return returnType;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public TreeModel.TreeNode[] TypeParameters()
        {
            return typeParameters;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ModelTypes.TypeInfo ResolveType(ModelTypes.TypeInfo type)
        {
            TreeModel.TreeNode node = type as TreeModel.TreeNode;
            if (node != null)
                return MapParameter(node);

            Forwarding.ForwardingDescriptor forwarding = type as Forwarding.ForwardingDescriptor;
            if (forwarding != null)
            {
                ModelTypes.TypeInfo inner = ResolveType(forwarding.Inner());
                // Compares by reference. If the wrapped type came back as the same object, the
                // original wrapper is returned and no new proxy is created, so int[] stays the
                // same instance when int is not a parameter.
                if ((object)inner == (object)forwarding.Inner())
                    return forwarding;

                // Rebuilds a wrapper of the same kind around the resolved inner type; for T[] with
                // T mapped to int, this yields an array proxy of int with the original rank. Any
                // other forwarding kind throws.
                ArrayTypeProxies.ArrayTypeProxy array = forwarding as ArrayTypeProxies.ArrayTypeProxy;
                if (array != null)
                    return ArrayTypeProxies.ArrayTypeProxy.GetOrCreateArrayTypeProxy(owner.GetCompilationContext(), inner, array.GetRank());
                if (forwarding is PointerTypeProxies.PointerTypeProxy)
                    return PointerTypeProxies.PointerTypeProxy.GetOrCreatePointer(owner.GetCompilationContext(), inner);
                if (forwarding is ByRefTypeProxies.ByRefTypeProxy)
                    return ByRefTypeProxies.ByRefTypeProxy.GetOrCreateByRef(owner.GetCompilationContext(), inner);
                throw new NotSupportedException();
            }

            // Missing types are returned as they are, with no substitution attempted.
            if (type.EXT02dbFP2 == MemberKinds.TypeKind.MissingType)
                return type;

            if (type.IsNestedType())
            {
                // The declaring type is resolved first, then the type is looked up again on it
                // through FindNestedType with its NdwaPBBGKFe and ahua6BB3Rod values.
                ModelTypes.TypeInfo declaringType = ResolveType(type.tAK0lwYG05());
                ModelTypes.TypeInfo[] arguments = type.NFsaqdRo0Bn();
                // With no explicit arguments but a positive ahua6BB3Rod, the parameter nodes from
                // AMN4uXapeNY().GetDeclaredTypeParameters() are used as arguments, so the resolve loop below can
                // map them to this signature's arguments.
                if (arguments.Length == 0 && type.ahua6BB3Rod() > 0)
                    arguments = type.AMN4uXapeNY().GetDeclaredTypeParameters();
                type = MemberTables.BindingContext.FindNestedType(declaringType, type.NdwaPBBGKFe(), type.ahua6BB3Rod(), false);
                if (arguments.Length == 0)
                    return type;

                var resolved = new ModelTypes.TypeInfo[arguments.Length];
                for (int i = 0; i < arguments.Length; i++) resolved[i] = ResolveType(arguments[i]);
                return type.dGa4axsCx65(owner, resolved);
            }

            // A zero ahua6BB3Rod means there is nothing to substitute, so the type is returned
            // unchanged.
            if (type.ahua6BB3Rod() == 0)
                return type;

            var substituted = new ModelTypes.TypeInfo[type.ahua6BB3Rod()];
            // A constructed type has each of its existing arguments resolved recursively and is
            // replaced by its PiPaqZsbLNT result before rebuilding. Otherwise its parameter nodes
            // are mapped directly through MapParameter without recursion.
            if (type is TypeResolution.ConstructedType)
            {
                for (int i = 0; i < substituted.Length; i++) substituted[i] = ResolveType(type.NFsaqdRo0Bn()[i]);
                type = type.PiPaqZsbLNT();
            }
            else
            {
                TreeModel.TreeNode[] parameters = type.AMN4uXapeNY().GetDeclaredTypeParameters();
                for (int i = 0; i < parameters.Length; i++) substituted[i] = MapParameter(parameters[i]);
            }
            return type.dGa4axsCx65(owner, substituted);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ModelTypes.TypeInfo MapParameter(TreeModel.TreeNode parameter)
        {
            // Linear search by == on the parameter node; the first match wins, and an unmatched
            // parameter is returned itself.
            for (int i = 0; i < typeParameters.Length; i++)
                if (typeParameters[i] == parameter) return typeArguments[i];

            return parameter;
        }
    }

}



namespace Metadata.Importers
{
    public class TypeImporter
    {
        private readonly TypeEmit.TypeParameterSet parameters;
        private readonly TypeEmit.TypeParameterSet arguments;
        private readonly TreeModel.TreeNode[] parameterNodes;
        /// <summary>
        /// Created lazily on the first import.
        /// </summary>
        private Dictionary<ModelTypes.TypeInfo, ModelTypes.TypeInfo> imported;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public TypeEmit.TypeParameterSet ParameterList()
        {
            return parameters;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ModelTypes.TypeInfo ResolveReference(object reference)
        {
            // A constructed type with a non-null tAK0lwYG05 resolves that value recursively and
            // looks the member up on it; one without it reduces to PiPaqZsbLNT; anything else is
            // cast and returned.
            if (reference is TypeResolution.ConstructedType)
            {
                if (((ModelMembers.ArrayNode)reference).tAK0lwYG05() != null)
                    return MemberTables.BindingContext.GetMember<ModelTypes.TypeInfo>(ResolveReference(((ModelMembers.ArrayNode)reference).tAK0lwYG05()),
                        (ModelTypes.TypeInfo)reference);
                return ((ModelTypes.TypeInfo)reference).PiPaqZsbLNT();
            }
            return (ModelTypes.TypeInfo)reference;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ModelTypes.TypeInfo ImportType(ModelTypes.TypeInfo type)
        {
            ModelTypes.TypeInfo result;
            // A type seen before returns the cached result, so repeated imports give the same
            // object.
            if (imported != null && imported.TryGetValue(type, out result)) return result;
            // Passes this importer to the type, letting SubstituteTypeArguments call back into these methods.
            result = type.SubstituteTypeArguments(this);
            if (imported == null) imported = new Dictionary<ModelTypes.TypeInfo, ModelTypes.TypeInfo>();
            imported.Add(type, result);
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public TreeModel.TreeNode FindParameterType(TreeModel.TreeNode parameter)
        {
            // The parameter set takes precedence over parameterNodes. Either way, the matching
            // index selects from arguments, and an unmatched parameter is returned unchanged.
            if (parameters != null)
            {
                for (int i = 0; i < parameters.Count; i++)
                    if (parameters[i].Type == parameter) return arguments[i].Type;
            }
            else
            {
                for (int i = 0; i < parameterNodes.Length; i++)
                    if (parameterNodes[i] == parameter) return arguments[i].Type;
            }
            return parameter;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ModelTypes.TypeInfo[] ImportTypes(ModelTypes.TypeInfo[] types)
        {
            var result = new ModelTypes.TypeInfo[types.Length];
            for (int i = 0; i < types.Length; i++) result[i] = ImportType(types[i]);

            // For [int, T] with T imported as string, changed becomes true and the new array is
            // returned; otherwise the caller gets its own array back.
            bool changed = false;
            for (int i = 0; i < types.Length; i++) changed |= types[i] != result[i];

            return changed ? result : types;
        }
    }

}


namespace Metadata.Helpers
{
    internal class TypeLookup : Rewriting.PassthroughNode
    {
        public TypeLookup(TypeParameterDeclarations.CallNode parameter, Context.SourceLocation location)
            : base(parameter.Type, location)
        {
        }
    }
}
