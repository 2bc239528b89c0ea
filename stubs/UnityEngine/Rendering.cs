// Stand-in for Unity's cameras, materials, textures, meshes, renderers, sprites and animators (UnityEngine),
// written for this project. Nothing is drawn: each keeps what is set.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        float? setAspect;

        // Follows the screen until set; ResetAspect goes back to the screen's.
        public float aspect { get => setAspect ?? (float)Screen.width / Screen.height; set => setAspect = value; }
        public float orthographicSize { get; set; } = 5;
        public RenderTexture targetTexture { get; set; }

        public void ResetAspect() => setAspect = null;

        public static Camera main
        {
            get
            {
                foreach (Camera c in Object.FindObjectsOfType<Camera>())
                    if (c.enabled && c.gameObject.activeInHierarchy && c.gameObject.CompareTag("MainCamera")) return c;
                return null;
            }
        }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader here, unlike Unity, which returns null when it cannot find a
        /// shader by that name.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        readonly Dictionary<string, Vector2> scales = new Dictionary<string, Vector2>();
        readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
        readonly HashSet<string> keywords = new HashSet<string>();
        internal Renderer owner;

        public Material(Shader shader) { this.shader = shader; }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            floats = new Dictionary<string, float>(source.floats);
            colors = new Dictionary<string, Color>(source.colors);
            textures = new Dictionary<string, Texture>(source.textures);
            scales = new Dictionary<string, Vector2>(source.scales);
            offsets = new Dictionary<string, Vector2>(source.offsets);
            keywords = new HashSet<string>(source.keywords);
        }

        public Shader shader { get; set; }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public Vector2 mainTextureScale { get => GetTextureScale("_MainTex"); set => SetTextureScale("_MainTex", value); }
        public Vector2 mainTextureOffset { get => GetTextureOffset("_MainTex"); set => SetTextureOffset("_MainTex", value); }

        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out float v) ? v : 0f;
        public void SetColor(string name, Color value) => colors[name] = value;
        public Color GetColor(string name) => colors.TryGetValue(name, out Color v) ? v : default;
        public void SetTexture(string name, Texture value) => textures[name] = value;
        public Texture GetTexture(string name) => textures.TryGetValue(name, out Texture v) ? v : null;
        public void SetTextureScale(string name, Vector2 value) => scales[name] = value;
        public Vector2 GetTextureScale(string name) => scales.TryGetValue(name, out Vector2 v) ? v : new Vector2(1, 1);
        public void SetTextureOffset(string name, Vector2 value) => offsets[name] = value;
        public Vector2 GetTextureOffset(string name) => offsets.TryGetValue(name, out Vector2 v) ? v : Vector2.zero;

        public void EnableKeyword(string keyword) => keywords.Add(keyword);
        public bool IsKeywordEnabled(string keyword) => keywords.Contains(keyword);
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class RenderTexture : Texture
    {
        bool created;

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
        }

        public int depth { get; set; }

        /// <summary>
        /// Here this only sets a flag, and it always reports success; Unity allocates the texture
        /// on the GPU and returns whether that worked.
        /// </summary>
        public bool Create() => created = true;
        public void Release() => created = false;
        public bool IsCreated() => created;
    }

    public class Mesh : Object
    {
        Vector3[] verts = new Vector3[0];
        Vector3[] norms = new Vector3[0];
        Vector2[] uvs = new Vector2[0];
        int[] tris = new int[0];

        public Vector3[] vertices { get => (Vector3[])verts.Clone(); set => verts = (Vector3[])value.Clone(); }
        public Vector3[] normals { get => (Vector3[])norms.Clone(); set => norms = (Vector3[])value.Clone(); }
        public Vector2[] uv { get => (Vector2[])uvs.Clone(); set => uvs = (Vector2[])value.Clone(); }
        public int[] triangles { get => (int[])tris.Clone(); set => tris = (int[])value.Clone(); }

        public void Clear()
        {
            verts = new Vector3[0];
            norms = new Vector3[0];
            uvs = new Vector2[0];
            tris = new int[0];
        }

        // Each vertex gets the normalised sum of the normals of the triangles it belongs to.
        public void RecalculateNormals()
        {
            norms = new Vector3[verts.Length];
            for (int i = 0; i + 2 < tris.Length; i += 3)
            {
                Vector3 a = verts[tris[i + 1]] - verts[tris[i]], b = verts[tris[i + 2]] - verts[tris[i]];
                var n = new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
                for (int k = 0; k < 3; k++) norms[tris[i + k]] += n;
            }
            for (int i = 0; i < norms.Length; i++) norms[i] = norms[i].normalized;
        }

        internal MeshFilter owner;

        internal Mesh Copy(MeshFilter owner) => new Mesh { name = name, verts = verts, norms = norms, uvs = uvs, tris = tris, owner = owner };
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }

        // The filter's own copy of its shared mesh, made on first read; a mesh set here is its own.
        public Mesh mesh
        {
            get
            {
                if (sharedMesh == null || !ReferenceEquals(sharedMesh.owner, this))
                    sharedMesh = sharedMesh == null ? new Mesh { owner = this } : sharedMesh.Copy(this);
                return sharedMesh;
            }
            set
            {
                value.owner = this;
                sharedMesh = value;
            }
        }
    }

    public class Renderer : Component
    {
        Material[] mats = new Material[1];

        public bool enabled { get; set; } = true;

        public Material sharedMaterial { get => mats.Length > 0 ? mats[0] : null; set => mats = new[] { value }; }
        public Material[] sharedMaterials { get => (Material[])mats.Clone(); set => mats = (Material[])value.Clone(); }

        // Reading material(s) gives this renderer's own copies of its shared materials, made on first read.
        public Material material { get => materials.Length > 0 ? mats[0] : null; set => sharedMaterial = value; }

        public Material[] materials
        {
            get
            {
                for (int i = 0; i < mats.Length; i++)
                    if (mats[i] != null && !ReferenceEquals(mats[i].owner, this))
                        mats[i] = new Material(mats[i]) { owner = this };
                return (Material[])mats.Clone();
            }
            set => sharedMaterials = value;
        }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public SpriteRenderer() { sharedMaterial = new Material(Shader.Find("Sprites/Default")); }

        public Sprite sprite { get; set; }
        public Color color { get; set; } = new Color(1, 1, 1, 1);
        public bool flipX { get; set; }
        public Vector2 size { get; set; } = new Vector2(1, 1);
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        /// <summary>
        /// The pivot argument is dropped in this stub, and the sprite has no pivot; Unity keeps it
        /// as the sprite's pivot.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect };
    }

    // Triggers stay set until ResetTrigger (no state machine consumes them); GetBool reads them, as in Unity.
    public class Animator : Behaviour
    {
        List<string> set = new List<string>();

        public void SetTrigger(string name)
        {
            if (!set.Contains(name)) set.Add(name);
        }

        public void ResetTrigger(string name) => set.Remove(name);
        public bool GetBool(string name) => set.Contains(name);
    }

    public class ParticleSystem : Component { }
}
