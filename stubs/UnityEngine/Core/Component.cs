// Stand-in for UnityEngine's Component, Behaviour, MonoBehaviour and ScriptableObject.
using System;
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken;
        internal bool enabledState;
        internal bool started;
        internal bool startQueued;

        public GameObject gameObject => go;

        public Transform transform => go?.tr;

        public string tag
        {
            get { return go.m_tag; }
            // Any string is stored here, while Unity throws when the tag is not defined in the
            // project's tag list.
            set { go.m_tag = value; }
        }

        internal bool IsEnabled => this is not Behaviour b || b.m_enabled;

        public T GetComponent<T>() => go.GetComponent<T>();

        public T[] GetComponents<T>() => go.GetComponents<T>();

        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);

        public void SendMessage(string methodName, object value = null) => go.SendMessage(methodName, value);
    }

    public class Behaviour : Component
    {
        internal bool m_enabled = true;

        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                if (m_enabled == value)
                {
                    return;
                }
                m_enabled = value;
                if (awoken && !destroyed && go is not null && go.live && go.activeInHierarchy)
                {
                    if (value)
                    {
                        Engine.Wake(this);
                    }
                    else
                    {
                        Engine.Sleep(this);
                    }
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCo(this, routine);

        public Coroutine StartCoroutine(string methodName, object value = null) => StartCoroutine(Engine.Routine(this, methodName, value));

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                routine.done = true;
            }
        }

        public static void print(object message) => Debug.Log(message);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            var s = (ScriptableObject)Cloner.New(type);
            Engine.Send(s, "Awake");
            Engine.Send(s, "OnEnable");
            return s;
        }
    }
}
