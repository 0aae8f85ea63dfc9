// Stand-in of the Unity engine: Transform and RectTransform (hierarchy, local values; nothing is laid out).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform m_Parent;
        [NonSerialized] internal List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Quaternion localRotation { get; set; } = Quaternion.identity;

        public Transform parent { get { return m_Parent; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }

        /// <summary>Finds a descendant by a relative path "a/b" (inactive ones too), or null.</summary>
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                t = t.children.Find(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }

        public void SetParent(Transform p) { SetParent(p, true); }

        /// <summary>
        /// worldPositionStays is ignored and the local values never change. Unity, when it is true,
        /// rewrites the local values so that the world position stays the same.
        /// </summary>
        public void SetParent(Transform p, bool worldPositionStays)
        {
            Siblings().Remove(this);
            m_Parent = p;
            if (p != null) Scene.SetInScene(go, p.go.inScene);
            if (p != null || go.inScene) Siblings().Add(this);
            Scene.Refresh(go);
        }

        public void SetAsLastSibling()
        {
            List<Transform> list = Siblings();
            if (list.Remove(this)) list.Add(this);
        }

        private List<Transform> Siblings() { return m_Parent != null ? m_Parent.children : Scene.roots; }

        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
    }

    /// <summary>Every object's transform is one. rect is (0, 0, sizeDelta).</summary>
    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; }
        public Vector2 anchoredPosition { get; set; }
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        /// <summary>
        /// x and y stay 0 whatever the pivot. Unity's rect starts at minus pivot times size, for
        /// example (-50, -50) for a 100 by 100 rect with the centre pivot.
        /// </summary>
        public Rect rect { get { return new Rect(0, 0, sizeDelta.x, sizeDelta.y); } }
    }
}
