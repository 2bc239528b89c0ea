// Stand-in for Unity's base Object (UnityEngine): identity, destroy, instantiate, find; written for this project.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        internal static int nextId;
        internal int id = ++nextId;
        internal bool destroyed;
        string objName;

        public virtual string name { get => objName; set => objName = value; }

        public int GetInstanceID() => id;

        // A destroyed object equals null, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            bool an = a is null, bn = b is null;
            if (an || bn) return an && bn || an && b.destroyed || bn && a.destroyed;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;
        public override bool Equals(object o) => o is Object u ? this == u : o == null && destroyed;
        public override int GetHashCode() => id;
        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static void Destroy(Object obj, float t = 0f)
        {
            if (obj is null) return;
            Engine.pendingDestroy.Add((obj, t > 0 ? Time.Now + t : double.MinValue));
        }

        internal static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            // A Transform is skipped here without any message. Unity refuses to destroy a
            // Transform and logs an error.
            if (o is GameObject g) g.Kill();
            else if (o is Component c) { if (!(c is Transform)) c.Kill(); }
            else o.destroyed = true;
        }

        // Only root objects (or components on them) move to the kept scene, as in Unity.
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject g = target as GameObject ?? (target as Component)?.gameObject;
            if (g is null || !(g.transform.parentT is null)) return;
            g.ownScene = SceneManager.Kept;
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, Quaternion.identity);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Clone(original, position, rotation);

        // Copies the object tree and its components; references into the copied tree point to the copies.
        static Object Clone(Object original, Vector3? position, Quaternion rotation)
        {
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src is null)
            {
                var o = (Object)original.MemberwiseClone();
                o.id = ++nextId;
                o.name = original.name + "(Clone)";
                return o;
            }
            var map = new Dictionary<Object, Object>();
            Engine.suspend++;
            GameObject copy = CopyTree(src, map);
            foreach (var pair in map)
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
            copy.name = src.name + "(Clone)";
            if (position != null)
            {
                copy.transform.position = position.Value;
                copy.transform.rotation = rotation;
            }
            Engine.suspend--;
            Engine.Flush();
            return map[original];
        }

        static GameObject CopyTree(GameObject g, Dictionary<Object, Object> map)
        {
            var c = new GameObject(g.name) { tag = g.tag, layer = g.layer };
            c.active = g.active;
            Transform t = g.transform;
            if (t is RectTransform) c.AddComponent(typeof(RectTransform));
            c.transform.localPosition = t.localPosition;
            c.transform.localRotation = t.localRotation;
            c.transform.localScale = t.localScale;
            map[g] = c;
            map[t] = c.transform;
            foreach (var k in g.components)
            {
                if (k is Transform) continue;
                var n = (Component)Activator.CreateInstance(k.GetType());
                c.Attach(n);
                map[k] = n;
            }
            foreach (var child in t.children) CopyTree(child.gameObject, map).transform.SetParent(c.transform, false);
            return c;
        }

        // Scripts copy their serialized fields (public or [SerializeField]); stand-in components copy all they hold.
        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            bool script = from is MonoBehaviour;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(flags))
                {
                    if (script && (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute)))) continue;
                    f.SetValue(to, CopyValue(f.GetValue(from), map));
                }
            if (from is Behaviour b) ((Behaviour)to).enabledValue = b.enabledValue;
        }

        static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            if (v is Array a)
            {
                var r = (Array)a.Clone();
                for (int i = 0; i < r.Length; i++) r.SetValue(CopyValue(a.GetValue(i), map), i);
                return r;
            }
            if (v is IList l && v.GetType().IsGenericType)
            {
                var r = (IList)Activator.CreateInstance(v.GetType());
                foreach (var x in l) r.Add(CopyValue(x, map));
                return r;
            }
            // Any other reference, such as an instance of a plain serializable class, is shared
            // between original and copy here. Unity's Instantiate gives the copy its own instance
            // of such a field.
            return v;
        }

        // Objects on active game objects, in creation order.
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var r = new List<T>();
            foreach (var g in GameObject.all)
            {
                if (!g.activeInHierarchy) continue;
                if (g is T tg) r.Add(tg);
                foreach (var c in g.components)
                    if (c is T tc) r.Add(tc);
            }
            return r.ToArray();
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            var all = FindObjectsOfType<T>();
            return all.Length > 0 ? all[0] : null;
        }
    }

    // Thrown when a destroyed object is still used, as in Unity.
    public class MissingReferenceException : SystemException
    {
        public MissingReferenceException(Object o)
            : base("The object of type '" + o.GetType().Name + "' has been destroyed but you are still trying to access it.") { }
    }
}
