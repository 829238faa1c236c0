// Stand-in for Unity's Transform and RectTransform: not Unity's code.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal List<Transform> children = new List<Transform>();
        private Transform parentTransform;

        public Vector3 localPosition = Vector3.zero;
        public Quaternion localRotation = Quaternion.identity;

        public Transform parent { get { return parentTransform; } }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays) {
                position = worldPosition;
                rotation = worldRotation;
            }
        }

        /// <summary>
        /// Nothing in this stand-in is scaled.
        /// </summary>
        public Vector3 lossyScale
        {
            get { return new Vector3(1f, 1f, 1f); }
        }

        public Vector3 position
        {
            get {
                if (parentTransform == null) {
                    return localPosition;
                }
                return parentTransform.position + parentTransform.rotation * localPosition;
            }
            set {
                if (parentTransform == null) {
                    localPosition = value;
                    return;
                }
                localPosition = Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position);
            }
        }

        public Quaternion rotation
        {
            get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
            set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
        }

        public void Rotate(Vector3 eulers)
        {
            localRotation = localRotation * Quaternion.Euler(eulers.x, eulers.y, eulers.z);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta = Vector2.zero;

        public Rect rect
        {
            // Width and height come from sizeDelta alone, which matches Unity only when the
            // anchors meet at one point; Unity also adds the parent's size times the anchor
            // spread.
            get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); }
        }
    }
}
