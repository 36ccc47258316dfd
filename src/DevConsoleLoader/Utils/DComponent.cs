/*
 * Turns one Unity component into a DComponent by reading every public field and property through
 * reflection. Each value is stored as its ToString text, or as "NULL" when the value is null.
 * DGameObject calls it once per component, so the result holds only strings and no reference to
 * the live object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DevConsoleLoader.Utils;

[Serializable]
public class DComponent
{
    public string Name;

    public string Tag;

    public KeyValue[] Fields;

    public KeyValue[] Properties;

    internal static DComponent FromObject(object comp)
    {
        Type type = comp.GetType();
        // GetFields and GetProperties with no binding flags return public members only, both
        // instance and static.
        System.Reflection.FieldInfo[] fields = type.GetFields();
        System.Reflection.PropertyInfo[] props = type.GetProperties();
        List<KeyValue> flds = new List<KeyValue>();
        List<KeyValue> prps = new List<KeyValue>();
        object value;
        for (int i = 0; i < fields.Length; i++)
        {
            System.Reflection.FieldInfo fieldInfo = fields[i];
            // A member whose read throws, such as an indexer or a failing getter, is left out
            // instead of ending the whole snapshot.
            try
            {
                value = fieldInfo.GetValue(comp);
                flds.Add(KeyValue.Create(fieldInfo.Name, (value != null) ? value.ToString() : "NULL"));
            }
            catch
            {
            }
        }
        for (int i = 0; i < props.Length; i++)
        {
            System.Reflection.PropertyInfo propertyInfo = props[i];
            try
            {
                value = propertyInfo.GetValue(comp, null);
                prps.Add(KeyValue.Create(propertyInfo.Name, (value != null) ? value.ToString() : "NULL"));
            }
            catch
            {
            }
        }
        // The cast means comp must be a UnityEngine.Object, whose name labels the entry.
        return new DComponent
        {
            Name = ((UnityEngine.Object)comp).name,
            Fields = flds.ToArray(),
            Properties = prps.ToArray()
        };
    }
}
