/*
 * Maps the type parameters of a method to the type parameters that stand for them in a generated
 * type. Types that are not mapped stay as they are.
 */
using System.Collections.Generic;
using ModelTypes;

namespace Targets
{
    public class TypeMap
    {
        private readonly Dictionary<TypeInfo, TypeInfo> map = new Dictionary<TypeInfo, TypeInfo>();

        public void Add(TypeInfo from, TypeInfo to)
        {
            map[from] = to;
        }

        public TypeInfo Map(TypeInfo type)
        {
            TypeInfo mapped;
            if (type != null && map.TryGetValue(type, out mapped))
                return mapped;
            return type;
        }

        public TypeInfo Substitute(TypeInfo type)
        {
            return Map(type);
        }

        /// <summary>
        /// Gives back the same array when no element changes, so callers can tell by reference
        /// whether anything was mapped.
        /// </summary>
        public TypeInfo[] MapAll(TypeInfo[] types)
        {
            TypeInfo[] result = types;
            for (int i = 0; i < types.Length; i++)
            {
                TypeInfo mapped = Map(types[i]);
                if (mapped == types[i])
                    continue;
                if (result == types)
                    result = (TypeInfo[])types.Clone();
                result[i] = mapped;
            }
            return result;
        }
    
        /// <summary>
        /// Map under the name the iterator class maps its element type by.
        /// </summary>
        public TypeInfo ydQz2otHGr(TypeInfo type)
        {
            return Map(type);
        }
    }
}
