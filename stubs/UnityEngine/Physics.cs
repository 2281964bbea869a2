// Stand-in for Unity's physics: axis-aligned box colliders, raycasts against them (layers are not
// modelled), and a CharacterController whose only ground is the floor plane y = 0.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Behaviour { }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = new Vector3(1f, 1f, 1f);

        // Distance along the ray to the box, or -1 when it misses or the ray starts inside.
        internal float Hit(Vector3 origin, Vector3 dir)
        {
            Vector3 c = transform.position + center;
            float[] o = { origin.x, origin.y, origin.z }, d = { dir.x, dir.y, dir.z };
            float[] lo = { c.x - size.x / 2, c.y - size.y / 2, c.z - size.z / 2 };
            float[] hi = { c.x + size.x / 2, c.y + size.y / 2, c.z + size.z / 2 };
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                if (d[i] == 0f)
                {
                    if (o[i] < lo[i] || o[i] > hi[i]) return -1f;
                    continue;
                }
                float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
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
        public float distance;
    }

    public struct LayerMask
    {
        public int value;
        public static implicit operator LayerMask(int mask) => new LayerMask { value = mask };
        public static implicit operator int(LayerMask mask) => mask.value;
    }

    public static class Physics
    {
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance) =>
            Raycast(new Ray(origin, direction), out _, maxDistance, ~0);

        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask)
        {
            hit = new RaycastHit { distance = float.PositiveInfinity };
            foreach (GameObject go in Engine.objects)
                foreach (BoxCollider box in go.components.ToArray().OfType<BoxCollider>())
                {
                    if (!box.enabled || !go.activeInHierarchy) continue;
                    float t = box.Hit(ray.origin, ray.direction);
                    if (t >= 0f && t <= maxDistance && t < hit.distance) hit = new RaycastHit { collider = box, distance = t };
                }
            return hit.collider != null;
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
}
