// Stand-in of the Unity engine: UnityEngine.Object (names, instance ids, Instantiate, Destroy, "fake null").
using System;

namespace UnityEngine
{
    /// <summary>Marks a non-public script field that Instantiate copies, as Unity's serializer does.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    public class Object
    {
        private static int lastId;
        [NonSerialized] private int id = ++lastId;
        [NonSerialized] internal bool destroyed;
        private string m_Name = "";

        public virtual string name { get { return m_Name; } set { m_Name = value; } }
        public int GetInstanceID() { return id; }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }
        public override int GetHashCode() { return id; }

        private static bool Dead(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        /// <summary>As in Unity, a destroyed object equals null.</summary>
        public static bool operator ==(Object a, Object b) { return ReferenceEquals(a, b) || (Dead(a) && Dead(b)); }
        public static bool operator !=(Object a, Object b) { return !(a == b); }

        /// <summary>As in Unity, a destroyed object can no longer be used.</summary>
        internal void Alive()
        {
            if (destroyed) throw new MissingReferenceException("The object of type '" + GetType().Name + "' has been destroyed but you are still trying to access it.");
        }

        public static T Instantiate<T>(T original) where T : Object { return Instantiate(original, null); }

        /// <summary>Clones the original's whole hierarchy (see Scene.Clone); returns the clone of the original.</summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            GameObject go = original as GameObject ?? (original as Component)?.gameObject;
            if (go == null) throw new ArgumentException("Instantiate: not a GameObject or Component: " + original);
            return (T)Scene.Clone(go, parent)[original];
        }

        /// <summary>Destroyed at the end of the frame, as in Unity; until then the object is still usable.</summary>
        public static void Destroy(Object obj)
        {
            if (obj != null && !Scene.doomed.Contains(obj)) Scene.doomed.Add(obj);
        }

        public static void DestroyObject(Object obj) { Destroy(obj); }
    }

    public class MissingReferenceException : Exception
    {
        public MissingReferenceException(string message) : base(message) { }
    }
}
