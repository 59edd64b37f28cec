/*
 * Downloads images by URL as coroutines on ServerController.Instance and passes the texture to a
 * callback. Textures are cached by URL through weak references, so a cached one is reused only
 * while it is still alive.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ZentaRia.Utility
{
    public class PlayerIconCache
    {
        public static void Get(string url, Action<Texture> callback)
        {
            // A null URL, like a failed download, never calls the callback.
            if (url == null)
            {
                return;
            }

            ServerController.Instance.StartCoroutine(LoadImage(url, callback));
        }

        private static IEnumerator LoadImage(string url, Action<Texture> callback)
        {
            if (_avatarCache.TryGetValue(url, out var textureRef) &&
                textureRef.Target is Texture texture && texture)
            {
                callback(texture);
                yield break;
            }

            var www = new WWW(url);
            yield return www;

            if (www.error != null)
            {
                www.Dispose();
                yield break;
            }

            Texture loaded = www.texture;
            www.Dispose();
            _avatarCache[url] = new WeakReference(loaded);

            callback(loaded);
        }

        private static Dictionary<string, WeakReference> _avatarCache = new Dictionary<string, WeakReference>();

    }
}
