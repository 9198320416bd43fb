// Stand-in for the Unity engine's physics and camera: raycasts against enabled sphere and box
// colliders of active objects by layer mask, rigidbodies that fall with gravity and drag on each
// fixed step (no collisions between bodies), and a perspective camera over Screen.width/height.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Moves rigidbodies by gravity and drag alone on each fixed step, and answers raycasts by
    /// testing the ray against each enabled sphere or box collider on an active object in turn.
    /// </summary>
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
        public Transform transform { get { return collider == null ? null : collider.transform; } }
    }

    public abstract class Collider : Component
    {
        public bool enabled = true;

        /// <summary>The distance along the ray (direction normalized) where it enters, or -1.</summary>
        internal abstract float Intersect(Ray ray);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        internal override float Intersect(Ray ray)
        {
            Vector3 scale = transform.lossyScale;
            float r = radius * Mathf.Max(Mathf.Abs(scale.x), Mathf.Abs(scale.y), Mathf.Abs(scale.z));
            Vector3 m = ray.origin - transform.TransformPoint(center);
            float b = Vector3.Dot(m, ray.direction), c = Vector3.Dot(m, m) - r * r;
            // A ray that starts inside a collider doesn't hit it, as in Unity.
            if (c <= 0f || b > 0f) return -1f;
            float discriminant = b * b - c;
            return discriminant < 0f ? -1f : -b - Mathf.Sqrt(discriminant);
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override float Intersect(Ray ray)
        {
            Vector3 origin = transform.InverseTransformPoint(ray.origin);
            Vector3 direction = transform.InverseTransformPoint(ray.origin + ray.direction) - origin;
            Vector3 min = center - size / 2f, max = center + size / 2f;
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(direction[i]) < 1e-9f)
                {
                    if (origin[i] < min[i] || origin[i] > max[i]) return -1f;
                    continue;
                }
                float t1 = (min[i] - origin[i]) / direction[i], t2 = (max[i] - origin[i]) / direction[i];
                near = Mathf.Max(near, Mathf.Min(t1, t2));
                far = Mathf.Min(far, Mathf.Max(t1, t2));
            }
            return near > far || near < 0f ? -1f : near;
        }
    }

    public class Rigidbody : Component
    {
        public float mass = 1f;
        public float drag;
        public bool useGravity = true;
        public bool isKinematic;
        public Vector3 velocity;

        public Vector3 position { get { return transform.position; } set { transform.position = value; } }

        /// <summary>
        /// Moves the transform at once; Unity's MovePosition takes effect during the next physics
        /// step.
        /// </summary>
        public void MovePosition(Vector3 newPosition) { transform.position = newPosition; }

        /// <summary>
        /// Changes velocity at once; Unity gathers forces and applies them in the next physics
        /// step, so reading velocity right after this call gives a different value there.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            switch (mode)
            {
                case ForceMode.Impulse: velocity += force / mass; break;
                case ForceMode.VelocityChange: velocity += force; break;
                case ForceMode.Acceleration: velocity += force * Time.fixedDeltaTime; break;
                default: velocity += force / mass * Time.fixedDeltaTime; break;
            }
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        internal static void Step(float dt)
        {
            foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>())
            {
                if (body.isKinematic) continue;
                if (body.useGravity) body.velocity += gravity * dt;
                body.velocity *= Mathf.Clamp01(1f - body.drag * dt);
                body.transform.position += body.velocity * dt;
            }
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            ray = new Ray(ray.origin, ray.direction);
            var hits = new List<RaycastHit>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                float distance = c.Intersect(ray);
                if (distance >= 0f && distance <= maxDistance)
                    hits.Add(new RaycastHit { point = ray.GetPoint(distance), distance = distance, collider = c });
            }
            return hits.ToArray();
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit[] hits = RaycastAll(ray, maxDistance, layerMask);
            hitInfo = hits.OrderBy(h => h.distance).FirstOrDefault();
            return hits.Length > 0;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;

        /// <summary>The first enabled camera tagged MainCamera on an active object.</summary>
        public static Camera main
        {
            get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera")); }
        }

        public float aspect { get { return Screen.width / (float)Screen.height; } }

        float TanHalf { get { return Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); } }

        public Ray ScreenPointToRay(Vector3 position)
        {
            float x = (position.x / Screen.width * 2f - 1f) * TanHalf * aspect;
            float y = (position.y / Screen.height * 2f - 1f) * TanHalf;
            Vector3 direction = transform.rotation * new Vector3(x, y, 1f).normalized;
            return new Ray(transform.position + direction * nearClipPlane, direction);
        }

        /// <summary>Screen pixels from the bottom left, z the depth in front of the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            if (Mathf.Abs(local.z) < 1e-6f) local.z = 1e-6f;
            float x = (local.x / (local.z * TanHalf * aspect) + 1f) / 2f * Screen.width;
            float y = (local.y / (local.z * TanHalf) + 1f) / 2f * Screen.height;
            return new Vector3(x, y, local.z);
        }
    }
}
