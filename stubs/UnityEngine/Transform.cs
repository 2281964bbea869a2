// Stand-in for UnityEngine.Transform: a world position and rotation, and the parent/child hierarchy.
// Positions are world positions: a parent does not move its children.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Transform : Component
    {
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;
        private Transform _parent;

        public Transform parent => _parent;

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value.x, value.y, value.z);
        }

        public Vector3 localEulerAngles
        {
            get => eulerAngles;
            set => eulerAngles = value;
        }

        public Vector3 forward => rotation * Vector3.forward;

        public void SetParent(Transform newParent)
        {
            _parent?.gameObject.children.Remove(gameObject);
            _parent = newParent;
            _parent?.gameObject.children.Add(gameObject);
        }
    }
}
