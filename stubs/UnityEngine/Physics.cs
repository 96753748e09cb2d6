// Stand-in for the game engine (UnityEngine): picking. Physics.Raycast hits box colliders on the
// asked layers by their boxes in world space; there is no other physics.
using System;
using System.Linq;

namespace UnityEngine
{
    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public float distance { get; internal set; }

        public Transform transform
        {
            get { return collider == null ? null : collider.transform; }
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;
    }

    public static class Physics
    {
        /// <summary>The nearest box on a layer of the mask that the ray enters within the distance.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            var best = float.MaxValue;
            foreach (var box in Object.FindObjectsOfType<BoxCollider>().Where(b => b.enabled && (layerMask & (1 << b.gameObject.layer)) != 0))
            {
                float distance;
                if (Hits(box, ray, out distance) && distance <= maxDistance && distance < best)
                {
                    best = distance;
                    hitInfo = new RaycastHit { collider = box, distance = distance };
                }
            }
            return hitInfo.collider != null;
        }

        private static bool Hits(BoxCollider box, Ray ray, out float distance)
        {
            var origin = box.transform.InverseTransformPoint(ray.origin);
            var through = box.transform.InverseTransformPoint(ray.origin + ray.direction);
            var direction = through - origin;
            float near = float.MinValue, far = float.MaxValue;
            var o = new[] { origin.x, origin.y, origin.z };
            var d = new[] { direction.x, direction.y, direction.z };
            var min = new[] { box.center.x - box.size.x / 2, box.center.y - box.size.y / 2, box.center.z - box.size.z / 2 };
            var max = new[] { box.center.x + box.size.x / 2, box.center.y + box.size.y / 2, box.center.z + box.size.z / 2 };
            distance = 0;
            for (var i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-9)
                {
                    if (o[i] < min[i] || o[i] > max[i])
                    {
                        return false;
                    }
                    continue;
                }
                var t1 = (min[i] - o[i]) / d[i];
                var t2 = (max[i] - o[i]) / d[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            // A ray that starts inside a box gets near below zero, so it is reported as a hit at
            // distance 0. Unity does not detect a collider from a ray whose origin lies inside it.
            distance = Math.Max(near, 0);
            return near <= far && far >= 0;
        }
    }
}
