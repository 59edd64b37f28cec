/*
 * Plays a page turn over the previous screen. Each enable waits for the end of the frame, copies
 * the screen into a texture shown by _prevScreenImage and stretches the animation container
 * horizontally. It shows the container for _lifetime seconds, then deactivates its own object,
 * which hides the container again.
 */
using System.Collections;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace LanleLia.UI
{
  public class PageFlipper : MonoBehaviour
  {
    [SerializeField, UsedImplicitly] private GameObject _animationContainer;
    [SerializeField, UsedImplicitly] private RawImage _prevScreenImage;

    [SerializeField, UsedImplicitly] private float _lifetime = 1;

    private Texture2D _screenshot;
    private CanvasScaler _canvasScaler;
    private const float BaseWidth = 480;

    private void Awake()
    {
      _canvasScaler = GetComponentInParent<CanvasScaler>();
      // Allocated once at the screen size seen in Awake; every later capture reuses it at that
      // size.
      _screenshot = new Texture2D(Screen.width, Screen.height, TextureFormat.ARGB32, false);
      _animationContainer.SetActive(false);
    }

    private void OnEnable()
    {
      StartCoroutine(_OnEnable());
    }

    private IEnumerator _OnEnable()
    {
      yield return new WaitForEndOfFrame();
      _screenshot.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
      _screenshot.Apply();
      _prevScreenImage.texture = _screenshot;

      var scale = _animationContainer.transform.localScale;
      // Width scale relative to a 480-wide layout: a reference width of 720 gives 1.5.
      scale.x = _canvasScaler.referenceResolution.x / BaseWidth;
      _animationContainer.transform.localScale = scale;

      _animationContainer.SetActive(true);
      yield return new WaitForSeconds(_lifetime);
      gameObject.SetActive(false);
    }

    private void OnDisable()
    {
      _animationContainer.SetActive(false);
    }
  }
}
