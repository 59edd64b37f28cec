using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace LanleLia.UI
{
    /// <summary>
    /// Runs in edit mode as well, so the fraction previews in the editor.
    /// </summary>
    [ExecuteInEditMode]
    public class CharacterGrayscaleEffect : MonoBehaviour
    {
        [SerializeField, UsedImplicitly, Range(0f, 1f, order = 1)]
        public float GrayscaleFraction;

        [SerializeField, UsedImplicitly] private Color _originalColor;

        private Image _image;

        private void Start()
        {
            OnEnable();
        }

        /// <summary>
        /// The color captured at the first enable is the base; for example, a fraction of 0.5 lies
        /// halfway between that color and mid grey, with alpha kept. Later enables keep it, since
        /// by then the image holds the greyed color.
        /// </summary>
        private void OnEnable()
        {
            if (_image != null)
            {
                return;
            }

            _image = GetComponent<Image>();

            if (_image != null)
            {
                _originalColor = _image.color;
            }
        }

        private void Update()
        {
            if (_image == null)
            {
                _image = GetComponent<Image>();
            }

            if (_image != null)
            {
                var fullyGrey = new Color(0.5f, 0.5f, 0.5f, _originalColor.a);
                _image.color = Color.Lerp(_originalColor, fullyGrey, GrayscaleFraction);
            }
        }
    }
}
