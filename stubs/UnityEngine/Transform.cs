// Stand-in for Unity's Transform and RectTransform (UnityEngine), written for this project.
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 lp;
        Quaternion lr = Quaternion.identity;
        Vector3 ls = Vector3.one;

        public Vector3 localPosition { get => lp; set => lp = value; }
        public Quaternion localRotation { get => lr; set => lr = value; }
        public Vector3 localScale { get => ls; set => ls = value; }

        // World values go through the parents' position, rotation and scale.
        public Vector3 position
        {
            get => parentT is null ? lp : parentT.TransformPoint(lp);
            set => lp = parentT is null ? value : parentT.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentT is null ? lr : parentT.rotation * lr;
            set => lr = parentT is null ? value : Quaternion.Inverse(parentT.rotation) * value;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => parentT is null ? ls : Vector3.Scale(parentT.lossyScale, ls);

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 w = lp + lr * Vector3.Scale(ls, p);
            return parentT is null ? w : parentT.TransformPoint(w);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (!(parentT is null)) p = parentT.InverseTransformPoint(p);
            Vector3 v = Quaternion.Inverse(lr) * (p - lp);
            return new Vector3(v.x / ls.x, v.y / ls.y, v.z / ls.z);
        }

        public Transform parent { get => parentT; set => SetParent(value, true); }

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, parentT)) return;
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            SceneData scene = go.Root().ownScene;
            parentT?.children.Remove(this);
            parentT = p;
            if (p is null) go.ownScene = scene;
            else p.children.Add(this);
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                Vector3 s = p is null ? Vector3.one : p.lossyScale;
                ls = new Vector3(ws.x / s.x, ws.y / s.y, ws.z / s.z);
            }
            go.RefreshTree();
        }

        public int childCount => children.Count;
        /// <summary>
        /// A bad index throws the list's ArgumentOutOfRangeException here; Unity throws a
        /// UnityException saying the child is out of bounds.
        /// </summary>
        public Transform GetChild(int index) => children[index];

        public void Translate(Vector3 translation) => position += rotation * translation;

        internal void TakeOver(Transform old)
        {
            lp = old.lp;
            lr = old.lr;
            ls = old.ls;
            parentT = old.parentT;
            if (!(parentT is null)) parentT.children[parentT.children.IndexOf(old)] = this;
            foreach (var c in old.children)
            {
                c.parentT = this;
                children.Add(c);
            }
        }
    }

    /// <summary>
    /// This adds nothing to Transform here; Unity's RectTransform adds members for the rect,
    /// anchors, pivot and size.
    /// </summary>
    public sealed class RectTransform : Transform { }
}
