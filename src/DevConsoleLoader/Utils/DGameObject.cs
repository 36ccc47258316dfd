/*
 * Builds a snapshot tree of a GameObject. Children are copied first, depth first and in sibling
 * order. Then each component goes through DComponent.FromObject and the transform through
 * DTransform.Copy. The whole hierarchy below the given object is walked.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DevConsoleLoader.Utils;

[Serializable]
public class DGameObject
{
    public DGameObject[] Children;

    public DComponent[] Components;

    public string Name;

    public DTransform Transform;

    public static DGameObject Copy(GameObject go)
    {
        List<DGameObject> list = new List<DGameObject>();
        for (int i = 0; i < go.transform.childCount; i++)
        {
            Transform child = go.transform.GetChild(i);
            if (go.transform != child)
            {
                // Recursion gives each child its own full subtree inside Children, in GetChild
                // order.
                list.Add(Copy(go.transform.GetChild(i).gameObject));
            }
        }
        Component[] components = go.GetComponents<Component>();
        List<DComponent> comps = new List<DComponent>(components.Length);
        for (int j = 0; j < components.Length; j++)
        {
            if (components[j] != null)
            {
                comps.Add(DComponent.FromObject(components[j]));
            }
        }
        return new DGameObject
        {
            Children = list.ToArray(),
            Components = comps.ToArray(),
            Name = go.name,
            Transform = DTransform.Copy(go.transform)
        };
    }
}
