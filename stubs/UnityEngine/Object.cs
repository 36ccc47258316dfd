/*
 * Stands in for Unity's object model: Object (named, destroyed at the end of the frame, equal to
 * null once destroyed), GameObject with its components and Transform tree, Component, Behaviour
 * and MonoBehaviour. GameLoop keeps the live objects and calls the behaviours' messages.
 */
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        internal string objectName = "";
        internal bool destroyed;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        // Unity's fake null: a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || a.destroyed;
            bool bNull = (object)b == null || b.destroyed;
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return o != null;
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : other == null && destroyed;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        /// <summary>Marks the object for destruction at the end of the current frame.</summary>
        public static void Destroy(Object obj)
        {
            if ((object)obj != null && !obj.destroyed)
            {
                GameLoop.QueueDestroy(obj);
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null)
            {
                // This stub flags any GameObject, root or not; Unity keeps only root objects
                // across loads and warns when given a child.
                go.keptAcrossLoads = true;
            }
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (Object o in GameLoop.LiveObjects(type))
            {
                return o;
            }
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> list = new List<T>();
            foreach (Object o in GameLoop.LiveObjects(typeof(T)))
            {
                list.Add((T)o);
            }
            return list.ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool keptAcrossLoads;
        private Transform _transform;

        public GameObject() : this("New Game Object")
        {
        }

        /// <summary>A RectTransform among the types replaces the plain Transform, as in Unity.</summary>
        public GameObject(string name, params Type[] components)
        {
            objectName = name;
            bool rect = Array.IndexOf(components, typeof(RectTransform)) >= 0;
            _transform = rect ? new RectTransform() : new Transform();
            _transform.owner = this;
            this.components.Add(_transform);
            GameLoop.Register(this);
            foreach (Type type in components)
            {
                if (type != typeof(RectTransform) && type != typeof(Transform))
                {
                    AddComponent(type);
                }
            }
        }

        public Transform transform
        {
            get { return _transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public string tag { get; set; } = "Untagged";

        /// <summary>Finds a live object by name, wherever it stands in the tree.</summary>
        public static GameObject Find(string name)
        {
            // This stub compares the whole name against each live object; Unity also reads a name
            // containing '/' as a path in the hierarchy and returns only active objects.
            foreach (Object o in GameLoop.LiveObjects(typeof(GameObject)))
            {
                if (o.name == name)
                {
                    return (GameObject)o;
                }
            }
            return null;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        /// <summary>Runs Awake and then OnEnable at once; Start waits for the next frame.</summary>
        public Component AddComponent(Type componentType)
        {
            Component component = (Component)Activator.CreateInstance(componentType, true);
            component.owner = this;
            components.Add(component);
            GameLoop.Record("component + " + componentType.Name + " on \"" + name + "\"");
            GameLoop.Send(component, "Awake");
            if (component is Behaviour behaviour && behaviour.enabled && !component.destroyed)
            {
                GameLoop.Send(component, "OnEnable");
            }
            return component;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c) && !c.destroyed)
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in components)
            {
                if (c is T t && !c.destroyed)
                {
                    list.Add(t);
                }
            }
            return list.ToArray();
        }
    }

    public class Component : Object
    {
        internal GameObject owner;

        public GameObject gameObject
        {
            get { return owner; }
        }

        public Transform transform
        {
            get { return owner.transform; }
        }

        public override string name
        {
            get { return owner != null ? owner.name : objectName; }
            set { owner.name = value; }
        }

        public string tag
        {
            get { return owner.tag; }
            set { owner.tag = value; }
        }

        public T GetComponent<T>()
        {
            return owner.GetComponent<T>();
        }

    }

    public class Behaviour : Component
    {
        private bool _enabled = true;

        /// <summary>Turning a behaviour off runs OnDisable, turning it on runs OnEnable.</summary>
        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value)
                {
                    return;
                }
                _enabled = value;
                GameLoop.Send(this, value ? "OnEnable" : "OnDisable");
            }
        }
    }

    /// <summary>Its messages (Awake, OnEnable, Start, Update, OnGUI, OnDisable, OnDestroy) are
    /// found by name, whatever their visibility, and called by GameLoop.</summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool started;
    }
}
