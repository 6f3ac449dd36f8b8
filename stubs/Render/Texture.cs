// Stands in for the engine's textures (Texture, Texture2D, RenderTexture, Cubemap), their format,
// wrap and filter settings, and Sprite: Texture2D keeps its pixels; nothing is drawn on the GPU.
namespace UnityEngine
{
    public enum TextureFormat { RGB24, ARGB32 }
    public enum RenderTextureFormat { Default }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum FilterMode { Point }

    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
        public TextureWrapMode wrapMode { get; set; }
        public FilterMode filterMode { get; set; }
    }

    public class Texture2D : Texture
    {
        readonly Color[] _pixels;
        readonly TextureFormat _format;

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            name = "";
            this.width = width;
            this.height = height;
            _format = textureFormat;
            _pixels = new Color[width * height];
            for (int i = 0; i < _pixels.Length; i++) _pixels[i] = Store(default);
        }

        /// <summary>Pixels outside the texture are ignored.</summary>
        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < width && y < height) _pixels[y * width + x] = Store(color);
        }

        /// <summary>Coordinates outside the texture repeat or clamp by its wrap mode.</summary>
        public Color GetPixel(int x, int y) => _pixels[Wrap(y, height) * width + Wrap(x, width)];

        /// <summary>Nothing to send: the stand-in has no GPU, and the pixels are already kept.</summary>
        public void Apply() { }

        /// <summary>No screen is drawn, so the pixels stay as they were; the read is kept for the host.</summary>
        public void ReadPixels(Rect source, int destX, int destY) =>
            StandIn.Host.ScreenReads.Add((this, source, destX, destY));

        int Wrap(int i, int size) => wrapMode == TextureWrapMode.Clamp
            ? System.Math.Clamp(i, 0, size - 1) : ((i % size) + size) % size;

        /// <summary>8 bits per channel; RGB24 has no alpha and reads back opaque.</summary>
        Color Store(Color c) => new Color(Q(c.r), Q(c.g), Q(c.b), _format == TextureFormat.RGB24 ? 1f : Q(c.a));
        static float Q(float v) => (float)System.Math.Round(System.Math.Clamp(v, 0f, 1f) * 255f) / 255f;
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            name = "";
            this.width = width;
            this.height = height;
        }

        public bool useMipMap { get; set; }
        /// <summary>No GPU memory to make or free: the size is what counts here.</summary>
        public bool Create() => true;
        public void Release() { }
    }

    public class Cubemap : Texture
    {
        public Cubemap(int width, TextureFormat textureFormat, bool mipChain)
        {
            name = "";
            this.width = width;
            height = width;
        }
    }

    public class Sprite : Object
    {
        public Rect rect { get; private set; }
        public Texture2D texture { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
            new Sprite { name = texture ? texture.name : "", texture = texture, rect = rect };
    }
}
