// Stands in for Unity's UI layout components (UnityEngine.UI): LayoutElement, GridLayoutGroup, CanvasScaler.
// No layout is computed; the values set on them are kept.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Layout sizes of an element (-1 means unset).
    /// </summary>
    public class LayoutElement : UIBehaviour
    {
        public float minWidth { get; set; } = -1;
    }

    /// <summary>
    /// Lays children out in a grid; constraintCount is the fixed column or row count.
    /// </summary>
    public class GridLayoutGroup : UIBehaviour
    {
        public int constraintCount { get; set; } = 2;
    }

    /// <summary>
    /// Scales a canvas to the screen from a reference resolution.
    /// </summary>
    public class CanvasScaler : UIBehaviour
    {
        public float scaleFactor { get; set; } = 1;

        public Vector2 referenceResolution { get; set; } = new Vector2(800, 600);
    }
}
