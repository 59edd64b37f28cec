/*
 * Sets the LayoutElement's minimum width to the text's preferred width plus a fixed margin, on
 * Start, on each enable and from the Execute context menu.
 */
using JetBrains.Annotations;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace LanleLia.UI
{
  public class LayoutWidthFromText : MonoBehaviour
  {
    [SerializeField, UsedImplicitly] private TextMeshProUGUI _text;
    [SerializeField, UsedImplicitly] private float _emptyWidth;

    private void Start()
    {
      OnEnable();
    }

    [ContextMenu("Execute")]
    private void OnEnable()
    {
      var layout = GetComponent<LayoutElement>();
      _text.CalculateLayoutInputHorizontal();
      _text.CalculateLayoutInputVertical();
      layout.minWidth = _text.preferredWidth + _emptyWidth;
    }
  }
}
