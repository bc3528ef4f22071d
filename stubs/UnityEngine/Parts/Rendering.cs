// Stand-in of the Unity engine (4.6): cameras, renderers, materials, meshes, textures, sprites, lightmaps,
// particles and TextMesh. Nothing is drawn; these hold state, and cameras project with real maths.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextureFormat
    {
        Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7,
    }

    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }

    public enum TextureWrapMode { Repeat = 0, Clamp = 1 }

    public class Texture : Object
    {
        internal int m_Width;
        internal int m_Height;

        public virtual int width { get { return m_Width; } set { m_Width = value; } }
        public virtual int height { get { return m_Height; } set { m_Height = value; } }
        public FilterMode filterMode { get; set; }
        public TextureWrapMode wrapMode { get; set; }
    }

    /// <summary>A texture holding its pixels (white 1×1 placeholder when made by the engine from a path).</summary>
    public class Texture2D : Texture
    {
        private Color[] m_Pixels;

        internal Texture2D() : this(1, 1) { }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true) { }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            m_Width = Math.Max(0, width);
            m_Height = Math.Max(0, height);
            this.format = format;
            m_Pixels = new Color[m_Width * m_Height];
            for (int i = 0; i < m_Pixels.Length; i++)
            {
                m_Pixels[i] = new Color(0.804f, 0.804f, 0.804f, 0.804f); // Unity's grey of a fresh texture
            }
        }

        public TextureFormat format { get; private set; }

        // Instantiate(texture): a copy with its own pixels.
        internal override Object CloneAsset()
        {
            Texture2D copy = (Texture2D)base.CloneAsset();
            copy.m_Pixels = (Color[])m_Pixels.Clone();
            return copy;
        }

        public Color GetPixel(int x, int y)
        {
            // Out-of-range coordinates are always clamped here, so GetPixel(-3, 0) reads (0, 0)
            // whatever wrapMode says. Unity clamps or repeats according to wrapMode.
            x = Math.Clamp(x, 0, Math.Max(0, m_Width - 1));
            y = Math.Clamp(y, 0, Math.Max(0, m_Height - 1));
            return m_Pixels.Length == 0 ? Color.clear : m_Pixels[y * m_Width + x];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && x < m_Width && y >= 0 && y < m_Height)
            {
                m_Pixels[y * m_Width + x] = color;
            }
        }

        public Color[] GetPixels()
        {
            return (Color[])m_Pixels.Clone();
        }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            Color[] block = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
            {
                for (int i = 0; i < blockWidth; i++)
                {
                    block[j * blockWidth + i] = GetPixel(x + i, y + j);
                }
            }
            return block;
        }

        public void SetPixels(Color[] colors)
        {
            SetPixels(0, 0, m_Width, m_Height, colors);
        }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            if (colors == null || colors.Length < blockWidth * blockHeight)
            {
                throw new ArgumentException("Array size must be at least width*height");
            }
            for (int j = 0; j < blockHeight; j++)
            {
                for (int i = 0; i < blockWidth; i++)
                {
                    SetPixel(x + i, y + j, colors[j * blockWidth + i]);
                }
            }
        }

        /// <summary>
        /// Does nothing: pixels written by SetPixel(s) are readable at once. In Unity, Apply is
        /// what uploads them to the GPU.
        /// </summary>
        public void Apply() { }

        public void Apply(bool updateMipmaps) { }

        public bool Resize(int width, int height)
        {
            m_Width = width;
            m_Height = height;
            // The new pixels are default Color (all channels 0), not the grey the constructor
            // fills in. Unity only says the contents are undefined after a resize.
            m_Pixels = new Color[width * height];
            return true;
        }

        /// <summary>Reads the size of PNG/JPEG data (pixels stay blank); false if the data is not an image.</summary>
        public bool LoadImage(byte[] data)
        {
            int w, h;
            if (!ImageSize(data, out w, out h))
            {
                return false;
            }
            Resize(w, h);
            return true;
        }

        private static bool ImageSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d == null || d.Length < 24)
            {
                return false;
            }
            if (d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
            {
                w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
                h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
                return true;
            }
            if (d[0] == 0xFF && d[1] == 0xD8)
            {
                int i = 2;
                while (i + 9 < d.Length)
                {
                    if (d[i] != 0xFF) { i++; continue; }
                    byte marker = d[i + 1];
                    int len = (d[i + 2] << 8) | d[i + 3];
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    {
                        h = (d[i + 5] << 8) | d[i + 6];
                        w = (d[i + 7] << 8) | d[i + 8];
                        return true;
                    }
                    i += 2 + len;
                }
            }
            return false;
        }
    }

    public sealed class Sprite : Object
    {
        internal Sprite() { }

        public Texture2D texture { get; internal set; }
        public Rect rect { get; internal set; }
        public Vector2 pivot { get; internal set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture != null ? texture.name : string.Empty };
        }
    }

    public sealed class Shader : Object
    {
        internal Shader() { }

        public static Shader Find(string name)
        {
            // Always gives a new Shader with the given name. Unity returns null for a shader it
            // cannot find.
            return new Shader { name = name };
        }
    }

    /// <summary>Named colours/textures; `color` is "_Color", `mainTexture` is "_MainTex".</summary>
    public class Material : Object
    {
        private Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
        private Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();

        internal Material() { }

        // Instantiate(material): a copy with its own property tables.
        internal override Object CloneAsset()
        {
            Material copy = (Material)base.CloneAsset();
            copy.m_Colors = new Dictionary<string, Color>(m_Colors);
            copy.m_Textures = new Dictionary<string, Texture>(m_Textures);
            return copy;
        }

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            if (source != null)
            {
                name = source.name;
                shader = source.shader;
                foreach (var kv in source.m_Colors) m_Colors[kv.Key] = kv.Value;
                foreach (var kv in source.m_Textures) m_Textures[kv.Key] = kv.Value;
            }
        }

        public Shader shader { get; set; }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        public Color GetColor(string propertyName)
        {
            Color c;
            return m_Colors.TryGetValue(propertyName, out c) ? c : Color.white;
        }

        public void SetColor(string propertyName, Color color)
        {
            m_Colors[propertyName] = color;
        }

        public Texture GetTexture(string propertyName)
        {
            Texture t;
            return m_Textures.TryGetValue(propertyName, out t) ? t : null;
        }

        public void SetTexture(string propertyName, Texture texture)
        {
            m_Textures[propertyName] = texture;
        }

        public bool HasProperty(string propertyName)
        {
            // True only for properties already set on this material. Unity answers from the
            // properties the shader declares.
            return m_Colors.ContainsKey(propertyName) || m_Textures.ContainsKey(propertyName);
        }

        /// <summary>
        /// Activates nothing and always reports success.
        /// </summary>
        public bool SetPass(int pass)
        {
            return true;
        }
    }

    /// <summary>Vertices and triangles; CombineMeshes appends the parts.</summary>
    public sealed class Mesh : Object
    {
        private Vector3[] m_Vertices = new Vector3[0];
        private Vector3[] m_Normals = new Vector3[0];
        private Vector2[] m_Uv = new Vector2[0];
        private int[] m_Triangles = new int[0];

        public Mesh() { }

        public Vector3[] vertices { get { return (Vector3[])m_Vertices.Clone(); } set { m_Vertices = value ?? new Vector3[0]; } }
        public Vector3[] normals { get { return (Vector3[])m_Normals.Clone(); } set { m_Normals = value ?? new Vector3[0]; } }
        public Vector2[] uv { get { return (Vector2[])m_Uv.Clone(); } set { m_Uv = value ?? new Vector2[0]; } }
        public int[] triangles { get { return (int[])m_Triangles.Clone(); } set { m_Triangles = value ?? new int[0]; } }
        public int vertexCount { get { return m_Vertices.Length; } }
        public int subMeshCount { get; set; } = 1;
        public Bounds bounds { get; set; }

        public void Clear()
        {
            m_Vertices = new Vector3[0];
            m_Normals = new Vector3[0];
            m_Uv = new Vector2[0];
            m_Triangles = new int[0];
            bounds = new Bounds();
        }

        public void CombineMeshes(CombineInstance[] combine) { CombineMeshes(combine, true, true); }

        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes) { CombineMeshes(combine, mergeSubMeshes, true); }

        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
        {
            List<Vector3> vertices = new List<Vector3>();
            List<int> triangles = new List<int>();
            int parts = 0;
            foreach (CombineInstance ci in combine ?? new CombineInstance[0])
            {
                if (ci.mesh == null)
                {
                    continue;
                }
                int offset = vertices.Count;
                foreach (Vector3 v in ci.mesh.m_Vertices)
                {
                    vertices.Add(useMatrices ? ci.transform.MultiplyPoint(v) : v);
                }
                foreach (int t in ci.mesh.m_Triangles)
                {
                    triangles.Add(t + offset);
                }
                parts++;
            }
            m_Vertices = vertices.ToArray();
            m_Triangles = triangles.ToArray();
            // Normals and UVs of the parts are dropped here, so they are empty after combining.
            // Unity combines them with the vertices.
            m_Normals = new Vector3[0];
            m_Uv = new Vector2[0];
            // All triangles stay in one list, and subMeshIndex is never read. With mergeSubMeshes
            // false, only the count changes, e.g. 3 parts give subMeshCount 3 but no separate
            // submesh triangles, unlike Unity.
            subMeshCount = mergeSubMeshes ? 1 : Math.Max(1, parts);
            RecalculateBounds();
        }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0)
            {
                bounds = new Bounds();
                return;
            }
            Bounds b = new Bounds(m_Vertices[0], Vector3.zero);
            foreach (Vector3 v in m_Vertices)
            {
                b.Encapsulate(v);
            }
            bounds = b;
        }

        public void RecalculateNormals()
        {
            Vector3[] normals = new Vector3[m_Vertices.Length];
            for (int i = 0; i + 2 < m_Triangles.Length; i += 3)
            {
                int a = m_Triangles[i], b = m_Triangles[i + 1], c = m_Triangles[i + 2];
                if (a >= normals.Length || b >= normals.Length || c >= normals.Length) continue;
                Vector3 n = Vector3.Cross(m_Vertices[b] - m_Vertices[a], m_Vertices[c] - m_Vertices[a]);
                normals[a] += n; normals[b] += n; normals[c] += n;
            }
            for (int i = 0; i < normals.Length; i++)
            {
                normals[i] = normals[i].normalized;
            }
            m_Normals = normals;
        }

        public void Optimize() { }
    }

    public struct CombineInstance
    {
        private Matrix4x4 m_Transform;
        private bool m_HasTransform;

        public Mesh mesh { get; set; }
        public int subMeshIndex { get; set; }

        public Matrix4x4 transform
        {
            get { return m_HasTransform ? m_Transform : Matrix4x4.identity; }
            set { m_Transform = value; m_HasTransform = true; }
        }
    }

    public class MeshFilter : Component
    {
        private Mesh m_SharedMesh;
        private Mesh m_Mesh;

        public Mesh sharedMesh { get { return m_SharedMesh; } set { m_SharedMesh = value; m_Mesh = null; } }

        /// <summary>The object's own copy of the shared mesh (made on first use, as Unity does).</summary>
        public Mesh mesh
        {
            get
            {
                if (m_Mesh == null)
                {
                    m_Mesh = new Mesh();
                    if (m_SharedMesh != null)
                    {
                        m_Mesh.name = m_SharedMesh.name + " Instance";
                        m_Mesh.vertices = m_SharedMesh.vertices;
                        m_Mesh.triangles = m_SharedMesh.triangles;
                        m_Mesh.normals = m_SharedMesh.normals;
                        m_Mesh.uv = m_SharedMesh.uv;
                        m_Mesh.bounds = m_SharedMesh.bounds;
                    }
                    m_SharedMesh = m_Mesh;
                }
                return m_Mesh;
            }
            set { m_SharedMesh = value; m_Mesh = value; }
        }
    }

    /// <summary>Base of the renderers: materials (an instance per renderer once `material(s)` is read), enabled, bounds.</summary>
    public class Renderer : Component
    {
        private Material[] m_SharedMaterials = new Material[0];
        [NonSerialized] private bool m_Instanced;   // a clone makes its own instances again

        public bool enabled { get; set; } = true;
        public bool receiveShadows { get; set; } = true;
        public bool castShadows { get; set; } = true;
        public int sortingOrder { get; set; }
        public int sortingLayerID { get; set; }
        public string sortingLayerName { get; set; } = "Default";

        /// <summary>
        /// Unity reports whether any camera renders the object. Here it is only enabled and active
        /// in the hierarchy.
        /// </summary>
        public bool isVisible { get { return enabled && gameObject != null && gameObject.activeInHierarchy; } }

        public Material sharedMaterial
        {
            get { return m_SharedMaterials.Length > 0 ? m_SharedMaterials[0] : null; }
            set
            {
                if (m_SharedMaterials.Length == 0)
                {
                    m_SharedMaterials = new Material[1];
                }
                m_SharedMaterials[0] = value;
                m_Instanced = false;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_SharedMaterials.Clone(); }
            set { m_SharedMaterials = value != null ? (Material[])value.Clone() : new Material[0]; m_Instanced = false; }
        }

        public Material material
        {
            get
            {
                if (m_SharedMaterials.Length == 0)
                {
                    m_SharedMaterials = new Material[] { new Material { name = "Default-Material" } };
                }
                Instance();
                return m_SharedMaterials[0];
            }
            set { sharedMaterial = value; }
        }

        public Material[] materials
        {
            get
            {
                Instance();
                return (Material[])m_SharedMaterials.Clone();
            }
            set { sharedMaterials = value; }
        }

        // Reading material/materials gives this renderer its own copies, named "<name> (Instance)".
        private void Instance()
        {
            if (m_Instanced)
            {
                return;
            }
            for (int i = 0; i < m_SharedMaterials.Length; i++)
            {
                if (m_SharedMaterials[i] != null)
                {
                    Material copy = new Material(m_SharedMaterials[i]);
                    copy.name = m_SharedMaterials[i].name + " (Instance)";
                    m_SharedMaterials[i] = copy;
                }
            }
            m_Instanced = true;
        }

        protected virtual Bounds LocalBounds { get { return new Bounds(Vector3.zero, Vector3.zero); } }

        /// <summary>World bounds: the mesh's bounds moved to the object's position and scaled by its lossy scale.</summary>
        public Bounds bounds
        {
            get
            {
                Transform t = transform;
                if (t == null)
                {
                    return LocalBounds;
                }
                Bounds local = LocalBounds;
                Vector3 s = t.lossyScale;
                Vector3 size = local.size;
                // Rotation is ignored, unlike Unity, which encloses the rotated box. A 2×1×1 mesh
                // turned 90° about y keeps size (2, 1, 1) here, where Unity gives (1, 1, 2).
                return new Bounds(t.TransformPoint(local.center), new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), Math.Abs(size.z * s.z)));
            }
        }
    }

    public class MeshRenderer : Renderer
    {
        protected override Bounds LocalBounds
        {
            get
            {
                MeshFilter mf = GetComponent<MeshFilter>();
                return mf != null && mf.sharedMesh != null ? mf.sharedMesh.bounds : base.LocalBounds;
            }
        }
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
        public Transform[] bones { get; set; } = new Transform[0];
        public Transform rootBone { get; set; }

        protected override Bounds LocalBounds
        {
            get { return sharedMesh != null ? sharedMesh.bounds : base.LocalBounds; }
        }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public sealed class LineRenderer : Renderer
    {
        private Vector3[] m_Positions = new Vector3[0];

        public bool useWorldSpace { get; set; } = true;

        public void SetVertexCount(int count)
        {
            Array.Resize(ref m_Positions, Math.Max(0, count));
        }

        public void SetPosition(int index, Vector3 position)
        {
            if (index >= 0 && index < m_Positions.Length)
            {
                m_Positions[index] = position;
            }
        }

        /// <summary>
        /// Width and colours are ignored.
        /// </summary>
        public void SetWidth(float start, float end) { }

        public void SetColors(Color start, Color end) { }
    }

    public enum LightmapsMode
    {
        NonDirectional = 0,
        CombinedDirectional = 1,
        SeparateDirectional = 2,
    }

    public sealed class LightmapData
    {
        public Texture2D lightmapFar { get; set; }
        public Texture2D lightmapNear { get; set; }
    }

    public sealed class LightmapSettings : Object
    {
        private static LightmapData[] s_Lightmaps = new LightmapData[0];

        public static LightmapData[] lightmaps
        {
            get { return s_Lightmaps; }
            set { s_Lightmaps = value ?? new LightmapData[0]; }
        }

        public static LightmapsMode lightmapsMode { get; set; }
    }

    /// <summary>
    /// A particle effect without particles: it "plays" from creation (play on awake) or Play() for
    /// duration + startLifetime seconds (5 + 5 by default, Unity's defaults), unless looping or stopped.
    /// </summary>
    public sealed class ParticleSystem : Component
    {
        [NonSerialized] private float m_StartTime;   // a clone starts playing when it is made
        [NonSerialized] private bool m_Playing;
        [NonSerialized] private bool m_Paused;

        public ParticleSystem()
        {
            // Every system starts playing at construction, even with playOnAwake false (which
            // Unity would leave stopped), and playbackSpeed is never read.
            m_StartTime = Time.time;
            m_Playing = true;
        }

        public float duration { get; set; } = 5f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float startLifetime { get; set; } = 5f;
        public float startSize { get; set; } = 1f;
        public float startSpeed { get; set; } = 5f;
        public Color startColor { get; set; } = Color.white;
        public float playbackSpeed { get; set; } = 1f;
        public bool enableEmission { get; set; } = true;

        public bool isPlaying { get { return m_Playing && !m_Paused && IsRunning(); } }
        public bool isStopped { get { return !m_Playing || !IsRunning(); } }
        public bool isPaused { get { return m_Paused; } }

        private bool IsRunning()
        {
            return loop || Time.time - m_StartTime < duration + startLifetime;
        }

        private IEnumerable<ParticleSystem> Family(bool withChildren)
        {
            yield return this;
            if (withChildren && gameObject != null)
            {
                foreach (ParticleSystem p in gameObject.GetComponentsInChildren<ParticleSystem>())
                {
                    if (p != this)
                    {
                        yield return p;
                    }
                }
            }
        }

        public void Play() { Play(true); }

        public void Play(bool withChildren)
        {
            foreach (ParticleSystem p in Family(withChildren))
            {
                // A paused system resuming keeps its old start time, so paused time still counts,
                // unlike Unity. With 5 + 5 seconds, pausing at 3 s for 10 s then calling Play
                // gives 13 s elapsed, so isPlaying is false.
                if (!p.m_Paused || !p.m_Playing)
                {
                    p.m_StartTime = Time.time;
                }
                p.m_Playing = true;
                p.m_Paused = false;
            }
        }

        public void Stop() { Stop(true); }

        public void Stop(bool withChildren)
        {
            foreach (ParticleSystem p in Family(withChildren))
            {
                p.m_Playing = false;
                p.m_Paused = false;
            }
        }

        public void Pause() { Pause(true); }

        public void Pause(bool withChildren)
        {
            foreach (ParticleSystem p in Family(withChildren))
            {
                p.m_Paused = true;
            }
        }

        public void Clear() { Clear(true); }

        public void Clear(bool withChildren) { }

        public bool IsAlive() { return IsAlive(true); }

        public bool IsAlive(bool withChildren)
        {
            foreach (ParticleSystem p in Family(withChildren))
            {
                if (p.m_Playing && p.IsRunning())
                {
                    return true;
                }
            }
            return false;
        }
    }

    public enum TextAlignment { Left = 0, Center = 1, Right = 2 }

    public sealed class TextMesh : Component
    {
        public string text { get; set; } = string.Empty;
        public Color color { get; set; } = Color.white;
        public int fontSize { get; set; }
        public float characterSize { get; set; } = 1f;
        public TextAnchor anchor { get; set; }
        public TextAlignment alignment { get; set; }
    }

    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    /// <summary>
    /// A camera looking along its transform's forward: perspective (field of view) or orthographic,
    /// projecting to a screen of Screen.width × Screen.height pixels (origin bottom left, z = distance).
    /// </summary>
    public sealed class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

        public float pixelWidth { get { return Math.Max(1, Screen.width) * rect.width; } }
        public float pixelHeight { get { return Math.Max(1, Screen.height) * rect.height; } }
        public Rect pixelRect { get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, pixelWidth, pixelHeight); } }
        public float aspect { get { return pixelWidth / pixelHeight; } }

        /// <summary>The first enabled camera tagged "MainCamera" (else named "Main Camera", else any enabled one).</summary>
        public static Camera main
        {
            get
            {
                Camera first = null, named = null;
                foreach (GameObject root in UnityRuntime.RootObjects)
                {
                    if (root == null || !root.activeInHierarchy)
                    {
                        continue;
                    }
                    foreach (Camera c in root.GetComponentsInChildren<Camera>())
                    {
                        if (c == null || !c.enabled || !c.gameObject.activeInHierarchy)
                        {
                            continue;
                        }
                        if (c.CompareTag("MainCamera"))
                        {
                            return c;
                        }
                        if (named == null && c.gameObject.name == "Main Camera")
                        {
                            named = c;
                        }
                        if (first == null)
                        {
                            first = c;
                        }
                    }
                }
                // Unity returns null when no enabled camera is tagged "MainCamera". These
                // fallbacks return a camera instead.
                return named ?? first;
            }
        }

        /// <summary>
        /// Unity's Camera.current is the camera rendering at that moment, often null. Here it is
        /// always the same as main.
        /// </summary>
        public static Camera current { get { return main; } }

        private float HalfHeightAt(float distance)
        {
            return orthographic ? orthographicSize : distance * (float)Math.Tan(fieldOfView * Math.PI / 360.0);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfH = HalfHeightAt(local.z);
            float halfW = halfH * aspect;
            if (halfH == 0f)
            {
                return new Vector3(pixelRect.x + pixelWidth / 2f, pixelRect.y + pixelHeight / 2f, local.z);
            }
            float sx = pixelRect.x + (local.x / halfW + 1f) * 0.5f * pixelWidth;
            float sy = pixelRect.y + (local.y / halfH + 1f) * 0.5f * pixelHeight;
            return new Vector3(sx, sy, local.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float distance = position.z;
            float halfH = HalfHeightAt(distance);
            float halfW = halfH * aspect;
            float lx = ((position.x - pixelRect.x) / pixelWidth * 2f - 1f) * halfW;
            float ly = ((position.y - pixelRect.y) / pixelHeight * 2f - 1f) * halfH;
            return transform.position + transform.rotation * new Vector3(lx, ly, distance);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 s = WorldToScreenPoint(position);
            return new Vector3((s.x - pixelRect.x) / pixelWidth, (s.y - pixelRect.y) / pixelHeight, s.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            return ScreenToWorldPoint(new Vector3(pixelRect.x + position.x * pixelWidth, pixelRect.y + position.y * pixelHeight, position.z));
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 near = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            if (orthographic)
            {
                return new Ray(near, transform.rotation * Vector3.forward);
            }
            return new Ray(near, (near - transform.position).normalized);
        }
    }
}
