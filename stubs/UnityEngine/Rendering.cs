// Stand-in for Unity's rendering objects (textures, materials, meshes, renderers, camera, light): data only, nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        private Color[] _pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            _pixels = new Color[width * height];
        }

        /// <summary>Coordinates outside the texture are clamped to its edge.</summary>
        public Color GetPixel(int x, int y) { return _pixels[Index(x, y)]; }

        public void SetPixel(int x, int y, Color color) { _pixels[Index(x, y)] = color; }

        /// <summary>
        /// Does nothing here; in Unity this call uploads the changed pixels to the GPU.
        /// </summary>
        public void Apply()
        {
        }

        private int Index(int x, int y) { return Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1); }

        internal override Object CloneAsset()
        {
            var copy = (Texture2D)base.CloneAsset();
            copy._pixels = (Color[])_pixels.Clone();
            return copy;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        /// <summary>
        /// The rect and pivot are ignored and the whole texture is used, unlike Unity, which cuts
        /// the sprite from the rect and places it by the pivot.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, name = ReferenceEquals(texture, null) ? null : texture.name };
        }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Returns a new shader for any name, unlike Unity, which returns null when no shader of
        /// that name exists.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>();

        public Material(Shader shader)
        {
            this.shader = shader;
            color = Color.white;
        }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            mainTexture = source.mainTexture;
            mainTextureScale = source.mainTextureScale;
            mainTextureOffset = source.mainTextureOffset;
            _colors = new Dictionary<string, Color>(source._colors);
        }

        public Shader shader { get; set; }
        public Texture mainTexture { get; set; }
        public Vector2 mainTextureScale { get; set; } = Vector2.one;
        public Vector2 mainTextureOffset { get; set; }

        /// <summary>The "_Color" property.</summary>
        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public void SetColor(string name, Color value) { _colors[name] = value; }

        /// <summary>Clear for a colour never set.</summary>
        public Color GetColor(string name)
        {
            Color value;
            return _colors.TryGetValue(name, out value) ? value : Color.clear;
        }

        internal override Object CloneAsset() { return new Material(this); }
    }

    /// <summary>Array properties hand out and take in copies, as Unity's do.</summary>
    public class Mesh : Object
    {
        private Vector3[] _vertices = new Vector3[0];
        private Vector3[] _normals = new Vector3[0];
        private Vector2[] _uv = new Vector2[0];
        private Color[] _colors = new Color[0];
        private List<int[]> _subMeshes = new List<int[]> { new int[0] };

        public Vector3[] vertices { get { return Copy(_vertices); } set { _vertices = Copy(value); } }
        public Vector3[] normals { get { return Copy(_normals); } set { _normals = Copy(value); } }
        public Vector2[] uv { get { return Copy(_uv); } set { _uv = Copy(value); } }
        public Color[] colors { get { return Copy(_colors); } set { _colors = Copy(value); } }

        /// <summary>All submeshes' indices; setting it leaves one submesh.</summary>
        public int[] triangles
        {
            get { return _subMeshes.SelectMany(t => t).ToArray(); }
            set { _subMeshes = new List<int[]> { Copy(value) }; }
        }

        public int subMeshCount
        {
            get { return _subMeshes.Count; }
            set
            {
                while (_subMeshes.Count < value) _subMeshes.Add(new int[0]);
                if (_subMeshes.Count > value) _subMeshes.RemoveRange(value, _subMeshes.Count - value);
            }
        }

        public int[] GetTriangles(int submesh) { return Copy(_subMeshes[submesh]); }

        private static T[] Copy<T>(T[] array) { return array == null ? new T[0] : (T[])array.Clone(); }

        internal override Object CloneAsset()
        {
            var copy = (Mesh)base.CloneAsset();
            copy._subMeshes = new List<int[]>(_subMeshes);
            return copy;
        }
    }

    public class Renderer : Component
    {
        /// <summary>Set once this renderer's materials are its own copies.</summary>
        [NonSerialized]
        private bool _instanced;
        private Material[] _materials = new Material[0];

        public bool enabled { get; set; } = true;

        public Material sharedMaterial
        {
            get { return _materials.Length > 0 ? _materials[0] : null; }
            set
            {
                if (_materials.Length == 0) _materials = new Material[1];
                _materials[0] = value;
                _instanced = false;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])_materials.Clone(); }
            set
            {
                _materials = value == null ? new Material[0] : (Material[])value.Clone();
                _instanced = false;
            }
        }

        /// <summary>The first read replaces the shared materials with copies owned by this renderer.</summary>
        public Material material
        {
            get
            {
                Instance();
                return sharedMaterial;
            }
            set
            {
                sharedMaterial = value;
                _instanced = true;
            }
        }

        public Material[] materials
        {
            get
            {
                Instance();
                return sharedMaterials;
            }
            set
            {
                sharedMaterials = value;
                _instanced = true;
            }
        }

        private void Instance()
        {
            if (_instanced) return;
            _instanced = true;
            for (int i = 0; i < _materials.Length; i++)
            {
                if (_materials[i] != null) _materials[i] = new Material(_materials[i]) { name = _materials[i].name + " (Instance)" };
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class TrailRenderer : Renderer
    {
    }

    public class MeshFilter : Component
    {
        [NonSerialized]
        private bool _instanced;
        private Mesh _sharedMesh;

        public Mesh sharedMesh
        {
            get { return _sharedMesh; }
            set
            {
                _sharedMesh = value;
                _instanced = false;
            }
        }

        /// <summary>The first read replaces the shared mesh with a copy owned by this filter (a new mesh if none).</summary>
        public Mesh mesh
        {
            get
            {
                if (!_instanced)
                {
                    var copy = _sharedMesh == null ? new Mesh() : (Mesh)_sharedMesh.CloneAsset();
                    if (_sharedMesh != null) copy.name = _sharedMesh.name + " Instance";
                    _sharedMesh = copy;
                    _instanced = true;
                }
                return _sharedMesh;
            }
            set
            {
                _sharedMesh = value;
                _instanced = true;
            }
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        /// <summary>
        /// A fixed default here, whereas Unity derives a camera's aspect from the screen or target
        /// texture size.
        /// </summary>
        public float aspect { get; set; } = 9f / 16f;

        /// <summary>The first enabled camera in the scene (tags are not modelled).</summary>
        public static Camera main { get { return Engine.Live<Camera>().FirstOrDefault(c => c.enabled); } }
    }

    public class Light : Behaviour
    {
    }

    public class ParticleSystem : Component
    {
    }
}
