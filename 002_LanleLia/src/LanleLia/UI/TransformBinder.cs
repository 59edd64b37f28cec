namespace LanleLia.UI
{
    using JetBrains.Annotations;
    using UnityEngine;

    /// <summary>
    ///     Transform binder binds this transform to another transform's position and rotation.
    /// </summary>
    [ExecuteInEditMode]
    public class TransformBinder : MonoBehaviour
    {
        /// <summary>
        ///     Transform to bind at
        /// </summary>
        [SerializeField, UsedImplicitly(ImplicitUseKindFlags.Assign)]
        private Transform _anchorTransform;

        /// <summary>
        ///     Current transform, cached
        /// </summary>
        private Transform _transform;

        /// <summary>
        /// Caches the transform once per enable; because of ExecuteInEditMode this also runs in the
        /// editor.
        /// </summary>
        private void OnEnable()
        {
            _transform = transform;
        }

        /// <summary>
        ///     Performs a binding.
        /// </summary>
        private void Update()
        {
            if (_anchorTransform != null)
            {
                _transform.position = _anchorTransform.position;
                _transform.rotation = _anchorTransform.rotation;
            }
        }

        /// <summary>
        ///     Implements binding for lagging objects.
        /// </summary>
        private void LateUpdate()
        {
            // Binds again after other scripts have moved the anchor during Update, so the object
            // does not lag a frame behind.
            Update();
        }

        /// <summary>
        ///     Implements binding for camera concurrency.
        /// </summary>
        private void OnPreRender()
        {
            // Copies once more just before rendering to catch anchor moves made by camera scripts.
            // OnPreRender is called only on objects that have a Camera.
            Update();
        }
    }
}
