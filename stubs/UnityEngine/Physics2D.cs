// Stand-in for Unity's 2D physics (UnityEngine), written for this project: ray, point and bounds queries
// against box and polygon colliders placed in world space; bodies and joints keep what is set (no simulation).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        /// <summary>
        /// Layer names come from this fixed table instead of the project's layer settings, so a
        /// layer added there gives -1 here.
        /// </summary>
        static readonly Dictionary<string, int> layers = new Dictionary<string, int>
        {
            ["Default"] = 0, ["TransparentFX"] = 1, ["Ignore Raycast"] = 2, ["Water"] = 4, ["UI"] = 5, ["RaycastMask"] = 8
        };

        public int value { get; set; }

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int intVal) => new LayerMask { value = intVal };

        public static int NameToLayer(string layerName) => layers.TryGetValue(layerName, out int layer) ? layer : -1;
    }

    public struct Bounds
    {
        public Bounds(Vector3 center, Vector3 size)
        {
            this.center = center;
            extents = size * 0.5f;
        }

        public Vector3 center { get; set; }
        public Vector3 extents { get; set; }
        public Vector3 size { get => extents * 2f; set => extents = value * 0.5f; }
        public Vector3 min => center - extents;
        public Vector3 max => center + extents;

        public bool Contains(Vector3 point)
        {
            Vector3 a = min, b = max;
            return point.x >= a.x && point.x <= b.x && point.y >= a.y && point.y <= b.y && point.z >= a.z && point.z <= b.z;
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; set; }
        public Vector2 point { get; set; }
        public Vector2 normal { get; set; }
        public float distance { get; set; }
        public Transform transform => collider == null ? null : collider.transform;
        public Rigidbody2D rigidbody => collider == null ? null : collider.attachedRigidbody;

        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public enum ForceMode2D { Force = 0, Impulse = 1 }

    public class Physics2D
    {
        public const int AllLayers = -1;
        public const int DefaultRaycastLayers = -5;

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers)
        {
            List<RaycastHit2D> hits = Cast(origin, direction, distance, layerMask, null);
            return hits.Count > 0 ? hits[0] : new RaycastHit2D();
        }

        // Every enabled collider on an active object in the mask, its nearest crossing along the ray (distance 0 when
        // the ray starts inside it, as with queriesStartInColliders), nearest collider first.
        internal static List<RaycastHit2D> Cast(Vector2 origin, Vector2 direction, float distance, int layerMask, Collider2D ignore)
        {
            var hits = new List<RaycastHit2D>();
            Vector2 d = direction.normalized;
            foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>())
            {
                if (c == ignore || !c.Active || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                double best = double.PositiveInfinity;
                Vector2 normal = Vector2.zero;
                foreach (Vector2[] path in c.WorldPaths())
                {
                    if (Collider2D.Inside(path, origin))
                    {
                        best = 0;
                        normal = -d;
                        break;
                    }
                    for (int i = 0; i < path.Length; i++)
                    {
                        Vector2 a = path[i], b = path[(i + 1) % path.Length];
                        double ex = b.x - a.x, ey = b.y - a.y, ax = a.x - origin.x, ay = a.y - origin.y;
                        double den = d.x * ey - d.y * ex;
                        if (Math.Abs(den) < 1e-12) continue;
                        double t = (ax * ey - ay * ex) / den, u = (ax * d.y - ay * d.x) / den;
                        if (t < 0 || t >= best || u < -1e-6 || u > 1 + 1e-6) continue;
                        best = t;
                        normal = new Vector2((float)-ey, (float)ex).normalized;
                        if (normal.x * d.x + normal.y * d.y > 0) normal = -normal;
                    }
                }
                if (best <= distance)
                    hits.Add(new RaycastHit2D { collider = c, point = origin + d * (float)best, normal = normal, distance = (float)best });
            }
            hits.Sort((x, y) => x.distance.CompareTo(y.distance));
            return hits;
        }
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }

        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody2D rb = t.GetComponent<Rigidbody2D>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        public Bounds bounds
        {
            get
            {
                float x0 = float.PositiveInfinity, y0 = float.PositiveInfinity, x1 = float.NegativeInfinity, y1 = float.NegativeInfinity;
                foreach (Vector2[] path in WorldPaths())
                    foreach (Vector2 p in path)
                    {
                        x0 = Math.Min(x0, p.x); y0 = Math.Min(y0, p.y);
                        x1 = Math.Max(x1, p.x); y1 = Math.Max(y1, p.y);
                    }
                float z = transform.position.z;
                if (x0 > x1) return new Bounds(new Vector3(transform.position.x, transform.position.y, z), Vector3.zero);
                return new Bounds(new Vector3((x0 + x1) / 2, (y0 + y1) / 2, z), new Vector3(x1 - x0, y1 - y0, 0));
            }
        }

        internal bool Active => enabled && gameObject.activeInHierarchy;

        // The shape's paths in local space, before offset, scale, rotation and position.
        internal abstract Vector2[][] LocalPaths();

        internal List<Vector2[]> WorldPaths()
        {
            var world = new List<Vector2[]>();
            Vector3 pos = transform.position, scale = transform.lossyScale;
            Quaternion rot = transform.rotation;
            foreach (Vector2[] path in LocalPaths())
            {
                var w = new Vector2[path.Length];
                for (int i = 0; i < path.Length; i++)
                    w[i] = pos + rot * new Vector3((path[i].x + offset.x) * scale.x, (path[i].y + offset.y) * scale.y, 0);
                world.Add(w);
            }
            return world;
        }

        // Inside or on the edge of a closed path (even-odd rule, so a path written as a run of triangles works too).
        internal static bool Inside(Vector2[] path, Vector2 p)
        {
            bool inside = false;
            for (int i = 0, j = path.Length - 1; i < path.Length; j = i++)
            {
                Vector2 a = path[i], b = path[j];
                double ex = b.x - a.x, ey = b.y - a.y, px = p.x - a.x, py = p.y - a.y;
                double len2 = ex * ex + ey * ey, along = px * ex + py * ey;
                if (Math.Abs(px * ey - py * ex) <= 1e-5 * Math.Sqrt(len2) && along >= -1e-9 && along <= len2 + 1e-9
                    && (len2 > 0 || px * px + py * py < 1e-10)) return true;
                if ((a.y > p.y) != (b.y > p.y) && p.x < ex * (p.y - a.y) / ey + a.x) inside = !inside;
            }
            return inside;
        }

        public bool OverlapPoint(Vector2 point)
        {
            if (!Active) return false;
            foreach (Vector2[] path in WorldPaths())
                if (Inside(path, point)) return true;
            return false;
        }

        public bool IsTouching(Collider2D collider)
        {
            if (!Active || !collider.Active) return false;
            // This tests only whether the two world bounding boxes overlap, unlike Unity, which
            // reports contacts found by its simulation. Two rotated boxes or concave polygons can
            // report touching here without meeting.
            Bounds a = bounds, b = collider.bounds;
            return a.min.x <= b.max.x && a.max.x >= b.min.x && a.min.y <= b.max.y && a.max.y >= b.min.y;
        }

        // Casts from the collider's position (its offset in world space), ignoring this collider.
        public int Raycast(Vector2 direction, RaycastHit2D[] results, float distance = float.PositiveInfinity,
            int layerMask = Physics2D.AllLayers)
        {
            Vector2 origin = transform.position + transform.rotation
                * new Vector3(offset.x * transform.lossyScale.x, offset.y * transform.lossyScale.y, 0);
            List<RaycastHit2D> hits = Physics2D.Cast(origin, direction, distance, layerMask, this);
            int n = Math.Min(hits.Count, results.Length);
            for (int i = 0; i < n; i++) results[i] = hits[i];
            return n;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1, 1);

        internal override Vector2[][] LocalPaths()
        {
            float x = size.x / 2, y = size.y / 2;
            return new[] { new[] { new Vector2(-x, -y), new Vector2(x, -y), new Vector2(x, y), new Vector2(-x, y) } };
        }
    }

    public class PolygonCollider2D : Collider2D
    {
        List<Vector2[]> paths = new List<Vector2[]> { new Vector2[0] };

        // Setting points leaves the collider with that single path.
        public Vector2[] points
        {
            get => GetPath(0);
            set => paths = new List<Vector2[]> { (Vector2[])value.Clone() };
        }

        public int pathCount
        {
            get => paths.Count;
            set
            {
                while (paths.Count < value) paths.Add(new Vector2[0]);
                paths.RemoveRange(value, paths.Count - value);
            }
        }

        public Vector2[] GetPath(int index) => (Vector2[])paths[index].Clone();
        public void SetPath(int index, Vector2[] points) => paths[index] = (Vector2[])points.Clone();

        public int GetTotalPointCount()
        {
            int n = 0;
            foreach (Vector2[] path in paths) n += path.Length;
            return n;
        }

        internal override Vector2[][] LocalPaths() => paths.ToArray();
    }

    public class PhysicsMaterial2D : Object
    {
        public PhysicsMaterial2D() { }
        public PhysicsMaterial2D(string name) { this.name = name; }

        public float friction { get; set; } = 0.4f;
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
        public bool isKinematic { get; set; }
        public float gravityScale { get; set; } = 1;
        public float mass { get; set; } = 1;
        public PhysicsMaterial2D sharedMaterial { get; set; }

        public Vector2 position { get => transform.position; set => MovePosition(value); }

        /// <summary>
        /// The transform moves at once here. Unity's MovePosition moves the body during the next
        /// physics step.
        /// </summary>
        public void MovePosition(Vector2 position) =>
            transform.position = new Vector3(position.x, position.y, transform.position.z);

        // A kinematic body takes no forces; Force acts over one physics step, Impulse at once.
        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (isKinematic) return;
            velocity += force / mass * (mode == ForceMode2D.Force ? Time.fixedDeltaTime : 1f);
        }

        // A body put to sleep loses its velocity.
        public void Sleep() => velocity = Vector2.zero;
        /// <summary>
        /// The empty body does nothing. Unity wakes a sleeping body so its simulation moves it
        /// again.
        /// </summary>
        public void WakeUp() { }
    }

    public class Collision2D
    {
        public Collision2D(Collider2D collider) { this.collider = collider; }

        public Collider2D collider { get; }
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
        public Rigidbody2D rigidbody => collider.attachedRigidbody;
    }

    public class SpringJoint2D : Behaviour
    {
        public Vector2 connectedAnchor { get; set; }
    }

    public class TargetJoint2D : Behaviour
    {
        public Vector2 target { get; set; }
    }
}
