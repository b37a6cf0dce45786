// Stand-in for the Unity engine's Transform and RectTransform: local place, rotation and scale
// under a parent, world values derived through the parent chain, and the child list.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        Vector3 localPos;
        Quaternion localRot = Quaternion.identity;
        Vector3 scale = Vector3.one;
        Transform parentTransform;
        readonly List<Transform> children = new List<Transform>();

        internal Transform() { }

        public Vector3 localPosition
        {
            get { return localPos; }
            set { localPos = value; }
        }

        internal Quaternion localRotation
        {
            get { return localRot; }
            set { localRot = value; }
        }

        public Vector3 localScale
        {
            get { return scale; }
            set { scale = value; }
        }

        public Vector3 position
        {
            get { return parentTransform == null ? localPos : parentTransform.TransformPoint(localPos); }
            set { localPos = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentTransform == null ? localRot : parentTransform.rotation * localRot; }
            set { localRot = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        /// <summary>The world scale (products of the local scales up the chain).</summary>
        internal Vector3 lossyScale => parentTransform == null ? scale : Vector3.Scale(parentTransform.lossyScale, scale);

        /// <summary>The object's y axis in the world; setting it turns the object the shortest way.</summary>
        public Vector3 up
        {
            get { return rotation * Vector3.up; }
            set
            {
                Vector3 v = value.normalized;
                Vector3 axis = new Vector3(v.z, 0, -v.x);   // Vector3.up crossed with v
                if (axis.magnitude < 1e-6f)
                {
                    axis = new Vector3(0, 0, 1);
                }
                rotation = Quaternion.AngleAxis(Vector3.Angle(Vector3.up, v), axis);
            }
        }

        internal Vector3 TransformPoint(Vector3 p)
        {
            Vector3 inParent = localPos + localRot * Vector3.Scale(scale, p);
            return parentTransform == null ? inParent : parentTransform.TransformPoint(inParent);
        }

        internal Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 inParent = parentTransform == null ? p : parentTransform.InverseTransformPoint(p);
            Vector3 v = Quaternion.Inverse(localRot) * (inParent - localPos);
            return new Vector3(Divide(v.x, scale.x), Divide(v.y, scale.y), Divide(v.z, scale.z));
        }

        static float Divide(float a, float b) => b == 0 ? 0 : a / b;

        /// <summary>Turns by the given Euler angles about the object's own axes.</summary>
        public void Rotate(Vector3 eulers)
        {
            localRot = localRot * Quaternion.Euler(eulers);
        }

        // ---- Hierarchy ----

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value, true); }
        }

        internal Transform root => parentTransform == null ? this : parentTransform.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
        internal Transform[] Children() => children.ToArray();

        public void SetParent(Transform newParent) => SetParent(newParent, true);

        /// <summary>Moves under a new parent, keeping the world place when worldPositionStays.</summary>
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 worldPos = position;
            Quaternion worldRot = rotation;
            Vector3 worldScale = lossyScale;
            DetachFromParent();
            if (newParent != null)
            {
                parentTransform = newParent;
                newParent.children.Add(this);
            }
            if (worldPositionStays)
            {
                position = worldPos;
                rotation = worldRot;
                Vector3 p = parentTransform == null ? Vector3.one : parentTransform.lossyScale;
                scale = new Vector3(Divide(worldScale.x, p.x), Divide(worldScale.y, p.y), Divide(worldScale.z, p.z));
            }
            gameObject.Refresh();
        }

        internal void DetachFromParent()
        {
            if (parentTransform != null)
            {
                parentTransform.children.Remove(this);
                parentTransform = null;
            }
        }

        internal void CopyPlaceFrom(Transform t)
        {
            localPos = t.localPos;
            localRot = t.localRot;
            scale = t.scale;
            if (t.parentTransform != null)
            {
                parentTransform = t.parentTransform;
                int i = parentTransform.children.IndexOf(t);
                parentTransform.children[i] = this;
            }
            foreach (Transform child in t.children)
            {
                child.parentTransform = this;
                children.Add(child);
            }
            t.children.Clear();
            t.parentTransform = null;
        }
    }

    /// <summary>A UI element's Transform; sizeDelta is its width and height.</summary>
    public sealed class RectTransform : Transform
    {
        /// <summary>
        /// This is a plain stored value with no anchors behind it. In Unity, sizeDelta is the size
        /// relative to the anchors and equals the width and height only when the anchors meet at
        /// one point.
        /// </summary>
        public Vector2 sizeDelta;
    }
}
