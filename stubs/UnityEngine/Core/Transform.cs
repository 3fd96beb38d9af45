// Stand-in for UnityEngine.Transform and RectTransform: hierarchy and real local/world maths (no layout engine).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 localPos;
        Quaternion localRot = new Quaternion(0, 0, 0, 1);
        Vector3 localScl = new Vector3(1, 1, 1);

        internal Transform() { }

        // ---- hierarchy ----
        public Transform parent { get { return parentTransform; } set { SetParent(value, true); } }
        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, parentTransform)) return;
            for (var t = p; t != null; t = t.parentTransform)
                if (ReferenceEquals(t, this)) return;
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            if (parentTransform != null) parentTransform.children.Remove(this);
            else EngineHost.RemoveRoot(gameObject);
            parentTransform = p;
            if (p != null) p.children.Add(this);
            else if (!gameObject.isAsset) EngineHost.AddRoot(gameObject);
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                var ps = p == null ? new Vector3(1, 1, 1) : p.lossyScale;
                localScale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
            }
            EngineHost.RefreshActive(gameObject);
        }
        /// Parents without any bookkeeping (trees under construction).
        internal void AttachRaw(Transform p)
        {
            parentTransform = p;
            p.children.Add(this);
        }
        public Transform root { get { var t = this; while (t.parentTransform != null) t = t.parentTransform; return t; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
        public bool IsChildOf(Transform p)
        {
            for (var t = this; t != null; t = t.parentTransform) if (ReferenceEquals(t, p)) return true;
            return false;
        }
        public void DetachChildren() { foreach (var c in children.ToArray()) c.SetParent(null, true); }
        public int GetSiblingIndex() { return parentTransform == null ? EngineHost.RootIndex(gameObject) : parentTransform.children.IndexOf(this); }
        public void SetSiblingIndex(int index)
        {
            // A root object keeps its place in this stub, which returns at once when there is no
            // parent; Unity reorders the object among its scene's root objects.
            if (parentTransform == null) return;
            var list = parentTransform.children;
            list.Remove(this);
            list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
        }
        public void SetAsFirstSibling() { SetSiblingIndex(0); }
        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

        /// Child by name or path ("a/b"), including inactive children.
        public Transform Find(string name)
        {
            if (name == null) return null;
            Transform t = this;
            foreach (var part in name.Split('/'))
            {
                if (part.Length == 0 || part == ".") continue;
                if (part == "..") { t = t.parentTransform; if (t == null) return null; continue; }
                Transform next = null;
                foreach (var c in t.children) if (c.gameObject.name == part) { next = c; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }
        public Transform FindChild(string name) { return Find(name); }

        internal IEnumerable<GameObject> SelfAndDescendants(bool includeInactive = true)
        {
            if (!includeInactive && !gameObject.activeInHierarchy) yield break;
            yield return gameObject;
            foreach (var c in children.ToArray())
                foreach (var g in c.SelfAndDescendants(includeInactive)) yield return g;
        }

        // ---- local values ----
        public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
        public Quaternion localRotation { get { return localRot; } set { localRot = value; } }
        public Vector3 localScale { get { return localScl; } set { localScl = value; } }
        public Vector3 localEulerAngles { get { return localRot.eulerAngles; } set { localRot = Quaternion.Euler(value); } }

        // ---- world values ----
        public Vector3 position
        {
            get { return parentTransform == null ? localPos : parentTransform.TransformPoint(localPos); }
            set { localPos = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return parentTransform == null ? localRot : Mul(parentTransform.rotation, localRot); }
            set { localRot = parentTransform == null ? value : Mul(Inverse(parentTransform.rotation), value); }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        /// <summary>
        /// Multiplies local scales axis by axis and ignores every rotation on the way up. Under a
        /// rotated parent with non-uniform scale, the result differs from Unity, whose lossyScale
        /// takes those rotations into account. SetParent uses this value to rebuild localScale, so
        /// the difference carries over there.
        /// </summary>
        public Vector3 lossyScale
        {
            get
            {
                var s = localScl;
                for (var t = parentTransform; t != null; t = t.parentTransform)
                    s = new Vector3(s.x * t.localScl.x, s.y * t.localScl.y, s.z * t.localScl.z);
                return s;
            }
        }
        public Vector3 forward { get { return rotation * new Vector3(0, 0, 1); } set { rotation = Quaternion.LookRotation(value, new Vector3(0, 1, 0)); } }
        public Vector3 right { get { return rotation * new Vector3(1, 0, 0); } }
        public Vector3 up { get { return rotation * new Vector3(0, 1, 0); } }

        public Vector3 TransformPoint(Vector3 p)
        {
            var local = localRot * new Vector3(p.x * localScl.x, p.y * localScl.y, p.z * localScl.z) + localPos;
            return parentTransform == null ? local : parentTransform.TransformPoint(local);
        }
        public Vector3 TransformPoint(float x, float y, float z) { return TransformPoint(new Vector3(x, y, z)); }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var local = parentTransform == null ? p : parentTransform.InverseTransformPoint(p);
            var v = Inverse(localRot) * (local - localPos);
            return new Vector3(Div(v.x, localScl.x), Div(v.y, localScl.y), Div(v.z, localScl.z));
        }
        public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
        public void Translate(Vector3 translation) { position = position + TransformDirection(translation); }
        public void Rotate(float x, float y, float z) { localRot = Mul(localRot, Quaternion.Euler(x, y, z)); }
        public void Rotate(Vector3 axis, float angle) { localRot = Mul(localRot, AngleAxis(angle, axis)); }
        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            var q = AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = Mul(q, rotation);
        }
        public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, new Vector3(0, 1, 0)); }
        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            var d = worldPosition - position;
            if (d.x != 0 || d.y != 0 || d.z != 0) rotation = Quaternion.LookRotation(d, worldUp);
        }
        public void LookAt(Transform target) { LookAt(target.position); }

        // ---- quaternion helpers (kept here so the maths types need only Unity's own members) ----
        static float Div(float a, float b) { return b == 0 ? 0 : a / b; }
        internal static Quaternion Mul(Quaternion a, Quaternion b)
        {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
                a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }
        internal static Quaternion Inverse(Quaternion q)
        {
            float n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
            if (n == 0) return new Quaternion(0, 0, 0, 1);
            return new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n);
        }
        internal static Quaternion AngleAxis(float degrees, Vector3 axis)
        {
            float len = (float)Math.Sqrt(axis.x * axis.x + axis.y * axis.y + axis.z * axis.z);
            if (len == 0) return new Quaternion(0, 0, 0, 1);
            float half = degrees * (float)Math.PI / 360f, s = (float)Math.Sin(half) / len;
            return new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(half));
        }
    }

    /// Every GameObject's transform is a RectTransform. anchoredPosition(3D) maps onto localPosition.
    public sealed class RectTransform : Transform
    {
        internal RectTransform() { }

        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
        /// <summary>
        /// Reads and writes localPosition directly, whatever the anchors and pivot are. In Unity,
        /// anchoredPosition is measured from the anchor reference point, so the two agree only
        /// while the anchors sit at the parent's pivot, as they do with the default values here.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get { var p = localPosition; return new Vector2(p.x, p.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }
        public Vector3 anchoredPosition3D { get { return localPosition; } set { localPosition = value; } }
        /// <summary>
        /// The size always comes from sizeDelta alone. Unity adds the parent's size times
        /// (anchorMax - anchorMin). For example, anchors from 0 to 1 under a parent 200 wide, with
        /// sizeDelta.x 0, give a width of 200 in Unity and 0 here.
        /// </summary>
        public Rect rect { get { var s = sizeDelta; var p = pivot; return new Rect(-p.x * s.x, -p.y * s.y, s.x, s.y); } }
        public Vector2 offsetMin
        {
            get { return anchoredPosition - Scale(sizeDelta, pivot); }
            set
            {
                var off = value - offsetMin;
                sizeDelta = sizeDelta - off;
                anchoredPosition = anchoredPosition + Scale(off, new Vector2(1 - pivot.x, 1 - pivot.y));
            }
        }
        public Vector2 offsetMax
        {
            get { return anchoredPosition + Scale(sizeDelta, new Vector2(1 - pivot.x, 1 - pivot.y)); }
            set
            {
                var off = value - offsetMax;
                sizeDelta = sizeDelta + off;
                anchoredPosition = anchoredPosition + Scale(off, pivot);
            }
        }
        static Vector2 Scale(Vector2 a, Vector2 b) { return new Vector2(a.x * b.x, a.y * b.y); }
        internal void CopyFrom(RectTransform o)
        {
            anchorMin = o.anchorMin; anchorMax = o.anchorMax; pivot = o.pivot; sizeDelta = o.sizeDelta;
            localPosition = o.localPosition; localRotation = o.localRotation; localScale = o.localScale;
        }
    }
}
