// Stand-in of the Unity engine: Component, Behaviour and MonoBehaviour (scripts derive from it).
using System;
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        [NonSerialized] internal GameObject go;

        public GameObject gameObject { get { Alive(); return go; } }
        public Transform transform { get { Alive(); return go.transform; } }
        public string tag { get { return go.tag; } set { go.tag = value; } }
        public override string name { get { return go.name; } set { go.name = value; } }
        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public Component GetComponent(Type type) { return go.GetComponent(type); }
    }

    public class Behaviour : Component
    {
        private bool m_Enabled = true;

        /// <summary>Toggling sends OnEnable/OnDisable to a script whose object is active.</summary>
        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (this is MonoBehaviour b && b.awoken) Scene.Notify(b);
            }
        }

        public bool isActiveAndEnabled { get { return m_Enabled && go.activeH; } }
    }

    /// <summary>Messages (Awake, OnEnable, Start, Update, OnDisable, OnDestroy) are found by reflection (Scene.Send).</summary>
    public class MonoBehaviour : Behaviour
    {
        /// <summary>awoken: Awake sent; started: Start sent; on: OnEnable sent and no OnDisable since.</summary>
        [NonSerialized] internal bool awoken, started, on;

        public Coroutine StartCoroutine(IEnumerator routine) { return Coroutines.Start(this, routine); }
        public void StopCoroutine(IEnumerator routine) { Coroutines.Stop(this, routine); }
        public void StopCoroutine(Coroutine routine) { Coroutines.Finish(routine); }
        public void StopAllCoroutines() { Coroutines.StopAll(this); }
    }
}
