/*
 * Gives a UI graphic its own copy of its material and keeps two shader vectors, _FirstSplitPoint
 * and _SecondSplitPoint, placed on an edge marked by another RectTransform. Enabling or disabling
 * marks the Graphic's material dirty, so Unity UI calls GetModifiedMaterial. That call destroys
 * the previous copy and builds a new one, or returns the base material while the component is
 * inactive. Update re-runs Refresh every frame, so the vectors follow the marker even when no
 * rebuild happens. Raycasts count only inside this object's own rect.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace LanleLia.UI
{
    [ExecuteInEditMode]
    public class PageMask : UIBehaviour, IMaterialModifier, ICanvasRaycastFilter
    {
        /// <summary>
        /// Marker whose pivot and upward height define the split edge; while it is unset, Refresh
        /// leaves the material untouched.
        /// </summary>
        [SerializeField, UsedImplicitly] private RectTransform _maskBorderPoint;

        private RectTransform _transform;
        private Material _renderMaterial;
        private Graphic _graphic;

        protected override void OnEnable()
        {
            base.OnEnable();
            _graphic = GetComponent<Graphic>();
            _transform = GetComponent<RectTransform>();
            NotifyMaskStateChanged();
        }

        private void Update()
        {
            Refresh();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            ClearCachedMaterial();
            NotifyMaskStateChanged();
        }

        public Material GetModifiedMaterial(Material baseMaterial)
        {
            // The old copy is destroyed first, so each rebuild leaves at most one live copy.
            ClearCachedMaterial();

            if (!IsActive())
            {
                return baseMaterial;
            }

            _renderMaterial = new Material(baseMaterial)
            {
                name = "Page  (" + baseMaterial.name + ")",
                hideFlags = HideFlags.HideAndDontSave
            };

            Refresh();
            return _renderMaterial;
        }

        public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
        {
            return RectTransformUtility.RectangleContainsScreenPoint(_transform, sp, eventCamera);
        }

        private void ClearCachedMaterial()
        {
            if (_renderMaterial != null)
            {
                DestroyImmediate(_renderMaterial);
            }

            _renderMaterial = null;
        }

        /// <summary>
        /// Edit mode, where this class also runs, does not allow Destroy, so the editor path
        /// destroys at once.
        /// </summary>
        private void DestroyImmediate(UnityEngine.Object obj)
        {
            if (obj != null)
            {
                if (Application.isEditor)
                {
                    UnityEngine.Object.DestroyImmediate(obj);
                }
                else
                {
                    UnityEngine.Object.Destroy(obj);
                }
            }
        }

        private void Refresh()
        {
            if (_renderMaterial == null || _maskBorderPoint == null)
            {
                return;
            }

            Vector2 offsetPos = _transform.InverseTransformPoint(_maskBorderPoint.position);
            // Adds the marker's rect height along the marker's own up axis to its pivot, converted
            // into this rect's local space; this is the other end of the edge.
            var maskUp = offsetPos + (Vector2)_transform.InverseTransformVector(_maskBorderPoint.TransformVector(0, _maskBorderPoint.rect.height, 0));

            Vector2 firstSplitPoint = LocalPosToUv(offsetPos);
            Vector2 secondSplitPoint = LocalPosToUv(maskUp);

            _renderMaterial.SetVector("_FirstSplitPoint", firstSplitPoint);
            _renderMaterial.SetVector("_SecondSplitPoint", secondSplitPoint);
        }

        private Vector2 LocalPosToUv(Vector2 localPos)
        {
            Vector2 size = _transform.rect.size;
            // Treats the local origin as the rect's center: for a 200x100 rect, local (50, 0)
            // gives ((50+100)/200, (0+50)/100) = (0.75, 0.5).
            return new Vector2((localPos.x + size.x / 2f) / size.x, (localPos.y + size.y / 2f) / size.y);
        }

        private void NotifyMaskStateChanged()
        {
            if (_graphic != null)
            {
                _graphic.SetMaterialDirty();
            }
        }
    }
}
