/*
 * Renders an object's public properties as indented "name: value" lines, and offers reflection
 * shortcuts that read and write fields and properties whatever their visibility. Dump gets its
 * text from GetPropertyValues, which calls every public property getter and turns each value into
 * a string. GetPropertyValue and SetPropertyValue both find their property through
 * GetPropertyInfo, which walks up the base-type chain.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

using BepInEx;

using DevConsole;

using UnityEngine;
using UnityEngine.UI;
namespace DevConsoleLoader.MainMenu
{
    public static class ObjectExtensions
    {
        /// <summary>
        /// indentsize counts two-space steps, so 2 puts four spaces before every line; a null obj
        /// returns "(null)" with no indent.
        /// </summary>
        public static string Dump(this object obj, int indentsize = 0)
        {
            string ret = "";
            string indent = "";
            for (int i = 1;i <= indentsize;i++)
            {
                indent += "  ";
            }
            if(obj == null)
            {
                return "(null)";
            }
            var Properties = obj.GetPropertyValues();
            foreach (var Property in Properties)
            {
                if (Property.Key != null)
                {
                    // Every line ends in "\n", the last one too, and a null property value shows
                    // as nothing after "name: ".
                    ret = ret + indent + Property.Key + ": " + Property.Value + ("\n");
                }
            }
            return ret;
        }
        private static Dictionary<string, string> GetPropertyValues(this object a)
        {
            Dictionary<string, string> dict = new Dictionary<string, string>();

            if (a == null)
            {
                return dict;
            }

            PropertyInfo[] properties = a.GetType().GetProperties();

            foreach (PropertyInfo property in properties)
            {
                if (property.GetIndexParameters().Length > 0)
                {
                    continue;
                }
                // Every non-indexer getter really runs, so a getter that throws makes the whole
                // Dump call throw.
                var value = property.GetValue(a, new object[] { });
                string o = value != null ? value.ToString() : "";
                dict.Add(property.Name, o);
            }

            return dict;
        }
    }
    public static class ReflectionHelper
    {
        /// <summary>
        /// An unknown name leaves field null, so GetValue throws NullReferenceException; a value of
        /// another type makes the cast throw InvalidCastException.
        /// </summary>
        public static T GetFieldValue<T>(this object obj, string name)
        {
            BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            FieldInfo field = obj.GetType().GetField(name, flags);
            return (T)field.GetValue(obj);
        }
        /// <summary>
        /// Returns the FieldInfo itself, not a value, and gives null when no field has that name.
        /// </summary>
        public static FieldInfo GetFieldValue(this Type type, string fieldName)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            var field = type.GetField(fieldName, flags);
            return field;
        }
        public static FieldInfo[] GetAllFields(this Type type)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            var field = type.GetFields(flags);
            return field;
        }
        public static object GetPropertyValue(this object obj, string propertyName)
        {
            if (obj == null) { throw new ArgumentNullException("obj"); }
            Type objType = obj.GetType();
            PropertyInfo propInfo = GetPropertyInfo(objType, propertyName);
            if (propInfo == null) { throw new ArgumentOutOfRangeException("propertyName", string.Format("Couldn't find property {0} in type {1}", propertyName, objType.FullName)); }
            return propInfo.GetValue(obj, null);
        }

        public static void SetPropertyValue(this object obj, string propertyName, object val)
        {
            if (obj == null) { throw new ArgumentNullException("obj"); }
            Type objType = obj.GetType();
            PropertyInfo propInfo = GetPropertyInfo(objType, propertyName);
            if (propInfo == null) { throw new ArgumentOutOfRangeException("propertyName", string.Format("Couldn't find property {0} in type {1}", propertyName, objType.FullName)); }
            propInfo.SetValue(obj, val, null);
        }
        /// <summary>
        /// GetProperty with these flags does not return private properties declared on a base
        /// class, so the loop asks each BaseType in turn. For example, a private property declared
        /// on base B is found when D is searched on the second pass, and the loop gives null after
        /// object.
        /// </summary>
        private static PropertyInfo GetPropertyInfo(Type type, object propertyName)
        {
            PropertyInfo propInfo = null;
            do
            {
                propInfo = type.GetProperty((string)propertyName,
                         BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                type = type.BaseType;
            }
            while (type != null && propInfo == null);
            return propInfo;
        }
    }
}
