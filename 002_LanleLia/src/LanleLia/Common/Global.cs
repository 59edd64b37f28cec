/*
 * On Awake, publishes this component as the static Instance, which OnDestroy clears. It runs in
 * the background only in the editor, caps the frame rate at 30 and raises the profiler's per-frame
 * sample limit.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;
using Object = UnityEngine.Object;
using UnityEngine.Profiling;

namespace LanleLia.Common
{
    public class Global : MonoBehaviour
    {
        private List<Object> _preloadedObjects;
        public static Global Instance { get; private set; }

        private void Awake()
        {
            Instance = this;

            Application.runInBackground = Application.isEditor;
            Application.targetFrameRate = 30;
            
            Profiler.maxNumberOfSamplesPerFrame = 8 * 1048576;
        }

        private void OnDestroy()
        {
            Instance = null;
        }
    }
}
