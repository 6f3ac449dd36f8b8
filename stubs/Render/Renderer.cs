// Stands in for the engine's Renderer, MeshRenderer, Material, MaterialPropertyBlock and Shader:
// nothing is drawn; materials keep their named colours and textures, and Renderer.material gives
// each renderer its own copy on first use.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        /// <summary>Every shader name is known here: the stand-in draws nothing with it.</summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        Dictionary<string, Color> _colors = new Dictionary<string, Color>();
        Dictionary<string, Texture> _textures = new Dictionary<string, Texture>();
        Dictionary<string, Vector2> _offsets = new Dictionary<string, Vector2>();
        internal Renderer standInOwner;

        /// <summary>A new material has its shader's properties: the main colour (white) and the main texture
        /// (none), and for Standard the emission colour (black).</summary>
        public Material(Shader shader)
        {
            name = "";
            _colors["_Color"] = Color.white;
            _textures["_MainTex"] = null;
            if (shader?.name == "Standard") _colors["_EmissionColor"] = Color.black;
        }

        public Material(Material source)
        {
            name = source.name;
            _colors = new Dictionary<string, Color>(source._colors);
            _textures = new Dictionary<string, Texture>(source._textures);
            _offsets = new Dictionary<string, Vector2>(source._offsets);
        }

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => _textures.TryGetValue("_MainTex", out var t) ? t : null; set => _textures["_MainTex"] = value; }
        public Vector2 mainTextureOffset
        {
            get => _offsets.TryGetValue("_MainTex", out var o) ? o : new Vector2(0, 0);
            set => _offsets["_MainTex"] = value;
        }

        /// <summary>A property exists once the material has it: its shader's from the start, others once set.</summary>
        public bool HasProperty(string name) => _colors.ContainsKey(name) || _textures.ContainsKey(name);
        public Color GetColor(string name) => _colors.TryGetValue(name, out var c) ? c : default;
        public void SetColor(string name, Color value) => _colors[name] = value;
    }

    public class MaterialPropertyBlock
    {
        internal Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public void SetColor(string name, Color value) => colors[name] = value;
        public Color GetColor(string name) => colors.TryGetValue(name, out var c) ? c : default;
    }

    public class Renderer : Component
    {
        Material _shared;
        Dictionary<string, Color> _block = new Dictionary<string, Color>(); // replaced, never changed in place

        public bool enabled { get; set; } = true;
        public Material sharedMaterial { get => _shared; set => _shared = value; }

        /// <summary>This renderer's own material: the first read copies the shared material and uses the copy.</summary>
        public Material material
        {
            get
            {
                if (_shared != null && _shared.standInOwner != this)
                {
                    _shared = new Material(_shared) { name = _shared.name + " (Instance)", standInOwner = this };
                }
                return _shared;
            }
        }

        /// <summary>Keeps a copy of the block's values for this renderer; null clears them.</summary>
        public void SetPropertyBlock(MaterialPropertyBlock properties) =>
            _block = properties == null ? new Dictionary<string, Color>() : new Dictionary<string, Color>(properties.colors);

        /// <summary>Fills the block with this renderer's values, replacing what it held.</summary>
        public void GetPropertyBlock(MaterialPropertyBlock dest) => dest.colors = new Dictionary<string, Color>(_block);
    }

    public class MeshRenderer : Renderer
    {
    }
}
