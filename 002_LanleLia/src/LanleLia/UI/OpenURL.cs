/*
 * Opens the URL set in the inspector through the platform's URL handler whenever this UI element
 * is clicked.
 */
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.EventSystems;

namespace LanleLia.UI
{
    public class OpenURL : MonoBehaviour, IPointerClickHandler
    {
        [SerializeField, UsedImplicitly]
        private string _url;

        public void OnPointerClick(PointerEventData eventData)
        {
            Application.OpenURL(_url);
        }
    }
}
