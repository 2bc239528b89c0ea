// Stand-in for Unity's Component, Behaviour and MonoBehaviour (UnityEngine), written for this project.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;

        /// <summary>
        /// Unity throws MissingReferenceException when a destroyed component is used; this stub
        /// keeps go after Kill, so gameObject, tag, name and the GetComponent and message calls
        /// still work on it, and only transform checks.
        /// </summary>
        public GameObject gameObject => go;
        public Transform transform => destroyed ? throw new MissingReferenceException(this) : go.transform;
        public string tag { get => go.tag; set => go.tag = value; }
        public override string name { get => go?.name; set => go.name = value; }

        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(Type type) => go.GetComponent(type);
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public bool TryGetComponent<T>(out T component) => go.TryGetComponent(out component);
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
        public bool CompareTag(string tag) => go.tag == tag;
        public void SendMessage(string methodName) => go.SendMessage(methodName);
        public void SendMessage(string methodName, object value) => go.SendMessage(methodName, value);
        public void BroadcastMessage(string methodName) => go.BroadcastMessage(methodName);
        public void BroadcastMessage(string methodName, object parameter) => go.BroadcastMessage(methodName, parameter);

        internal virtual void Kill()
        {
            go.components.Remove(this);
            destroyed = true;
        }
    }

    public class Behaviour : Component
    {
        internal bool enabledValue = true;

        public bool enabled
        {
            get => enabledValue;
            set
            {
                if (enabledValue == value) return;
                enabledValue = value;
                (this as MonoBehaviour)?.Refresh();
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        // Live scripts in creation order.
        internal static readonly List<MonoBehaviour> all = new List<MonoBehaviour>();
        internal bool awoken, started, on, queued, dying;

        // Awake once the object is first active; OnEnable/OnDisable as active-and-enabled changes.
        internal void Refresh()
        {
            if (dying) return;
            if (Engine.suspend > 0)
            {
                if (!queued) { queued = true; Engine.deferred.Add(this); }
                return;
            }
            bool act = go.activeInHierarchy;
            if (!act) Coroutine.StopAll(this);
            if (act && !awoken)
            {
                awoken = true;
                Messages.Call(this, "Awake");
                if (destroyed) return;
            }
            bool now = act && enabledValue;
            if (now == on) return;
            on = now;
            Messages.Call(this, now ? "OnEnable" : "OnDisable");
        }

        internal override void Kill()
        {
            dying = true;
            Coroutine.StopAll(this);
            if (on) { on = false; Messages.Call(this, "OnDisable"); }
            if (awoken) Messages.Call(this, "OnDestroy");
            destroyed = true;
            all.Remove(this);
            go.components.Remove(this);
        }

        // Runs to the first yield at once; none starts on an inactive object.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // On an inactive object or a dying script this returns null with nothing logged, while
            // Unity also logs an error when the object is inactive.
            if (dying || !go.activeInHierarchy) return null;
            return Coroutine.Start(this, routine);
        }

        public void StopCoroutine(Coroutine routine) => routine.Stop();

        public void StopAllCoroutines() => Coroutine.StopAll(this);

        public static void print(object message) => Debug.Log(message);
    }

    // Finds and calls script methods by name, private ones too.
    internal static class Messages
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();

        internal static object Call(MonoBehaviour b, string name)
        {
            var key = (b.GetType(), name);
            if (!cache.TryGetValue(key, out var m))
            {
                for (Type t = key.Item1; m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethod(name, Flags, null, Type.EmptyTypes, null);
                cache[key] = m;
            }
            return m == null ? null : Engine.Invoke(m, b, null);
        }

        // With an argument, a one-parameter method that takes it is preferred; else the parameterless one.
        internal static void Send(MonoBehaviour b, string name, bool hasArg, object arg)
        {
            MethodInfo best = null;
            object[] args = null;
            for (Type t = b.GetType(); best == null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var m in t.GetMethods(Flags))
                {
                    if (m.Name != name) continue;
                    var ps = m.GetParameters();
                    if (ps.Length == 1 && (hasArg ? arg == null || ps[0].ParameterType.IsInstanceOfType(arg) : ps[0].HasDefaultValue))
                    {
                        best = m;
                        args = new[] { hasArg ? arg : ps[0].DefaultValue };
                        break;
                    }
                    if (ps.Length == 0 && best == null) best = m;
                }
            if (best != null) Engine.Invoke(best, b, args);
        }
    }
}
