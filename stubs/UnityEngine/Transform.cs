// Stand-in for the Unity engine (UnityEngine.Transform): the hierarchy and placement of a GameObject.
// World position = parent's world position + local position (rotation and scale are kept, not applied).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space
    {
        World
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTf;
        Vector3 localPos;
        Quaternion localRot = Quaternion.identity;
        Vector3 scale = Vector3.one;

        public Transform parent
        {
            get { return parentTf; }
            set { SetParent(value, true); }
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, parentTf))
                return;
            Vector3 world = position;
            Quaternion worldRot = rotation;
            var before = new List<GameObject>();
            GameObject.CollectActive(this, before);
            if (parentTf != null)
                parentTf.children.Remove(this);
            parentTf = p;
            if (p != null)
                p.children.Add(this);
            if (worldPositionStays)
            {
                position = world;
                rotation = worldRot;
            }
            var after = new List<GameObject>();
            GameObject.CollectActive(this, after);
            GameObject.ActiveChanged(before, after);
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            // An out-of-range index throws the list's ArgumentOutOfRangeException here, where
            // Unity throws a UnityException.
            return children[index];
        }

        // Finds a child by name, or by a path of names separated by '/'.
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                Transform found = null;
                foreach (Transform c in t.children)
                {
                    if (c.name == part && !c.destroyed)
                    {
                        found = c;
                        break;
                    }
                }
                if (found == null)
                    return null;
                t = found;
            }
            return t;
        }

        public Vector3 localPosition
        {
            get { return localPos; }
            set { localPos = value; }
        }

        public Vector3 position
        {
            get { return parentTf == null ? localPos : parentTf.position + localPos; }
            set { localPos = parentTf == null ? value : value - parentTf.position; }
        }

        public Quaternion localRotation
        {
            get { return localRot; }
            set { localRot = value; }
        }

        public Quaternion rotation
        {
            get { return parentTf == null ? localRot : parentTf.rotation * localRot; }
            set { localRot = parentTf == null ? value : Quaternion.Inverse(parentTf.rotation) * value; }
        }

        public Vector3 localEulerAngles
        {
            get { return localRot.eulerAngles; }
            set { localRot = Quaternion.Euler(value); }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 localScale
        {
            get { return scale; }
            set { scale = value; }
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            // Only adds the world position and ignores rotation and scale, where Unity applies the
            // transform's full rotation, scale and position.
            return position + p;
        }

        public void Translate(float x, float y, float z, Space relativeTo)
        {
            position = position + new Vector3(x, y, z);
        }

        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            Rotate(new Vector3(xAngle, yAngle, zAngle));
        }

        public void Rotate(Vector3 eulers)
        {
            localRot = localRot * Quaternion.Euler(eulers);
        }
    }
}
