// Stands in for Unity's UI graphics (UnityEngine.UI): Graphic, MaskableGraphic, Image, RawImage, Text.
// Nothing is drawn; the values set on them are kept so code and the start can read them.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// The stages of a canvas update.
    /// </summary>
    public enum CanvasUpdate
    {
        Prelayout = 0,
        Layout = 1,
        PostLayout = 2,
        PreRender = 3,
        LatePreRender = 4
    }

    /// <summary>
    /// A component that changes the material a Graphic renders with.
    /// </summary>
    public interface IMaterialModifier
    {
        Material GetModifiedMaterial(Material baseMaterial);
    }

    /// <summary>
    /// Base of the UI elements that draw: colour, material and raycast flag. Its object's transform
    /// is a RectTransform.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        private static Material _defaultGraphicMaterial;

        private Material _material;

        /// <summary>
        /// The material used when none is set.
        /// </summary>
        public static Material defaultGraphicMaterial =>
            _defaultGraphicMaterial ?? (_defaultGraphicMaterial = new Material { name = "Default UI Material" });

        public virtual Color color { get; set; } = Color.white;

        /// <summary>
        /// The set material, or the default material when none is set.
        /// </summary>
        public virtual Material material
        {
            get => _material != null ? _material : defaultGraphicMaterial;
            set => _material = value;
        }

        public bool raycastTarget { get; set; } = true;

        public RectTransform rectTransform => transform as RectTransform;

        /// <summary>
        /// Marks the material for rebuilding before the next render; nothing renders here.
        /// </summary>
        public virtual void SetMaterialDirty()
        {
        }
    }

    /// <summary>
    /// A Graphic that masks can clip.
    /// </summary>
    public abstract class MaskableGraphic : Graphic
    {
    }

    /// <summary>
    /// Shows a sprite, possibly partly filled.
    /// </summary>
    public class Image : MaskableGraphic
    {
        private float _fillAmount = 1;

        public Sprite sprite { get; set; }

        /// <summary>
        /// The filled part, clamped to [0, 1].
        /// </summary>
        public float fillAmount
        {
            get => _fillAmount;
            set => _fillAmount = Mathf.Clamp01(value);
        }
    }

    /// <summary>
    /// Shows a texture region.
    /// </summary>
    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }

        public Rect uvRect { get; set; } = new Rect(0, 0, 1, 1);
    }

    /// <summary>
    /// A legacy UI text label.
    /// </summary>
    public class Text : MaskableGraphic
    {
        public virtual string text { get; set; } = "";
    }
}
