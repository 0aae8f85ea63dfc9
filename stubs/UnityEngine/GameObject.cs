// Stand-in of the Unity engine: GameObject (active state, tag, components).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [NonSerialized] internal List<Component> components = new List<Component>();
        /// <summary>inScene: part of the scene (not a prefab asset); activeH: active in hierarchy, messages sent.</summary>
        [NonSerialized] internal bool inScene, activeH;
        [NonSerialized] internal bool active = true;

        /// <summary>
        /// Any string is accepted here, whereas Unity throws when the tag is not defined in its tag
        /// manager.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public GameObject() : this("New Game Object") { }

        /// <summary>A new object is an active scene root.</summary>
        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            // Every object starts with a RectTransform, where a new Unity GameObject gets a plain
            // Transform.
            components.Add(new RectTransform { go = this });
            this.inScene = activeH = inScene;
            if (inScene) Scene.roots.Add(transform);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy { get { return activeH; } }

        public void SetActive(bool value)
        {
            Alive();
            if (active == value) return;
            active = value;
            Scene.Refresh(this);
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            Alive();
            foreach (Component c in components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            Alive();
            Component c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            if (activeH && c is MonoBehaviour b) Scene.Wake(b);
            return c;
        }
    }
}
