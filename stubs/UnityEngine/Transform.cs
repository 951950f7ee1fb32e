// Stand-in for Unity's Transform and RectTransform: the hierarchy, with positions and scales (rotations are kept as angles and not applied).
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Vector3 localEulerAngles { get; set; }

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value); }
        }
        public void SetParent(Transform newParent) { SetParent(newParent, true); }
        // With worldPositionStays the object keeps its world position and scale, and its local values change.
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (newParent == this) return;
            Vector3 worldPosition = position, worldScale = lossyScale;
            var wasActive = gameObject.Subtree().Where(g => g.activeInHierarchy).ToList();
            if (parentTransform != null) parentTransform.children.Remove(this);
            parentTransform = newParent;
            if (newParent != null) newParent.children.Add(this);
            if (worldPositionStays)
            {
                position = worldPosition;
                localScale = newParent == null ? worldScale : Vector3.Scale(worldScale, Vector3.Inverse(newParent.lossyScale));
            }
            foreach (GameObject g in wasActive) if (!g.activeInHierarchy) g.OnDeactivated();
            gameObject.Wake();
        }

        public Transform GetChild(int index) { return children[index]; }
        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.gameObject.name == part);
                if (t == null) return null;
            }
            return t;
        }
        public Transform FindChild(string path) { return Find(path); }

        public Vector3 lossyScale
        {
            get { return parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale); }
        }
        public Vector3 position
        {
            get { return parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition); }
            set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
        }
        public Vector3 TransformPoint(Vector3 p) { return position + Vector3.Scale(lossyScale, p); }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 s = lossyScale, d = p - position;
            return new Vector3(s.x == 0 ? 0 : d.x / s.x, s.y == 0 ? 0 : d.y / s.y, s.z == 0 ? 0 : d.z / s.z);
        }
        public Vector3 TransformDirection(Vector3 d) { return d; }
        public Matrix4x4 worldToLocalMatrix
        {
            get { return Matrix4x4.ScaleTranslate(Vector3.Inverse(lossyScale), -position); }
        }

        public void Rotate(Vector3 angles) { localEulerAngles += angles; }
        public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }
        public void LookAt(Transform target) { LookAt(target.position); }
        // Turns to the target: pitch and yaw kept as angles.
        public void LookAt(Vector3 target)
        {
            Vector3 d = target - position;
            localEulerAngles = new Vector3((float)(-System.Math.Atan2(d.y, new Vector2(d.x, d.z).magnitude) * 180 / System.Math.PI),
                (float)(System.Math.Atan2(d.x, d.z) * 180 / System.Math.PI), 0f);
        }

        internal virtual void CopyValues(Transform src)
        {
            localPosition = src.localPosition;
            localScale = src.localScale;
            localEulerAngles = src.localEulerAngles;
        }
        internal void CopyFrom(Transform src)
        {
            CopyValues(src);
            parentTransform = src.parentTransform;
            if (parentTransform != null) parentTransform.children[parentTransform.children.IndexOf(src)] = this;
            children.AddRange(src.children);
            foreach (Transform c in children) c.parentTransform = this;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
        public Vector2 anchoredPosition
        {
            // anchoredPosition is just localPosition's x and y here, whatever the anchors and
            // pivot; Unity measures it from the anchors' reference point.
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }
        /// <summary>
        /// These two offsets are plain stored values here; in Unity they derive from the anchors,
        /// pivot, sizeDelta and position, and setting them changes those.
        /// </summary>
        public Vector2 offsetMin { get; set; }
        public Vector2 offsetMax { get; set; }
        /// <summary>
        /// Built from pivot and sizeDelta only; Unity's rect size also adds the parent's size times
        /// the span between anchorMin and anchorMax.
        /// </summary>
        public Rect rect { get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); } }

        internal override void CopyValues(Transform src)
        {
            base.CopyValues(src);
            if (src is RectTransform r)
            {
                anchorMin = r.anchorMin; anchorMax = r.anchorMax; pivot = r.pivot; sizeDelta = r.sizeDelta;
                offsetMin = r.offsetMin; offsetMax = r.offsetMax;
            }
        }
    }

    /// <summary>
    /// Only Self exists here; Unity's Space also has World.
    /// </summary>
    public enum Space { Self }
}
