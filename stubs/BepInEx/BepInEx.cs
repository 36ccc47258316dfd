/*
 * Stands in for BepInEx, the plug-in loader: BaseUnityPlugin, the MonoBehaviour that a plug-in
 * class derives from, and the BepInPlugin attribute that names it. The chainloader itself (find the
 * marked class, add it to a new GameObject) is in stubs/GameHost.
 */
using System;
using UnityEngine;

namespace BepInEx
{
    public abstract class BaseUnityPlugin : MonoBehaviour
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class BepInPlugin : Attribute
    {
        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.GUID = GUID;
            this.Name = Name;
            this.Version = new Version(Version);
        }

        public string GUID { get; protected set; }

        public string Name { get; protected set; }

        public Version Version { get; protected set; }
    }
}

namespace BepInEx.Configuration
{
    /// <summary>
    /// BepInEx's settings file. The compiler's IlEmit/EmitNode.cs imports this namespace and uses
    /// nothing from it, so the class stands only for the namespace.
    /// </summary>
    public class ConfigFile
    {
    }
}
