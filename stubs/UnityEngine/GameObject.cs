// Stand-in for Unity's GameObject (UnityEngine), written for this project.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        // Live objects in creation order.
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal SceneData ownScene;
        internal bool active = true;
        Transform tr;

        // Reading it off a destroyed object throws, as in Unity.
        public Transform transform { get => destroyed ? throw new MissingReferenceException(this) : tr; private set => tr = value; }
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public GameObject gameObject => this;

        public GameObject() : this("New Game Object") { }

        // Belongs to the scene being built while a builder runs, else to the active scene.
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            ownScene = SceneManager.Current;
            transform = new Transform();
            Attach(transform);
            all.Add(this);
            foreach (var t in components) AddComponent(t);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parentT is null || transform.parentT.go.activeInHierarchy);

        public Scene scene => new Scene(Root().ownScene);

        internal GameObject Root()
        {
            Transform t = transform;
            while (!(t.parentT is null)) t = t.parentT;
            return t.go;
        }

        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            RefreshTree();
        }

        internal void RefreshTree()
        {
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour m) m.Refresh();
            foreach (var child in transform.children.ToArray()) child.go.RefreshTree();
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>
        /// There is no DisallowMultipleComponent check here, so a second such component is added
        /// like any other, where Unity logs an error and returns null.
        /// </summary>
        public Component AddComponent(Type componentType)
        {
            var c = (Component)Activator.CreateInstance(componentType);
            if (c is Transform t)
            {
                // A RectTransform takes the place of the plain Transform.
                t.go = this;
                t.TakeOver(transform);
                transform.destroyed = true;
                components[0] = t;
                transform = t;
                return t;
            }
            Attach(c);
            return c;
        }

        internal void Attach(Component c)
        {
            c.go = this;
            components.Add(c);
            if (c is MonoBehaviour m)
            {
                MonoBehaviour.all.Add(m);
                m.Refresh();
            }
        }

        public T GetComponent<T>()
        {
            foreach (var c in components)
                if (c is T t) return t;
            return default;
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in components)
                if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            var r = new List<T>();
            foreach (var c in components)
                if (c is T t) r.Add(t);
            return r.ToArray();
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            if (!includeInactive && !activeInHierarchy) return default;
            T c = GetComponent<T>();
            if (c != null) return c;
            foreach (var child in transform.children)
            {
                c = child.go.GetComponentInChildren<T>(includeInactive);
                if (c != null) return c;
            }
            return default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var r = new List<T>();
            Collect(r, includeInactive);
            return r.ToArray();
        }

        void Collect<T>(List<T> r, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return;
            foreach (var c in components)
                if (c is T t) r.Add(t);
            foreach (var child in transform.children) child.go.Collect(r, includeInactive);
        }

        public bool CompareTag(string tag) => this.tag == tag;

        /// <summary>
        /// A message that no script method takes does nothing in this stub, while Unity's default
        /// RequireReceiver option logs an error when no receiver is found.
        /// </summary>
        public void SendMessage(string methodName) => Send(methodName, false, null);
        public void SendMessage(string methodName, object value) => Send(methodName, true, value);
        public void BroadcastMessage(string methodName) => Broadcast(methodName, false, null);
        public void BroadcastMessage(string methodName, object parameter) => Broadcast(methodName, true, parameter);

        // Every script on an active object gets the message, enabled or not.
        void Send(string methodName, bool hasArg, object arg)
        {
            if (!activeInHierarchy) return;
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour m && !m.destroyed) Messages.Send(m, methodName, hasArg, arg);
        }

        void Broadcast(string methodName, bool hasArg, object arg)
        {
            Send(methodName, hasArg, arg);
            foreach (var child in transform.children.ToArray()) child.go.Broadcast(methodName, hasArg, arg);
        }

        /// <summary>
        /// Only an exact name matches here, while Unity's Find also takes a path with '/' and walks
        /// the hierarchy by it.
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (var g in all)
                if (g.name == name && g.activeInHierarchy) return g;
            return null;
        }

        /// <summary>
        /// A tag that is not defined gives null here, and an empty array from
        /// FindGameObjectsWithTag, unlike Unity, which throws a UnityException for it.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (var g in all)
                if (g.tag == tag && g.activeInHierarchy) return g;
            return null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var r = new List<GameObject>();
            foreach (var g in all)
                if (g.tag == tag && g.activeInHierarchy) r.Add(g);
            return r.ToArray();
        }

        internal void Kill()
        {
            transform.parentT?.children.Remove(transform);
            KillTree();
        }

        void KillTree()
        {
            foreach (var c in components.ToArray())
                if (!(c is Transform)) c.Kill();
            foreach (var child in transform.children.ToArray()) child.go.KillTree();
            transform.destroyed = true;
            destroyed = true;
            all.Remove(this);
        }
    }
}
