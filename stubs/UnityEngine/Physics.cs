// Stands in for Unity's physics queries and parts: colliders, rigidbodies, layers and contacts. The
// simulation itself is not rebuilt: bodies are not moved by forces or gravity.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

        /// <summary>Enabled colliders of active objects on the mask's layers that touch the sphere.</summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            var found = new List<Collider>();
            foreach (Collider c in Colliders(layerMask))
            {
                if (c.Distance(position) <= radius) found.Add(c);
            }
            return found.ToArray();
        }

        /// <summary>The nearest sphere or box the ray enters; colliders it starts inside are passed over.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask = -1)
        {
            // The default layerMask of -1 takes in every layer, Ignore Raycast too, unlike Unity,
            // whose default raycast mask leaves that layer out.
            hitInfo = new RaycastHit();
            bool hit = false;
            Vector3 dir = direction.normalized;
            foreach (Collider c in Colliders(layerMask))
            {
                if (c.Cast(origin, dir, out float distance, out Vector3 normal) && distance <= maxDistance && (!hit || distance < hitInfo.distance))
                {
                    hit = true;
                    hitInfo = new RaycastHit { point = origin + dir * distance, normal = normal, distance = distance, collider = c };
                }
            }
            return hit;
        }

        static IEnumerable<Collider> Colliders(int layerMask)
        {
            foreach (GameObject go in Host.scene.ToArray())
            {
                if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) continue;
                foreach (Component c in go.components)
                {
                    if (c is Collider collider && collider.enabled) yield return collider;
                }
            }
        }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider;
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        /// <summary>Distance from a world point to the shape, 0 inside it.</summary>
        internal virtual float Distance(Vector3 point) { return float.PositiveInfinity; }

        internal virtual bool Cast(Vector3 origin, Vector3 dir, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            return false;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        internal override float Distance(Vector3 point)
        {
            // The radius is not scaled with the object here, unlike Unity, which multiplies it by
            // the largest absolute axis of the object's scale.
            return Math.Max(0f, Vector3.Distance(point, transform.TransformPoint(center)) - radius);
        }

        internal override bool Cast(Vector3 origin, Vector3 dir, out float distance, out Vector3 normal)
        {
            Vector3 c = transform.TransformPoint(center);
            Vector3 m = origin - c;
            float b = Vector3.Dot(m, dir), q = m.sqrMagnitude - radius * radius, disc = b * b - q;
            distance = -b - (float)Math.Sqrt(Math.Max(0f, disc));
            normal = (origin + dir * distance - c).normalized;
            return q > 0f && disc >= 0f && distance >= 0f;
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2f;

        internal override float Distance(Vector3 point)
        {
            return CapsuleDistance(transform, center, radius, height, point);
        }

        /// <summary>Distance to a capsule standing along the local Y axis.</summary>
        internal static float CapsuleDistance(Transform t, Vector3 center, float radius, float height, Vector3 point)
        {
            Vector3 local = t.InverseTransformPoint(point) - center;
            float half = Math.Max(0f, height / 2f - radius);
            local.y -= Math.Max(-half, Math.Min(half, local.y));
            return Math.Max(0f, local.magnitude - radius);
        }
    }

    public class CharacterController : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2f;

        internal override float Distance(Vector3 point)
        {
            return CapsuleCollider.CapsuleDistance(transform, center, radius, height, point);
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = new Vector3(1f, 1f, 1f);

        internal override float Distance(Vector3 point)
        {
            Vector3 local = transform.InverseTransformPoint(point) - center;
            Vector3 outside = new Vector3(Excess(local.x, size.x), Excess(local.y, size.y), Excess(local.z, size.z));
            return outside.magnitude;
        }

        static float Excess(float v, float size)
        {
            return Math.Max(0f, Math.Abs(v) - size / 2f);
        }

        internal override bool Cast(Vector3 origin, Vector3 dir, out float distance, out Vector3 normal)
        {
            Quaternion inverse = Quaternion.Inverse(transform.rotation);
            Vector3 o = transform.InverseTransformPoint(origin) - center, d = inverse * dir;
            float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, hs = { size.x / 2f, size.y / 2f, size.z / 2f };
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            int axis = -1;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(ds[i]) < 1e-8f)
                {
                    if (Math.Abs(os[i]) > hs[i]) near = float.PositiveInfinity;
                    continue;
                }
                float t1 = (-hs[i] - os[i]) / ds[i], t2 = (hs[i] - os[i]) / ds[i];
                if (Math.Min(t1, t2) > near) { near = Math.Min(t1, t2); axis = i; }
                far = Math.Min(far, Math.Max(t1, t2));
            }
            distance = near;
            normal = Vector3.zero;
            if (axis < 0 || near > far || near < 0f) return false;
            float[] n = new float[3];
            n[axis] = ds[axis] > 0f ? -1f : 1f;
            normal = transform.rotation * new Vector3(n[0], n[1], n[2]);
            return true;
        }
    }

    public class Collision
    {
        Collider other;

        internal Collision(Collider other)
        {
            this.other = other;
        }

        public GameObject gameObject { get { return other.gameObject; } }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool isKinematic;
        public bool useGravity = true;
        public float mass = 1f;

        /// <summary>A force applied over one physics step.</summary>
        public void AddForce(Vector3 force)
        {
            // The velocity changes at once, even on a kinematic body, unlike Unity, which applies
            // the force during the next physics step and ignores it when isKinematic is set.
            velocity = velocity + force / mass * Time.fixedDeltaTime;
        }
    }

    public struct LayerMask
    {
        static readonly List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null };

        int mask;

        public int value { get { return mask; } set { mask = value; } }

        public static implicit operator int(LayerMask m) { return m.mask; }
        public static implicit operator LayerMask(int i) { return new LayerMask { mask = i }; }

        /// <summary>Unity's built-in layers, then each new name takes the next free user layer from 8 up.</summary>
        public static int NameToLayer(string layerName)
        {
            // A name that is not yet known is added as a new layer here, unlike Unity, which
            // returns -1 for an undefined name; once 32 names exist, an unknown name gives -1.
            int index = names.IndexOf(layerName);
            if (index < 0 && names.Count < 32)
            {
                names.Add(layerName);
                index = names.Count - 1;
            }
            return index;
        }

        public static int GetMask(params string[] layerNames)
        {
            int m = 0;
            foreach (string n in layerNames) m |= 1 << NameToLayer(n);
            return m;
        }
    }
}
