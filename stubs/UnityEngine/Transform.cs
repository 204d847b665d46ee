// Stand-in for the Unity engine (UnityEngine): Transform, the hierarchy and the position, rotation and scale of a
// GameObject, with real local/world maths.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        private Transform m_Parent;
        private readonly List<Transform> m_Children = new List<Transform>();
        private Vector3 m_LocalPosition = Vector3.zero;
        private Quaternion m_LocalRotation = Quaternion.identity;
        private Vector3 m_LocalScale = Vector3.one;

        internal IEnumerable<Transform> Children { get { return m_Children.Where(c => !c.m_Destroyed && !c.gameObject.m_Destroyed); } }

        public override Transform transform { get { return this; } }

        public Transform parent
        {
            get { return m_Parent; }
            set { SetParent(value, true); }
        }

        public void SetParent(Transform value, bool worldPositionStays)
        {
            if (ReferenceEquals(value, m_Parent)) return;
            Vector3 pos = position; Quaternion rot = rotation;
            bool wasActive = gameObject.activeInHierarchy;
            if (m_Parent != null) m_Parent.m_Children.Remove(this);
            m_Parent = value;
            if (value != null) value.m_Children.Add(this);
            // Only position and rotation are restored; Unity's SetParent also changes localScale
            // to keep the world scale, this stub does not.
            if (worldPositionStays) { position = pos; rotation = rot; }
            StandIn.Engine.OnParentChanged(gameObject, wasActive);
        }

        internal void RemoveChild(Transform child) { m_Children.Remove(child); child.m_Parent = null; }

        /// <summary>Parents without sending messages, keeping the local values (clones and placeholders).</summary>
        internal void AttachTo(Transform parent)
        {
            if (m_Parent != null) m_Parent.m_Children.Remove(this);
            m_Parent = parent;
            parent.m_Children.Add(this);
        }

        public Transform root { get { return m_Parent == null ? this : m_Parent.root; } }
        public int childCount { get { return Children.Count(); } }
        public Transform GetChild(int index) { return Children.ElementAt(index); }

        /// <summary>The child of that name, or the descendant at that path ("a/b").</summary>
        public Transform FindChild(string name)
        {
            Transform t = this;
            foreach (string part in name.Split('/'))
            {
                Transform child = t.Children.FirstOrDefault(c => c.name == part);
                if (child == null) child = StandIn.Placeholders.MissingChild(t, part);
                if (child == null) return null;
                t = child;
            }
            return t;
        }

        public Transform Find(string name) { return FindChild(name); }

        public IEnumerator GetEnumerator() { return Children.ToList().GetEnumerator(); }

        // Local values -------------------------------------------------------------------------------------------

        public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
        public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
        public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }
        public Vector3 localEulerAngles { get { return m_LocalRotation.eulerAngles; } set { m_LocalRotation = Quaternion.Euler(value); } }

        // World values -------------------------------------------------------------------------------------------

        private Vector3 ParentScale { get { return m_Parent == null ? Vector3.one : m_Parent.lossyScale; } }

        public Vector3 lossyScale { get { return Vector3.Scale(ParentScale, m_LocalScale); } }

        public Vector3 position
        {
            get { return m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
            set { m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
            set { m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

        public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
        public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation(Vector3.up, value); } }
        /// <summary>
        /// No setter here; Unity's right can also be set.
        /// </summary>
        public Vector3 right { get { return rotation * Vector3.right; } }

        /// <summary>
        /// Scaling by lossyScale before the world rotation gives Unity's answer only while no
        /// rotated transform sits under a non-uniformly scaled parent.
        /// </summary>
        public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 s = lossyScale;
            Vector3 local = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(s.x == 0 ? 0 : local.x / s.x, s.y == 0 ? 0 : local.y / s.y, s.z == 0 ? 0 : local.z / s.z);
        }

        public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
        public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }

        public void Rotate(Vector3 axis, float angle) { localRotation = localRotation * Quaternion.AngleAxis(angle, axis); }

        public void LookAt(Transform target) { LookAt(target.position, Vector3.up); }
        public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }
        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 dir = worldPosition - position;
            if (dir != Vector3.zero) rotation = Quaternion.LookRotation(dir, worldUp);
        }
    }
}
