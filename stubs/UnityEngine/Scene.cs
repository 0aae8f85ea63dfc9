// Stand-in of the Unity engine: the one scene, its messages to scripts, activation, cloning and destruction.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Scene
    {
        internal static readonly List<Transform> roots = new List<Transform>();
        /// <summary>Scripts that got Awake and are not destroyed: the ones the frame updates.</summary>
        internal static readonly List<MonoBehaviour> live = new List<MonoBehaviour>();
        internal static readonly List<Object> doomed = new List<Object>();
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Every scene object, parents before children; activeOnly skips inactive subtrees.</summary>
        internal static IEnumerable<GameObject> All(bool activeOnly)
        {
            foreach (Transform r in roots.ToArray())
                foreach (GameObject go in Tree(r, activeOnly)) yield return go;
        }

        private static IEnumerable<GameObject> Tree(Transform t, bool activeOnly)
        {
            if (activeOnly && !t.go.activeSelf) yield break;
            yield return t.go;
            foreach (Transform c in t.children.ToArray())
                foreach (GameObject go in Tree(c, activeOnly)) yield return go;
        }

        /// <summary>Calls a parameterless message method (any visibility, most derived first); logs what it throws.</summary>
        internal static void Send(MonoBehaviour b, string message)
        {
            Type type = b.GetType();
            if (!messages.TryGetValue((type, message), out MethodInfo m))
            {
                for (Type t = type; m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                messages[(type, message)] = m;
            }
            if (m == null) return;
            try
            {
                // Any message returning IEnumerator runs as a coroutine, Awake included, whereas
                // Unity cannot run Awake as a coroutine.
                if (m.Invoke(b, null) is IEnumerator routine) b.StartCoroutine(routine);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        internal static void Wake(MonoBehaviour b)
        {
            if (!b.awoken)
            {
                b.awoken = true;
                live.Add(b);
                Send(b, "Awake");
            }
            Notify(b);
        }

        /// <summary>Sends OnEnable or OnDisable when enabled-and-active differs from what the script was last told.</summary>
        internal static void Notify(MonoBehaviour b)
        {
            bool want = b.enabled && b.go.activeH && !b.destroyed;
            if (want == b.on) return;
            b.on = want;
            Send(b, want ? "OnEnable" : "OnDisable");
        }

        /// <summary>After a change of active state or parent: Awake/OnEnable or OnDisable down the subtree. As in Unity,
        /// the whole subtree takes its new state before the first message, so a parent's OnEnable sees its children
        /// active.</summary>
        internal static void Refresh(GameObject go)
        {
            List<GameObject> changed = new List<GameObject>();
            Mark(go, changed);
            foreach (GameObject g in changed)
                foreach (Component c in g.components.ToArray())
                {
                    if (!(c is MonoBehaviour b) || b.destroyed) continue;
                    if (g.activeH) Wake(b);
                    else
                    {
                        Notify(b);
                        Coroutines.StopAll(b);
                    }
                }
        }

        private static void Mark(GameObject go, List<GameObject> changed)
        {
            Transform p = go.transform.m_Parent;
            bool now = go.inScene && go.active && !go.destroyed && (p == null || p.go.activeH);
            if (now == go.activeH) return;
            go.activeH = now;
            changed.Add(go);
            foreach (Transform child in go.transform.children) Mark(child.go, changed);
        }

        internal static void SetInScene(GameObject go, bool inScene)
        {
            if (go.inScene == inScene) return;
            go.inScene = inScene;
            foreach (Transform child in go.transform.children) SetInScene(child.go, inScene);
        }

        /// <summary>
        /// Clones a hierarchy as Instantiate does: new component instances, serialized fields copied with references
        /// inside the hierarchy remapped, UnityEvents fresh but for their persistent calls; then the clone joins the scene (Awake/OnEnable if active).
        /// </summary>
        internal static Dictionary<Object, Object> Clone(GameObject original, Transform parent)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject root = CloneTree(original, map);
            foreach (KeyValuePair<Object, Object> pair in map)
                if (pair.Key is Component c) CopyFields(c, (Component)pair.Value, map);
            if (parent != null) root.transform.SetParent(parent);
            else
            {
                SetInScene(root, true);
                roots.Add(root.transform);
                Refresh(root);
            }
            return map;
        }

        private static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            // The clone keeps its source's name, whereas Unity appends (Clone) to the name of the
            // instantiated root.
            GameObject go = new GameObject(src.name, false) { tag = src.tag, active = src.active };
            map[src] = go;
            map[src.transform] = go.transform;
            foreach (Component c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                Component d = (Component)Activator.CreateInstance(c.GetType(), true);
                d.go = go;
                go.components.Add(d);
                map[c] = d;
            }
            foreach (Transform child in src.transform.children)
            {
                Transform t = CloneTree(child.go, map).transform;
                t.m_Parent = go.transform;
                go.transform.children.Add(t);
            }
            return go;
        }

        /// <summary>Engine components copy all their state; scripts their public and [SerializeField] fields.</summary>
        private static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            for (Type t = src.GetType(); t != typeof(Component); t = t.BaseType)
            {
                bool engine = t.Assembly == typeof(Scene).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (!engine && !f.IsPublic && !f.IsDefined(typeof(SerializeField))) continue;
                    if (typeof(UnityEventBase).IsAssignableFrom(f.FieldType))
                    {
                        if (f.GetValue(dst) == null && !f.FieldType.IsAbstract) f.SetValue(dst, Activator.CreateInstance(f.FieldType));
                        foreach (var call in ((UnityEventBase)f.GetValue(src))?.persistent ?? new List<(Object, MethodInfo, object[])>())
                            ((UnityEventBase)f.GetValue(dst)).persistent.Add((map.TryGetValue(call.target, out Object m) ? m : call.target, call.method, call.args));
                    }
                    else if (Copy(f.GetValue(src), f.FieldType, map, out object v)) f.SetValue(dst, v);
                }
            }
        }

        /// <summary>Values, strings, objects (remapped) and arrays/List&lt;&gt; of them copy; other classes are not serialized.</summary>
        private static bool Copy(object value, Type type, Dictionary<Object, Object> map, out object copy)
        {
            copy = value;
            if (value == null || type.IsValueType || value is string) return true;
            if (value is Object o)
            {
                if (map.TryGetValue(o, out Object m)) copy = m;
                return true;
            }
            Type element = type.IsArray ? type.GetElementType()
                : type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
            // Fields holding other classes keep whatever the new instance set for them, whereas
            // Unity also copies the fields of classes marked Serializable.
            if (element == null || !(element.IsValueType || element == typeof(string) || typeof(Object).IsAssignableFrom(element))) return false;
            IList src = (IList)value;
            IList list = type.IsArray ? Array.CreateInstance(element, src.Count) : (IList)Activator.CreateInstance(type);
            for (int i = 0; i < src.Count; i++)
            {
                Copy(src[i], element, map, out object e);
                if (type.IsArray) list[i] = e; else list.Add(e);
            }
            copy = list;
            return true;
        }

        /// <summary>Destroys queued objects (end of frame); OnDestroy may queue more.</summary>
        internal static void Flush()
        {
            while (doomed.Count > 0)
            {
                Object[] batch = doomed.ToArray();
                doomed.Clear();
                foreach (Object o in batch) DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object o)
        {
            // A Transform given here is only marked destroyed and stays on its object, whereas
            // Unity refuses to destroy a Transform and logs an error.
            if (o == null) return;
            if (o is GameObject go)
            {
                // by reference: a destroyed transform equals every other destroyed one
                List<Transform> siblings = go.transform.m_Parent != null ? go.transform.m_Parent.children : roots;
                Teardown(go);
                siblings.RemoveAll(t => ReferenceEquals(t, go.transform));
            }
            else if (o is Component c && !(c is Transform))
            {
                Kill(c);
                c.go.components.RemoveAll(x => ReferenceEquals(x, c));
            }
            else o.destroyed = true;
        }

        private static void Teardown(GameObject go)
        {
            foreach (Component c in go.components.ToArray()) Kill(c);
            foreach (Transform child in go.transform.children.ToArray()) Teardown(child.go);
            go.destroyed = true;
            go.activeH = false;
        }

        private static void Kill(Component c)
        {
            if (c is MonoBehaviour b && !b.destroyed)
            {
                if (b.on)
                {
                    b.on = false;
                    Send(b, "OnDisable");
                }
                Coroutines.StopAll(b);
                if (b.awoken)
                {
                    Send(b, "OnDestroy");
                    live.Remove(b);
                }
            }
            c.destroyed = true;
        }
    }
}
