// Stands in for the Unity engine: UnityEngine.Transform and UnityEngine.RectTransform.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Position, scale and rotation of a GameObject, and its place in the hierarchy. World values
    /// follow the parents' positions and scales; rotation is kept as given and does not turn
    /// child positions.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        internal Transform _parent;
        internal readonly List<Transform> _children = new List<Transform>();
        private Vector3 _localPosition;
        private Vector3 _localScale = new Vector3(1f, 1f, 1f);
        private Quaternion _rotation = Quaternion.identity;

        public Vector3 localPosition
        {
            get { return _localPosition; }
            set { _localPosition = value; }
        }

        public Vector3 localScale
        {
            get { return _localScale; }
            set { _localScale = value; }
        }

        public Quaternion rotation
        {
            get { return _rotation; }
            set { _rotation = value; }
        }

        /// <summary>
        /// The position in world space.
        /// </summary>
        public Vector3 position
        {
            get { return ReferenceEquals(_parent, null) ? _localPosition : _parent.TransformPoint(_localPosition); }
            set { _localPosition = ReferenceEquals(_parent, null) ? value : _parent.InverseTransformPoint(value); }
        }

        internal Vector3 lossyScale
        {
            get
            {
                return ReferenceEquals(_parent, null) ? _localScale : Multiply(_parent.lossyScale, _localScale);
            }
        }

        public Transform parent
        {
            get { return _parent; }
            set { SetParent(value, true); }
        }

        /// <summary>
        /// The topmost transform of the hierarchy.
        /// </summary>
        public Transform root
        {
            get { return ReferenceEquals(_parent, null) ? this : _parent.root; }
        }

        public int childCount
        {
            get { return _children.Count; }
        }

        public void SetParent(Transform parent)
        {
            SetParent(parent, true);
        }

        /// <summary>
        /// Moves this transform under parent (null: to the scene root) as its last child. With
        /// worldPositionStays the world position and scale are kept, else the local ones. The
        /// object's behaviours get OnEnable/OnDisable if that changes whether it is active.
        /// </summary>
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (ReferenceEquals(parent, null))
            {
                parent = null;
            }
            Vector3 worldPosition = position;
            Vector3 worldScale = lossyScale;
            if (!ReferenceEquals(_parent, null))
            {
                _parent._children.Remove(this);
            }
            _parent = parent;
            if (!ReferenceEquals(parent, null))
            {
                parent._children.Add(this);
            }
            if (worldPositionStays)
            {
                position = worldPosition;
                _localScale = ReferenceEquals(parent, null) ? worldScale : Divide(worldScale, parent.lossyScale);
            }
            EngineHost.RefreshTree(gameObject);
        }

        /// <summary>
        /// Moves this transform to the end of its parent's children (drawn last, on top).
        /// </summary>
        public void SetAsLastSibling()
        {
            if (!ReferenceEquals(_parent, null))
            {
                _parent._children.Remove(this);
                _parent._children.Add(this);
            }
        }

        internal Vector3 TransformPoint(Vector3 point)
        {
            Vector3 p = position;
            Vector3 s = lossyScale;
            return new Vector3(p.x + point.x * s.x, p.y + point.y * s.y, p.z + point.z * s.z);
        }

        /// <summary>
        /// A world-space point in this transform's local space.
        /// </summary>
        public Vector3 InverseTransformPoint(Vector3 position)
        {
            Vector3 p = this.position;
            return InverseTransformVector(new Vector3(position.x - p.x, position.y - p.y, position.z - p.z));
        }

        /// <summary>
        /// A world-space vector in this transform's local space (scale only).
        /// </summary>
        public Vector3 InverseTransformVector(Vector3 vector)
        {
            return Divide(vector, lossyScale);
        }

        /// <summary>
        /// A local vector in world space (scale only).
        /// </summary>
        public Vector3 TransformVector(float x, float y, float z)
        {
            return Multiply(lossyScale, new Vector3(x, y, z));
        }

        /// <summary>
        /// Enumerates the children (a copy of the list, so the loop may reparent them).
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return _children.ToArray().GetEnumerator();
        }

        /// <summary>
        /// Takes the place of the transform a RectTransform replaces.
        /// </summary>
        internal void TakeOver(Transform old)
        {
            CopyFrom(old);
            _parent = old._parent;
            if (!ReferenceEquals(_parent, null))
            {
                _parent._children[_parent._children.IndexOf(old)] = this;
            }
            foreach (Transform child in old._children)
            {
                child._parent = this;
                _children.Add(child);
            }
            old._children.Clear();
            old._destroyed = true;
        }

        /// <summary>
        /// Copies the local values (not the hierarchy), for Instantiate.
        /// </summary>
        internal virtual void CopyFrom(Transform source)
        {
            _localPosition = source._localPosition;
            _localScale = source._localScale;
            _rotation = source._rotation;
        }

        private static Vector3 Multiply(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        }

        private static Vector3 Divide(Vector3 a, Vector3 b)
        {
            return new Vector3(b.x == 0f ? 0f : a.x / b.x, b.y == 0f ? 0f : a.y / b.y, b.z == 0f ? 0f : a.z / b.z);
        }
    }

    /// <summary>
    /// The transform of a UI element: a rectangle of size sizeDelta around its pivot (the
    /// centre), placed at anchoredPosition (the local x and y) in its parent.
    /// </summary>
    public sealed class RectTransform : Transform
    {
        private Vector2 _sizeDelta = new Vector2(100f, 100f);

        public Vector2 sizeDelta
        {
            get { return _sizeDelta; }
            set { _sizeDelta = value; }
        }

        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        /// <summary>
        /// The rectangle in local space, centred on the pivot.
        /// </summary>
        public Rect rect
        {
            get { return new Rect(-_sizeDelta.x / 2f, -_sizeDelta.y / 2f, _sizeDelta.x, _sizeDelta.y); }
        }

        internal override void CopyFrom(Transform source)
        {
            base.CopyFrom(source);
            if (source is RectTransform rectSource)
            {
                _sizeDelta = rectSource._sizeDelta;
            }
        }
    }
}
