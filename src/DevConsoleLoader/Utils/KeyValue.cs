/*
 * Pairs a member name with its text value, as DComponent builds for each field and property.
 */
using System;

namespace DevConsoleLoader.Utils;

[Serializable]
public class KeyValue
{
    public string Key;

    public string Value;

    public static KeyValue Create(string key, string value)
    {
        return new KeyValue
        {
            Key = key,
            Value = value
        };
    }
}
