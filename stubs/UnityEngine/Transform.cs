// Stand-in for the Unity engine's Transform and RectTransform: the hierarchy with local and
// world position, rotation and scale, computed as the engine does.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentRaw;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition = Vector3.zero;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        internal void CopyLocal(Transform t) { localPosition = t.localPosition; localRotation = t.localRotation; localScale = t.localScale; }

        public Transform parent { get { return parentRaw; } }
        public Transform GetChild(int index) { return children[index]; }
        /// <summary>
        /// Only direct children are matched, by exact name. Unity's Find also takes a path
        /// separated by '/' to reach deeper descendants.
        /// </summary>
        public Transform Find(string n) { return children.Find(c => c.gameObject.name == n); }
        public Transform FindChild(string n) { return Find(n); }
        public IEnumerator GetEnumerator() { return new List<Transform>(children).GetEnumerator(); }

        public Vector3 position
        {
            get { return parentRaw == null ? localPosition : parentRaw.TransformPoint(localPosition); }
            set { localPosition = parentRaw == null ? value : parentRaw.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return parentRaw == null ? localRotation : parentRaw.rotation * localRotation; }
            set { localRotation = parentRaw == null ? value : Quaternion.Inverse(parentRaw.rotation) * value; }
        }
        public Vector3 lossyScale { get { return parentRaw == null ? localScale : Vector3.Scale(parentRaw.lossyScale, localScale); } }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 up { get { return rotation * Vector3.up; } }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 local = localPosition + localRotation * Vector3.Scale(localScale, p);
            return parentRaw == null ? local : parentRaw.TransformPoint(local);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (parentRaw != null) p = parentRaw.InverseTransformPoint(p);
            Vector3 v = Quaternion.Inverse(localRotation) * (p - localPosition);
            return new Vector3(Div(v.x, localScale.x), Div(v.y, localScale.y), Div(v.z, localScale.z));
        }
        static float Div(float a, float b) { return b == 0 ? 0 : a / b; }

        public void Translate(Vector3 translation) { position += rotation * translation; }
        public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z)); }

        public void SetParent(Transform newParent) { SetParent(newParent, true); }
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (newParent == parentRaw) return;
            bool wasActive = gameObject.activeInHierarchy;
            List<Behaviour> wasOn = wasActive ? Engine.ActiveBehaviours(gameObject) : null;
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            if (parentRaw != null) parentRaw.children.Remove(this);
            parentRaw = newParent;
            if (newParent != null) newParent.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = newParent == null ? Vector3.one : newParent.lossyScale;
                localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            bool isActive = gameObject.activeInHierarchy;
            if (wasActive && !isActive) foreach (Behaviour b in wasOn) b.OnBecameInactive();
            if (!wasActive && isActive) Engine.Activate(gameObject);
        }
    }

    /// <summary>
    /// Adds nothing to Transform. Unity's RectTransform also carries anchors, pivot, sizeDelta and
    /// rect.
    /// </summary>
    public class RectTransform : Transform { }
}
