// Stand-in for UnityEngine.Transform: a world position and rotation, and the parent/child hierarchy.
// Positions are world positions: a parent does not move its children.
namespace UnityEngine;

public sealed class Transform : Component
{
    public Vector3 position;
    public Quaternion rotation = Quaternion.identity;
    public Transform parent { get; private set; }

    public Vector3 eulerAngles
    {
        get => rotation.eulerAngles;
        set => rotation = Quaternion.Euler(value.x, value.y, value.z);
    }

    public Vector3 localEulerAngles { get => eulerAngles; set => eulerAngles = value; }

    public Vector3 forward => rotation * Vector3.forward;

    public void SetParent(Transform newParent)
    {
        parent?.gameObject.children.Remove(gameObject);
        parent = newParent;
        parent?.gameObject.children.Add(gameObject);
    }
}
