// Stand-in for Unity's physics: axis-aligned box colliders, raycasts against them (layers are not
// modelled), and a CharacterController whose only ground is the floor plane y = 0.
using System;
using System.Linq;

namespace UnityEngine;

/// <summary>
/// Raycasts pick the nearest enabled BoxCollider on an active object within range, and
/// CharacterController.Move only clamps height against the floor.
/// </summary>
public class Collider : Behaviour { }

public class BoxCollider : Collider
{
    public Vector3 center;
    public Vector3 size = new(1f, 1f, 1f);

    // Distance along the ray to the box; -1 when it misses or the ray starts inside.
    internal float Hit(Ray ray)
    {
        Vector3 c = transform.position + center, o = ray.origin, d = ray.direction;
        float near = float.NegativeInfinity, far = float.PositiveInfinity;
        foreach (var (oi, di, ci, si) in new[] { (o.x, d.x, c.x, size.x), (o.y, d.y, c.y, size.y), (o.z, d.z, c.z, size.z) })
        {
            float t1 = (ci - si / 2f - oi) / di, t2 = (ci + si / 2f - oi) / di;
            if (float.IsNaN(t1) || float.IsNaN(t2)) return -1f;
            near = MathF.Max(near, MathF.Min(t1, t2));
            far = MathF.Min(far, MathF.Max(t1, t2));
        }
        return near > 0f && near <= far ? near : -1f;
    }
}

public struct Ray
{
    public Vector3 origin, direction;
    public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
}

public struct RaycastHit
{
    public Collider collider;
}

public struct LayerMask
{
    public int value;
    public static implicit operator LayerMask(int mask) => new() { value = mask };
    public static implicit operator int(LayerMask mask) => mask.value;
}

public static class Physics
{
    public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance) =>
        Raycast(new Ray(origin, direction), out _, maxDistance, ~0);

    /// <summary>
    /// Only BoxColliders are tested, so a CharacterController is never hit, unlike in Unity.
    /// </summary>
    public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask)
    {
        var nearest = Engine.objects.Where(go => go.activeInHierarchy)
            .SelectMany(go => go.GetComponents<BoxCollider>()).Where(box => box.enabled)
            .Select(box => (box, distance: box.Hit(ray)))
            .Where(h => h.distance >= 0f && h.distance <= maxDistance)
            .OrderBy(h => h.distance).FirstOrDefault();
        hit = new RaycastHit { collider = nearest.box };
        return nearest.box != null;
    }
}

public sealed class CharacterController : Collider
{
    public float height = 2f;
    public bool isGrounded { get; private set; }

    public void Move(Vector3 motion)
    {
        if (!enabled) return;
        Vector3 pos = transform.position + motion;
        isGrounded = pos.y - height / 2f <= 0f;
        if (isGrounded) pos.y = height / 2f;
        transform.position = pos;
    }
}
