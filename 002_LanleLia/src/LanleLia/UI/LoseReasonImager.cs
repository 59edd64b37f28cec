/*
 * Renders a prefab's canvas to a texture: CaptureImage instantiates the prefab and stores the
 * callback before Start runs. Start sizes a render texture to _imageWidth with the root image's
 * aspect ratio and scales the canvas to match. It then renders the camera into it, copies the
 * pixels into a new Texture2D for the callback, and destroys the instance.
 */
using System;
using System.Collections;
using LanleLia.Core;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace LanleLia.UI
{
  public class LoseReasonImager : MonoBehaviour
  {
    [SerializeField, UsedImplicitly] private Camera _camera;
    [SerializeField, UsedImplicitly] private Canvas _canvas;
    [SerializeField, UsedImplicitly] private Image _rootImage;
    [SerializeField, UsedImplicitly] private int _imageWidth;

    private Action<Texture2D> _callback;

    public static void CaptureImage(GameObject imagerPrefab, Action<Texture2D> callback)
    {
      var imagerGo = Instantiate(imagerPrefab);
      var imager = imagerGo.GetComponent<LoseReasonImager>();
      imager._callback = callback;
    }

    private IEnumerator Start()
    {
      var imgSize = _rootImage.rectTransform.sizeDelta;
      // A 400 x 300 root image with width 800 gives a height of 600 and a scale factor of 2.
      var imgHeight = Mathf.RoundToInt(imgSize.y * _imageWidth / imgSize.x);
      var rt = new RenderTexture(_imageWidth, imgHeight, 0, RenderTextureFormat.ARGB32);
      rt.Create();

      _canvas.scaleFactor = _canvas.GetComponent<CanvasScaler>().scaleFactor = _imageWidth / imgSize.x;

      _camera.targetTexture = rt;

      yield return new WaitForEndOfFrame();
      _camera.Render();

      yield return new WaitForEndOfFrame();
      _camera.targetTexture = null;
      // ReadPixels copies from the active render texture, so rt is made active for the copy and
      // reset afterwards.
      RenderTexture.active = rt;
      var tex = new Texture2D(rt.width, rt.height, TextureFormat.ARGB32, false);
      tex.ReadPixels(new Rect(0, 0, rt.width, rt.height), 0, 0);
      tex.Apply();
      RenderTexture.active = null;
      rt.Release();
      Destroy(rt);

      _callback(tex);
      Destroy(gameObject);
    }
  }
}
