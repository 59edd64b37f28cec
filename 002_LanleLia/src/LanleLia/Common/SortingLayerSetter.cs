/*
 * On Start, or through the Execute context menu, assigns the configured sorting layer to every
 * Renderer under this object, including inactive ones.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace LanleLia.Common
{
    public class SortingLayerSetter : MonoBehaviour
    {
        [SerializeField, UsedImplicitly]
        private string _layer;

        [ContextMenu("Execute")]
        private void Start()
        {
            foreach (Renderer renderer in GetComponentsInChildren<Renderer>(true))
            {
                renderer.sortingLayerName = _layer;
            }
        }
    }
}
