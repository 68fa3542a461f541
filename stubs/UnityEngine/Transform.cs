// Stand-in for the engine's Transform and RectTransform, not the engine: a local pose under a parent, with the world pose worked out from it.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition = Vector3.zero;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent => parentTransform;
        public Transform root => parent == null ? this : parent.root;

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.TransformPoint(localPosition);
            set => localPosition = parent == null ? value : parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public Vector3 eulerAngles => rotation.eulerAngles;
        public Vector3 forward => rotation * Vector3.forward;

        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
        public Vector3 InverseTransformPoint(Vector3 p) => InverseTransformVector(p - position);
        public Vector3 InverseTransformVector(Vector3 v)
        {
            Vector3 s = lossyScale, local = Quaternion.Inverse(rotation) * v;
            return new Vector3(local.x / s.x, local.y / s.y, local.z / s.z);
        }
        Vector3 lossyScale => parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale);

        public void Rotate(float x, float y, float z) => localRotation = localRotation * Quaternion.Euler(x, y, z);
        public void Rotate(Vector3 axis, float angle) => localRotation = localRotation * Quaternion.AngleAxis(angle, axis);

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            Vector3 pos = position;
            Quaternion rot = rotation;
            parent?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            // Only position and rotation are kept; Unity with worldPositionStays also changes
            // localScale so the world scale stays the same.
            if (worldPositionStays) { position = pos; rotation = rot; }
        }

        /// <summary>
        /// Matches only a direct child's name, unlike Unity, where a path such as "a/b" reaches
        /// deeper children.
        /// </summary>
        public Transform Find(string childName) => children.Find(c => c.name == childName);
        public void SetAsLastSibling() { if (parent != null) { parent.children.Remove(this); parent.children.Add(this); } }
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
    }

    /// <summary>A Transform of a UI object. There is no layout: its position is where a script puts it.</summary>
    public class RectTransform : Transform
    {
    }
}
