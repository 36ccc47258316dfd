/*
 * The variables an interactive session has declared so far: each name maps to its field
 * descriptor and the runtime field that holds its value. Names the session has not declared are
 * looked up as usual.
 */
using System.Collections.Generic;
using System.Reflection;
using Tuples;

namespace ModuleCompilation
{
    public class GlobalFields
    {
        private readonly Dictionary<string, Pair<ModelFields.CallbackHandle, FieldInfo>> fields = new Dictionary<string, Pair<ModelFields.CallbackHandle, FieldInfo>>();

        public void Add(string name, ModelFields.CallbackHandle field, FieldInfo info)
        {
            fields[name] = new Pair<ModelFields.CallbackHandle, FieldInfo>(field, info);
        }

        /// <summary>
        /// The field declared under name, or null.
        /// </summary>
        public Pair<ModelFields.CallbackHandle, FieldInfo> Find(string name)
        {
            Pair<ModelFields.CallbackHandle, FieldInfo> field;
            return fields.TryGetValue(name, out field) ? field : null;
        }
    }
}
