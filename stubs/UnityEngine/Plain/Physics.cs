// Stand-in for the Unity engine (UnityEngine): Physics, colliders, Rigidbody and RaycastHit. Nothing is simulated.
// A raycast follows the start's touch (StandIn.Engine.TapTarget): while a touch on an object is on (and two frames after), it hits the tapped object's
// enabled colliders (on it or its children; with none, a hit whose transform is the tapped object), with the hit
// point worked out from the ray and the collider's shape; otherwise it hits nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1 }

    public struct RaycastHit
    {
        internal Vector3 m_Point;
        internal float m_Distance;
        internal Collider m_Collider;
        internal Transform m_Transform;

        public Vector3 point { get { return m_Point; } }
        public float distance { get { return m_Distance; } }
        public Collider collider { get { return m_Collider; } }
        /// <summary>As in Unity: the transform of the collider's rigidbody when it has one, else the collider's.</summary>
        public Transform transform
        {
            get
            {
                if (m_Collider == null) return m_Transform;
                for (Transform t = m_Collider.transform; t != null; t = t.parent)
                    if (t.gameObject.GetComponents<Rigidbody>().Length > 0) return t;
                return m_Collider.transform;
            }
        }
    }

    public static class Physics
    {
        /// <summary>Every layer but "Ignore Raycast" (2).</summary>
        private const int DefaultRaycastLayers = ~(1 << 2);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            RaycastHit[] hits = RaycastAll(ray, maxDistance, DefaultRaycastLayers);
            hitInfo = hits.Length > 0 ? hits[0] : new RaycastHit();
            return hits.Length > 0;
        }

        public static RaycastHit[] RaycastAll(Ray ray) { return RaycastAll(ray, float.PositiveInfinity, DefaultRaycastLayers); }
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance) { return RaycastAll(ray, maxDistance, DefaultRaycastLayers); }

        /// <summary>The hits on the tapped object, nearest first; none without a tap.</summary>
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask)
        {
            GameObject target = Engine.TapTarget;
            if (target == null || !target.activeInHierarchy) return new RaycastHit[0];
            Collider[] colliders = target.GetComponentsInChildren<Collider>();
            List<RaycastHit> hits = new List<RaycastHit>();
            if (colliders.Length == 0)
            {
                if ((layerMask & (1 << target.layer)) != 0) hits.Add(HitNear(ray, target.transform.position, null, target.transform));
            }
            else
            {
                foreach (Collider c in colliders)
                    if (c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0) hits.Add(c.Hit(ray));
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }

        /// <summary>The point of the ray nearest to a centre, for a shape the ray passes by.</summary>
        internal static RaycastHit HitNear(Ray ray, Vector3 centre, Collider collider, Transform transform)
        {
            Vector3 dir = ray.direction;
            float t = Math.Max(0f, Vector3.Dot(centre - ray.origin, dir));
            Vector3 point = ray.origin + dir * t;
            return new RaycastHit { m_Point = point, m_Distance = t, m_Collider = collider, m_Transform = transform };
        }
    }

    public abstract class Collider : Component
    {
        private bool m_Enabled = true;

        internal Collider() { }

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        /// <summary>Where the ray meets this collider's shape, or passes nearest to it.</summary>
        internal abstract RaycastHit Hit(Ray ray);
    }

    public class BoxCollider : Collider
    {
        private Vector3 m_Center = Vector3.zero;
        private Vector3 m_Size = Vector3.one;

        internal BoxCollider() { }

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public Vector3 size { get { return m_Size; } set { m_Size = value; } }

        /// <summary>Slab test in the box's local space.</summary>
        internal override RaycastHit Hit(Ray ray)
        {
            Transform t = transform;
            Vector3 o = t.InverseTransformPoint(ray.origin) - m_Center;
            Vector3 d = t.InverseTransformPoint(ray.origin + ray.direction) - m_Center - o;
            Vector3 half = m_Size * 0.5f;
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            bool inside = true;
            for (int i = 0; i < 3 && inside; i++)
            {
                float oi = i == 0 ? o.x : i == 1 ? o.y : o.z;
                float di = i == 0 ? d.x : i == 1 ? d.y : d.z;
                float hi = Math.Abs(i == 0 ? half.x : i == 1 ? half.y : half.z);
                if (Math.Abs(di) < 1e-9f) { if (oi < -hi || oi > hi) inside = false; continue; }
                float t1 = (-hi - oi) / di, t2 = (hi - oi) / di;
                if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
                if (t1 > near) near = t1;
                if (t2 < far) far = t2;
            }
            if (!inside || near > far || far < 0f) return Physics.HitNear(ray, t.TransformPoint(m_Center), this, null);
            float along = Math.Max(near, 0f);
            Vector3 point = t.TransformPoint(m_Center + o + d * along);
            return new RaycastHit { m_Point = point, m_Distance = along, m_Collider = this };
        }
    }

    public class SphereCollider : Collider
    {
        private Vector3 m_Center = Vector3.zero;
        private float m_Radius = 0.5f;

        internal SphereCollider() { }

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public float radius { get { return m_Radius; } set { m_Radius = value; } }

        internal override RaycastHit Hit(Ray ray)
        {
            Transform t = transform;
            Vector3 c = t.TransformPoint(m_Center);
            Vector3 s = t.lossyScale;
            float r = m_Radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            Vector3 dir = ray.direction;
            Vector3 oc = ray.origin - c;
            float b = Vector3.Dot(oc, dir);
            float disc = b * b - (oc.sqrMagnitude - r * r);
            if (disc < 0f) return Physics.HitNear(ray, c, this, null);
            float root = (float)Math.Sqrt(disc);
            float along = -b - root >= 0f ? -b - root : -b + root;
            if (along < 0f) return Physics.HitNear(ray, c, this, null);
            Vector3 point = ray.origin + dir * along;
            return new RaycastHit { m_Point = point, m_Distance = along, m_Collider = this };
        }
    }

    /// <summary>A body is not simulated: forces do not move it and it is at rest unless its velocity is set.</summary>
    public class Rigidbody : Component
    {
        private float m_Mass = 1f;
        private bool m_UseGravity = true;
        private bool m_IsKinematic;
        private Vector3 m_Velocity = Vector3.zero;

        internal Rigidbody() { }

        public float mass { get { return m_Mass; } set { m_Mass = value; } }
        public bool useGravity { get { return m_UseGravity; } set { m_UseGravity = value; } }
        public bool isKinematic { get { return m_IsKinematic; } set { m_IsKinematic = value; } }
        public Vector3 velocity { get { return m_Velocity; } set { m_Velocity = value; } }
        public Vector3 position { get { return transform.position; } set { transform.position = value; } }

        public void MovePosition(Vector3 position) { transform.position = position; }
        public void AddForce(Vector3 force, ForceMode mode) { }
        public void AddRelativeForce(Vector3 force) { }
        public void AddRelativeForce(Vector3 force, ForceMode mode) { }
    }

    /// <summary>What OnCollisionEnter is given; nothing collides here, so nothing sends one.</summary>
    public class Collision
    {
        internal Collider m_Collider;

        public GameObject gameObject { get { return m_Collider != null ? m_Collider.gameObject : null; } }
    }
}
