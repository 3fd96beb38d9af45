// Stand-in for Unity's physics types: Rigidbody, colliders, joints, Collision, Physics, Ray, RaycastHit, LayerMask. Nothing moves by itself; rays test the colliders where they stand.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }

        public Vector3 position
        {
            get { return transform.position; }
            set { transform.position = value; }
        }

        /// <summary>
        /// Unlike Unity, which moves the body during the next physics step, this stub sets the
        /// transform position at once.
        /// </summary>
        public void MovePosition(Vector3 position)
        {
            transform.position = position;
        }

        /// <summary>
        /// Sleep and WakeUp do nothing in this stub, and no sleep state is kept.
        /// </summary>
        public void Sleep()
        {
        }

        public void WakeUp()
        {
        }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;

        public bool isTrigger { get; set; }

        public Rigidbody attachedRigidbody
        {
            get { return GetComponentInParent<Rigidbody>(); }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
    }

    public class Joint : Component
    {
        public Rigidbody connectedBody { get; set; }
        public bool enablePreprocessing { get; set; } = true;
    }

    public class FixedJoint : Joint
    {
    }

    public class SpringJoint : Joint
    {
    }

    public class HingeJoint : Joint
    {
    }

    public struct ContactPoint
    {
        public Vector3 point;
        public Vector3 normal;
    }

    // What the physics engine hands to OnCollisionEnter; the player builds one for its `collide` command.
    public class Collision
    {
        readonly GameObject m_other;

        public Collision(GameObject other)
        {
            m_other = other;
        }

        public GameObject gameObject { get { return m_other; } }
        public Transform transform { get { return m_other != null ? m_other.transform : null; } }
        public Collider collider { get { return m_other != null ? m_other.GetComponent<Collider>() : null; } }
        public Rigidbody rigidbody { get { return m_other != null ? m_other.GetComponent<Rigidbody>() : null; } }
        /// <summary>
        /// This stub always gives zero, where Unity gives the relative speed of the two bodies at
        /// impact.
        /// </summary>
        public Vector3 relativeVelocity { get { return Vector3.zero; } }
        /// <summary>
        /// Unity fills this with the contact points of the collision, but this stub always returns
        /// an empty array.
        /// </summary>
        public ContactPoint[] contacts { get { return new ContactPoint[0]; } }
    }

    public struct Ray
    {
        Vector3 m_origin;
        Vector3 m_direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            m_origin = origin;
            m_direction = direction.normalized;
        }

        public Vector3 origin { get { return m_origin; } set { m_origin = value; } }
        public Vector3 direction { get { return m_direction; } set { m_direction = value.normalized; } }

        public Vector3 GetPoint(float distance)
        {
            return m_origin + m_direction * distance;
        }

        public override string ToString()
        {
            return "Origin: " + m_origin + ", Dir: " + m_direction;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
        public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        // Rays are tested against the enabled box and sphere colliders of active objects; the nearest hit wins.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            bool hit = false;
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                float t;
                if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0 || !Hit(c, ray, out t) || t > maxDistance || (hit && t >= hitInfo.distance))
                {
                    continue;
                }
                hit = true;
                // The hit normal is never set here and stays zero, unlike Unity, which gives the
                // surface normal at the hit point.
                hitInfo = new RaycastHit { point = ray.GetPoint(t), distance = t, collider = c };
            }
            return hit;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            return Raycast(ray, out hitInfo, maxDistance, DefaultRaycastLayers);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            return Raycast(ray, out hitInfo, Mathf.Infinity, DefaultRaycastLayers);
        }

        // Distance along the ray to where it enters the collider (0 when it starts inside).
        static bool Hit(Collider c, Ray ray, out float t)
        {
            t = 0f;
            Transform tr = c.transform;
            var sphere = c as SphereCollider;
            if (sphere != null)
            {
                Vector3 s = tr.lossyScale;
                float r = sphere.radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
                Vector3 to = tr.TransformPoint(sphere.center) - ray.origin;
                float along = Vector3.Dot(to, ray.direction), gap = to.sqrMagnitude - along * along;
                if (gap > r * r)
                {
                    return false;
                }
                float half = (float)System.Math.Sqrt(r * r - gap);
                t = along - half >= 0f ? along - half : along + half;
                return t >= 0f;
            }
            var box = c as BoxCollider;
            if (box == null)
            {
                return false;
            }
            // In the box's own space the ray keeps its parameter, so t is a distance along the world ray.
            Vector3 o = tr.InverseTransformPoint(ray.origin), d = tr.InverseTransformPoint(ray.origin + ray.direction) - o;
            Vector3 lo = box.center - box.size * 0.5f, hi = box.center + box.size * 0.5f;
            float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, min = { lo.x, lo.y, lo.z }, max = { hi.x, hi.y, hi.z };
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(ds[i]) < 1e-8f)
                {
                    if (os[i] < min[i] || os[i] > max[i])
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (min[i] - os[i]) / ds[i], t2 = (max[i] - os[i]) / ds[i];
                near = Mathf.Max(near, Mathf.Min(t1, t2));
                far = Mathf.Min(far, Mathf.Max(t1, t2));
            }
            if (near > far || far < 0f)
            {
                return false;
            }
            t = Mathf.Max(near, 0f);
            return true;
        }
    }

    public struct LayerMask
    {
        static readonly Dictionary<string, int> layers = new Dictionary<string, int>
        {
            { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 },
            { "Prize", 8 }, { "Field", 9 },
        };

        int m_mask;

        public int value { get { return m_mask; } set { m_mask = value; } }

        public static implicit operator int(LayerMask mask) { return mask.m_mask; }
        public static implicit operator LayerMask(int v) { return new LayerMask { m_mask = v }; }

        public static int NameToLayer(string layerName)
        {
            int l;
            return layerName != null && layers.TryGetValue(layerName, out l) ? l : -1;
        }

        public static string LayerToName(int layer)
        {
            foreach (var kv in layers)
            {
                if (kv.Value == layer)
                {
                    return kv.Key;
                }
            }
            return "";
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames)
            {
                int l = NameToLayer(n);
                if (l >= 0)
                {
                    mask |= 1 << l;
                }
            }
            return mask;
        }
    }
}
