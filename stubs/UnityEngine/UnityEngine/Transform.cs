// Stand-in for Unity's Transform: the parent/child hierarchy with local and world position,
// rotation and scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentTr;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }

        public Quaternion localRotation { get; set; } = Quaternion.identity;

        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent { get => parentTr; set => SetParent(value); }

        /// <summary>
        /// Product of the local scales up the chain.
        /// </summary>
        public Vector3 lossyScale => parentTr == null ? localScale : Vector3.Scale(parentTr.lossyScale, localScale);

        public Vector3 position
        {
            // World position scales the local position by the product of all ancestor scales and
            // then applies the parent's rotation. Unity composes each level's full transform
            // instead, so results can differ under rotated ancestors with non-uniform scale.
            get => parentTr == null ? localPosition : parentTr.position + parentTr.rotation * Vector3.Scale(parentTr.lossyScale, localPosition);
            set
            {
                if (parentTr == null)
                {
                    localPosition = value;
                    return;
                }
                Vector3 p = Quaternion.Inverse(parentTr.rotation) * (value - parentTr.position);
                Vector3 s = parentTr.lossyScale;
                localPosition = new Vector3(p.x / s.x, p.y / s.y, p.z / s.z);
            }
        }

        public Quaternion rotation
        {
            get => parentTr == null ? localRotation : parentTr.rotation * localRotation;
            set => localRotation = parentTr == null ? value : Quaternion.Inverse(parentTr.rotation) * value;
        }

        public void SetParent(Transform parent) => SetParent(parent, true);

        /// <summary>
        /// Moving under an active or inactive parent runs OnEnable / OnDisable as in SetActive.
        /// </summary>
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (ReferenceEquals(parent, parentTr))
            {
                return;
            }
            Vector3 pos = position;
            Quaternion rot = rotation;
            bool was = gameObject.activeInHierarchy;
            parentTr?.children.Remove(this);
            parentTr = parent;
            parent?.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
            }
            if (was != gameObject.activeInHierarchy)
            {
                gameObject.Refresh();
            }
        }

        public void SetAsLastSibling()
        {
            // A transform with no parent keeps its place here. Unity instead moves a root object
            // to the end of its scene's root list.
            var list = parentTr?.children;
            if (list != null)
            {
                list.Remove(this);
                list.Add(this);
            }
        }

        /// <summary>
        /// Rotates about the object's own axes (z, then x, then y).
        /// </summary>
        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            localRotation = localRotation * Quaternion.Euler(xAngle, yAngle, zAngle);
        }

        /// <summary>
        /// A child by a path of names separated by '/', inactive ones included.
        /// </summary>
        public Transform Find(string path) => EngineHost.Walk(children, path);

        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        internal void TakeOver(Transform old)
        {
            localPosition = old.localPosition;
            localRotation = old.localRotation;
            localScale = old.localScale;
            children.AddRange(old.children);
            children.ForEach(c => c.parentTr = this);
            parentTr = old.parentTr;
            if (parentTr != null)
            {
                parentTr.children[parentTr.children.IndexOf(old)] = this;
            }
        }
    }
}
