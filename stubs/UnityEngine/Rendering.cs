// Stands in for Unity's rendering types: textures, sprites, materials, renderers, cameras, canvases, shaders.
// Nothing is drawn; textures, sprites, materials and property blocks are blank placeholders and the rest keep
// the values set on them.

namespace UnityEngine
{
    /// <summary>
    /// Pixel layouts of Texture2D.
    /// </summary>
    public enum TextureFormat
    {
        Alpha8 = 1,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5
    }

    /// <summary>
    /// Pixel layouts of RenderTexture.
    /// </summary>
    public enum RenderTextureFormat
    {
        ARGB32 = 0,
        Depth = 1,
        Default = 7
    }

    /// <summary>
    /// Base of the textures: a blank image with a size.
    /// </summary>
    public class Texture : Object
    {
        public virtual int width { get; set; }

        public virtual int height { get; set; }
    }

    /// <summary>
    /// A blank texture; ReadPixels and Apply only count as done.
    /// </summary>
    public class Texture2D : Texture
    {
        /// <summary>
        /// Placeholder asset constructor (a texture named by an asset file, or one with no file).
        /// </summary>
        public Texture2D()
            : this(64, 64, TextureFormat.ARGB32, false)
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>
        /// Copies screen pixels in Unity; here the texture stays blank.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
        }

        public void Apply()
        {
        }
    }

    /// <summary>
    /// A blank render target with a size; Create and Release do nothing.
    /// </summary>
    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>
        /// The render texture that ReadPixels reads from; null means the screen.
        /// </summary>
        public static RenderTexture active { get; set; }

        public bool Create()
        {
            return true;
        }

        public void Release()
        {
        }
    }

    /// <summary>
    /// A sprite: a region of a texture. A placeholder sprite covers the whole of a blank 64x64
    /// texture carrying the sprite's name.
    /// </summary>
    public class Sprite : Object
    {
        private Texture2D _texture;

        public Texture2D texture
        {
            get
            {
                if (_texture == null)
                {
                    _texture = new Texture2D { name = name };
                }

                return _texture;
            }
        }

        public Rect rect => new Rect(0, 0, texture.width, texture.height);

        public Rect textureRect => rect;
    }

    /// <summary>
    /// A shader; only the warm-up call is used.
    /// </summary>
    public class Shader : Object
    {
        public static void WarmupAllShaders()
        {
        }
    }

    /// <summary>
    /// A material: a name; the colour and vector properties set on it are not kept.
    /// </summary>
    public class Material : Object
    {
        /// <summary>
        /// Placeholder asset constructor (a material named by an asset file, or one with no file).
        /// </summary>
        public Material()
        {
        }

        public Material(Material source)
        {
            name = source.name;
        }

        public void SetColor(string name, Color value)
        {
        }

        public void SetVector(string name, Vector4 value)
        {
        }
    }

    /// <summary>
    /// Per-renderer shader values, applied through Renderer.SetPropertyBlock; the values set on
    /// it are not kept.
    /// </summary>
    public sealed class MaterialPropertyBlock
    {
        public void Clear()
        {
        }

        public void SetColor(string name, Color value)
        {
        }

        public void SetTexture(string name, Texture value)
        {
        }
    }

    /// <summary>
    /// Base of the renderers: sorting layer and material are kept; a property block keeps nothing.
    /// </summary>
    public class Renderer : Component
    {
        public string sortingLayerName { get; set; } = "Default";

        public Material material { get; set; }

        public void GetPropertyBlock(MaterialPropertyBlock dest)
        {
            dest.Clear();
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
        }
    }

    /// <summary>
    /// Draws a sprite in the scene; its tint colour is kept.
    /// </summary>
    public class SpriteRenderer : Renderer
    {
        public Color color { get; set; } = Color.white;
    }

    /// <summary>
    /// A camera; Render draws nothing.
    /// </summary>
    public class Camera : Behaviour
    {
        public RenderTexture targetTexture { get; set; }

        public void Render()
        {
        }
    }

    /// <summary>
    /// The root of a UI hierarchy; its scale factor is kept.
    /// </summary>
    public class Canvas : Behaviour
    {
        public float scaleFactor { get; set; } = 1;
    }

    /// <summary>
    /// Fades a UI subtree; its alpha is kept.
    /// </summary>
    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1;
    }

    /// <summary>
    /// Lets a UI element decide whether a screen point hits it.
    /// </summary>
    public interface ICanvasRaycastFilter
    {
        bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
    }

    /// <summary>
    /// RectTransform helpers.
    /// </summary>
    public static class RectTransformUtility
    {
        /// <summary>
        /// True when the screen point lies in the rect placed at the transform's position (no
        /// rotation or scale, the screen and the canvas share units).
        /// </summary>
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            Vector3 position = rect.position;
            Rect local = rect.rect;
            return new Rect(position.x + local.x, position.y + local.y, local.width, local.height).Contains(screenPoint);
        }
    }

    /// <summary>
    /// The device screen: a portrait phone of 720x1280 pixels.
    /// </summary>
    public static class Screen
    {
        public static int width => 720;

        public static int height => 1280;
    }

    /// <summary>
    /// Text style of the immediate-mode GUI.
    /// </summary>
    public class GUIStyle
    {
        public int fontSize { get; set; }
    }

    /// <summary>
    /// The immediate-mode GUI (OnGUI); labels are not drawn.
    /// </summary>
    public static class GUI
    {
        public static Color color { get; set; } = Color.white;

        public static void Label(Rect position, string text)
        {
        }

        public static void Label(Rect position, string text, GUIStyle style)
        {
        }
    }
}
