/*
 * Plays a shatter effect over a screenshot. It captures the screen at the end of a frame, sets the
 * capture as the texture of each listed shard renderer, then reveals its children. The returned
 * promise resolves as soon as the shards are shown, not when the effect ends. The texture and the
 * object are destroyed after a set lifetime.
 */
using System.Collections;
using System.Collections.Generic;
using JetBrains.Annotations;
using RSG;
using UnityEngine;
using UnityEngine.UI;

namespace LanleLia.UI
{
    public class CrashAnimation : MonoBehaviour
    {
        [SerializeField, UsedImplicitly] private float _lifetime;
        [SerializeField, UsedImplicitly] private Transform _container;
        [SerializeField, UsedImplicitly] private List<Renderer> _renderers;

        private void Awake()
        {
            // Children stay hidden until the screenshot is applied, so they don't show an empty
            // texture.
            foreach (Transform sortingPart in transform)
            {
                sortingPart.gameObject.SetActive(false);
            }
        }

        public IPromise Play()
        {
            var promise = new Promise();
            StartCoroutine(Play(promise));
            return promise;
        }

        private IEnumerator Play(Promise promise)
        {
            yield return null;

            var rtransf = GetComponent<RectTransform>();
            // The container is scaled by the rect's width and height.
            _container.localScale = new Vector3(rtransf.rect.width, rtransf.rect.height, 1);

            var screenTex = new Texture2D(Screen.width, Screen.height, TextureFormat.ARGB32, false);
            // ReadPixels has to run after rendering finishes, hence the wait for end of frame. It
            // copies the whole screen.
            yield return new WaitForEndOfFrame();

            screenTex.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
            screenTex.Apply();
            var mpb = new MaterialPropertyBlock();
            foreach (Renderer shardRenderer in _renderers)
            {
                mpb.Clear();
                shardRenderer.GetPropertyBlock(mpb);
                mpb.SetTexture("_MainTex", screenTex);
                shardRenderer.SetPropertyBlock(mpb);
            }

            foreach (Transform sortPart in transform)
            {
                sortPart.gameObject.SetActive(true);
            }

            // The promise resolves before the lifetime wait, so callers can carry on while the
            // shards still play.
            promise.Resolve();

            yield return new WaitForSeconds(_lifetime);

            Destroy(screenTex);
            Destroy(gameObject);
        }
    }
}
