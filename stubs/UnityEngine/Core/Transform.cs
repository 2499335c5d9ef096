// Stand-in for UnityEngine (Unity engine): Transform with a real parent/child hierarchy
// and local/world position, rotation and scale.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World = 0, Self = 1 }

    public class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        Vector3 m_LocalPosition;
        Quaternion m_LocalRotation = Quaternion.identity;
        Vector3 m_LocalScale = Vector3.one;

        protected Transform() { }

        // ---- local ----
        public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
        public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
        public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }
        public Vector3 localEulerAngles { get { return m_LocalRotation.eulerAngles; } set { m_LocalRotation = Quaternion.Euler(value); } }

        // ---- world ----
        public Vector3 position
        {
            get { return m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
            // Any value, NaN included, is stored here, while Unity rejects a position with NaN
            // components and logs an error.
            set { m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
            set { m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

        public Vector3 lossyScale
        {
            get { return m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); }
        }

        public void SetPositionAndRotation(Vector3 position, Quaternion rotation)
        {
            this.rotation = rotation;
            this.position = position;
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            var p = m_LocalPosition + m_LocalRotation * Vector3.Scale(m_LocalScale, point);
            return m_Parent == null ? p : m_Parent.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            var p = m_Parent == null ? point : m_Parent.InverseTransformPoint(point);
            return DivideScale(Quaternion.Inverse(m_LocalRotation) * (p - m_LocalPosition), m_LocalScale);
        }
        public Vector3 TransformDirection(Vector3 direction) { return rotation * direction; }
        public Vector3 TransformVector(Vector3 vector) { return TransformPoint(vector) - TransformPoint(Vector3.zero); }

        static Vector3 DivideScale(Vector3 v, Vector3 s)
        {
            return new Vector3(s.x == 0f ? 0f : v.x / s.x, s.y == 0f ? 0f : v.y / s.y, s.z == 0f ? 0f : v.z / s.z);
        }

        public void Translate(Vector3 translation) { Translate(translation, Space.Self); }

        public void Translate(Vector3 translation, Space relativeTo)
        {
            position += relativeTo == Space.World ? translation : TransformDirection(translation);
        }

        public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z), Space.Self); }

        // ---- hierarchy ----
        public Transform parent { get { return m_Parent; } set { SetParent(value, true); } }

        public Transform root
        {
            get
            {
                var t = this;
                while (t.m_Parent != null) t = t.m_Parent;
                return t;
            }
        }

        public int childCount { get { return m_Children.Count; } }

        public Transform GetChild(int index)
        {
            // This stub throws ArgumentOutOfRangeException, while Unity throws a UnityException
            // with this message.
            if (index < 0 || index >= m_Children.Count) throw new ArgumentOutOfRangeException(nameof(index), "Transform child out of bounds");
            return m_Children[index];
        }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (m_Destroyed || p == m_Parent) return;
            if (p != null && p.IsChildOf(this))
            {
                Debug.LogError("Cannot make a transform a child of itself or its descendant.");
                return;
            }
            Vector3 pos = default(Vector3), scale = default(Vector3);
            Quaternion rot = default(Quaternion);
            if (worldPositionStays) { pos = position; rot = rotation; scale = lossyScale; }
            SetParentRaw(p);
            if (worldPositionStays)
            {
                rotation = rot;
                position = pos;
                m_LocalScale = p == null ? scale : DivideScale(scale, p.lossyScale);
            }
            EngineHost.HierarchyChanged(m_GameObject);
        }

        // Reparent without pose change or lifecycle messages.
        internal void SetParentRaw(Transform p)
        {
            var oldScene = m_GameObject.scene.m_Data;
            if (m_Parent != null) m_Parent.m_Children.Remove(this);
            else oldScene?.m_Roots.Remove(m_GameObject);
            m_Parent = p;
            if (p != null) p.m_Children.Add(this);
            else
            {
                var scene = oldScene ?? SceneManagement.SceneManager.SceneForNewObject();
                m_GameObject.m_Scene = scene;
                scene.m_Roots.Add(m_GameObject);
            }
        }

        public bool IsChildOf(Transform parent)
        {
            for (var t = this; t != null; t = t.m_Parent)
                if (t == parent) return true;
            return false;
        }

        public Transform Find(string n)
        {
            if (n == null) return null;
            var t = this;
            foreach (var part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = null;
                foreach (var c in t.m_Children)
                    if (c.m_GameObject.name == part) { next = c; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }

        /// <summary>
        /// The enumerator walks a copy of the children taken when it is created, so reparenting
        /// during a loop still visits each of them, while Unity's enumerator reads the children by
        /// index as it goes.
        /// </summary>
        public IEnumerator GetEnumerator() { return m_Children.ToArray().GetEnumerator(); }
    }
}
