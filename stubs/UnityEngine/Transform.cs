// Stand-in for the Unity engine's Transform and RectTransform: local position, rotation and scale under
// a parent chain (world values compose the parents'), children in sibling order, and the UI rectangle
// (anchors, pivot, sizeDelta, anchoredPosition, rect) computed from the parent's rect as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform parentField;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();
        private Vector3 _localPosition;
        private Quaternion _localRotation = Quaternion.identity;
        private Vector3 _localScale = Vector3.one;

        internal Transform()
        {
        }

        public Transform parent
        {
            get { return parentField; }
            set { SetParent(value); }
        }

        public Transform root
        {
            get { return parentField == null ? this : parentField.root; }
        }

        /// <summary>True for the transform itself and for any transform below the given one.</summary>
        public bool IsChildOf(Transform parent)
        {
            for (Transform t = this; t != null; t = t.parentField)
            {
                if (ReferenceEquals(t, parent)) return true;
            }
            return false;
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public IEnumerator GetEnumerator()
        {
            // The enumeration walks a copy of the children taken when it starts, so reparenting
            // inside a foreach does not change what is visited; Unity's enumerator instead reads
            // the live children by index on each step.
            return children.ToArray().GetEnumerator();
        }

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

        public Vector3 position
        {
            get { return parentField == null ? _localPosition : parentField.TransformPoint(_localPosition); }
            set { _localPosition = parentField == null ? value : parentField.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentField == null ? _localRotation : parentField.rotation * _localRotation; }
            set { _localRotation = parentField == null ? value : Quaternion.Inverse(parentField.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 lossyScale
        {
            get { return parentField == null ? _localScale : Vector3.Scale(parentField.lossyScale, _localScale); }
        }

        public Vector3 up
        {
            get { return rotation * Vector3.up; }
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 inParent = _localPosition + _localRotation * Vector3.Scale(_localScale, point);
            return parentField == null ? inParent : parentField.TransformPoint(inParent);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 inParent = parentField == null ? point : parentField.InverseTransformPoint(point);
            Vector3 p = Quaternion.Inverse(_localRotation) * (inParent - _localPosition);
            return new Vector3(Divide(p.x, _localScale.x), Divide(p.y, _localScale.y), Divide(p.z, _localScale.z));
        }

        private static float Divide(float a, float b)
        {
            return b == 0f ? 0f : a / b;
        }

        public void SetParent(Transform parent)
        {
            SetParent(parent, true);
        }

        /// <summary>Keeps the world pose when asked; the old and new parents get OnTransformChildrenChanged,
        /// and the object's behaviours OnEnable/OnDisable when its active state changes with the move.</summary>
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            // Nothing here stops a transform from being parented to itself or to one of its own
            // descendants, which would make a loop in the parent chain; Unity refuses such a
            // parent and leaves the hierarchy unchanged.
            if (ReferenceEquals(parent, parentField)) return;
            bool wasActive = gameObject.activeInHierarchy;
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            Transform old = parentField;
            SetParentRaw(parent);
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                Vector3 parentScale = parent == null ? Vector3.one : parent.lossyScale;
                _localScale = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
            }
            // Only the old and new parents are notified; Unity also sends OnTransformParentChanged
            // to the moved object and its descendants, which this stub does not.
            if (old != null) Engine.Notify(old.gameObject, "OnTransformChildrenChanged");
            if (parent != null) Engine.Notify(parent.gameObject, "OnTransformChildrenChanged");
            if (wasActive != gameObject.activeInHierarchy) Engine.RefreshTree(gameObject);
        }

        internal void SetParentRaw(Transform parent)
        {
            Siblings.Remove(this);
            parentField = parent;
            Siblings.Add(this);
        }

        private List<Transform> Siblings
        {
            get { return parentField != null ? parentField.children : Engine.roots; }
        }

        public int GetSiblingIndex()
        {
            return Siblings.IndexOf(this);
        }

        public void SetSiblingIndex(int index)
        {
            List<Transform> siblings = Siblings;
            siblings.Remove(this);
            siblings.Insert(Math.Max(0, Math.Min(index, siblings.Count)), this);
        }

        public void SetAsLastSibling()
        {
            SetSiblingIndex(int.MaxValue);
        }

        internal virtual void CopyLocal(Transform source)
        {
            _localPosition = source._localPosition;
            _localRotation = source._localRotation;
            _localScale = source._localScale;
        }

        /// <summary>Takes the place of the object's previous transform (AddComponent&lt;RectTransform&gt;).</summary>
        internal void ReplaceTransform(Transform old)
        {
            CopyLocal(old);
            parentField = old.parentField;
            List<Transform> siblings = Siblings;
            siblings[siblings.IndexOf(old)] = this;
            foreach (Transform child in old.children)
            {
                child.parentField = this;
                children.Add(child);
            }
            old.children.Clear();
            old.destroyed = true;
        }
    }

    /// <summary>
    /// anchoredPosition is the pivot's offset from the anchors' reference point in the parent's rect,
    /// kept in localPosition; changing anchors, pivot or size keeps anchoredPosition, as in Unity.
    /// </summary>
    public sealed class RectTransform : Transform
    {
        private Vector2 _anchorMin = new Vector2(0.5f, 0.5f);
        private Vector2 _anchorMax = new Vector2(0.5f, 0.5f);
        private Vector2 _pivot = new Vector2(0.5f, 0.5f);
        private Vector2 _sizeDelta = new Vector2(100f, 100f);

        internal RectTransform()
        {
        }

        public Vector2 anchorMin
        {
            get { return _anchorMin; }
            set { SetLayout(ref _anchorMin, value, true); }
        }

        public Vector2 anchorMax
        {
            get { return _anchorMax; }
            set { SetLayout(ref _anchorMax, value, true); }
        }

        public Vector2 sizeDelta
        {
            get { return _sizeDelta; }
            set { SetLayout(ref _sizeDelta, value, true); }
        }

        public Vector2 pivot
        {
            get { return _pivot; }
            set { SetLayout(ref _pivot, value, false); }
        }

        public Vector2 anchoredPosition
        {
            get { return (Vector2)localPosition - AnchorReference(); }
            set
            {
                Vector2 reference = AnchorReference();
                localPosition = new Vector3(reference.x + value.x, reference.y + value.y, localPosition.z);
            }
        }

        /// <summary>In local space around the pivot: sizeDelta plus the anchors' share of the parent's rect.</summary>
        public Rect rect
        {
            get
            {
                Vector2 size = _sizeDelta + Vector2.Scale(_anchorMax - _anchorMin, ParentSize);
                return new Rect(-_pivot.x * size.x, -_pivot.y * size.y, size.x, size.y);
            }
        }

        private Vector2 ParentSize
        {
            get { return parentField is RectTransform p ? p.rect.size : Vector2.zero; }
        }

        private Vector2 AnchorReference()
        {
            if (!(parentField is RectTransform p)) return Vector2.zero;
            Rect parentRect = p.rect;
            Vector2 min = parentRect.min + Vector2.Scale(_anchorMin, parentRect.size);
            Vector2 max = parentRect.min + Vector2.Scale(_anchorMax, parentRect.size);
            return min + Vector2.Scale(max - min, _pivot);
        }

        private void SetLayout(ref Vector2 field, Vector2 value, bool dimensions)
        {
            if (field == value) return;
            Vector2 kept = anchoredPosition;
            field = value;
            anchoredPosition = kept;
            if (dimensions && gameObject != null) NotifyDimensionsChange();
        }

        /// <summary>OnRectTransformDimensionsChange here and in the children stretched along with it.</summary>
        private void NotifyDimensionsChange()
        {
            Engine.Notify(gameObject, "OnRectTransformDimensionsChange");
            foreach (Transform child in children.ToArray())
            {
                if (child is RectTransform r && r._anchorMin != r._anchorMax) r.NotifyDimensionsChange();
            }
        }

        internal override void CopyLocal(Transform source)
        {
            base.CopyLocal(source);
            if (!(source is RectTransform r)) return;
            _anchorMin = r._anchorMin;
            _anchorMax = r._anchorMax;
            _pivot = r._pivot;
            _sizeDelta = r._sizeDelta;
        }
    }

    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public Vector2 size
        {
            get { return new Vector2(width, height); }
        }

        public Vector2 min
        {
            get { return new Vector2(x, y); }
        }

        public override string ToString()
        {
            return string.Format("(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height);
        }
    }
}
