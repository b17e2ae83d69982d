// Stand-in for UnityEngine.Transform and RectTransform (Unity engine): hierarchy, local/world pose, Find.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        /// <summary>
        /// Read-only in this stub, unlike Unity, where setting parent reparents the transform and
        /// keeps its world pose; here only SetParent moves a transform under another.
        /// </summary>
        public Transform parent => m_Parent;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        /// <summary>Moves under p (last child); worldPositionStays keeps the world pose, else the local one.</summary>
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, m_Parent)) return;
            for (var a = p; a is not null; a = a.m_Parent) if (ReferenceEquals(a, this)) return;
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            m_Parent?.children.Remove(this);
            m_Parent = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                var ps = p is null ? Vector3.one : p.lossyScale;
                localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            EngineHost.Refresh(gameObject);
        }

        static float Div(float a, float b) => b == 0 ? 0 : a / b;

        public Vector3 position
        {
            get { return m_Parent is null ? localPosition : m_Parent.TransformPoint(localPosition); }
            set { localPosition = m_Parent is null ? value : m_Parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return m_Parent is null ? localRotation : m_Parent.rotation * localRotation; }
            set { localRotation = m_Parent is null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
        }


        /// <summary>The product of the scales up the hierarchy (rotated, skewed scales are not modelled).</summary>
        public Vector3 lossyScale => m_Parent is null ? localScale : Vector3.Scale(m_Parent.lossyScale, localScale);

        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;

        public Vector3 TransformPoint(Vector3 p)
        {
            var v = localPosition + localRotation * Vector3.Scale(localScale, p);
            return m_Parent is null ? v : m_Parent.TransformPoint(v);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var v = Quaternion.Inverse(localRotation) * ((m_Parent is null ? p : m_Parent.InverseTransformPoint(p)) - localPosition);
            return new Vector3(Div(v.x, localScale.x), Div(v.y, localScale.y), Div(v.z, localScale.z));
        }

        public void LookAt(Vector3 worldPosition)
        {
            var d = worldPosition - position;
            if (d != Vector3.zero) rotation = Quaternion.LookRotation(d);
        }

        /// <summary>Turns about its own axes (Space.Self), degrees.</summary>
        public void Rotate(float xAngle, float yAngle, float zAngle) => localRotation = localRotation * Quaternion.Euler(xAngle, yAngle, zAngle);

        /// <summary>A direct child by name, or a path of names separated by '/'.</summary>
        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
            {
                t = t.children.Find(c => c.name == part);
                if (t is null) return null;
            }
            return t;
        }

        /// <summary>Walks the children by index, as Unity's enumerator does.</summary>
        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < children.Count; i++) yield return children[i];
        }
    }

    [Serializable]
    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    /// <summary>Layout rectangle with anchors and pivot at the centre: its rect is sizeDelta centred on the pivot.</summary>
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
        public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);
    }
}
