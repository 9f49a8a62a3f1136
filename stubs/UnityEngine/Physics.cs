// Stand-in for the Unity engine's physics: no physics engine. Colliders and rigidbodies keep their settings and
// nothing collides; triggers work as Unity sends them, plainly. Each collider is an axis-aligned box at its
// transform's world position (+ center), rotation and scale not applied: BoxCollider its size, CharacterController
// Unity's default radius 0.5 and height 2. Once a frame, before Update, every pair of active colliders of which one
// is a trigger and one has a Rigidbody or CharacterController on its object or above (not the same one) and whose
// boxes overlap gets OnTriggerEnter the first frame, OnTriggerStay the later ones and OnTriggerExit the first frame
// they no longer overlap, on each side's object with the other collider; a pair one side of which was deactivated
// or destroyed is dropped without a message. OverlapSphere answers the active colliders on the mask's layers whose
// boxes meet the sphere. CharacterController.Move moves the transform and stands it on flat ground at y = 0.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Flags]
    public enum CollisionFlags
    {
        None = 0,
        Sides = 1,
        Below = 4
    }

    public enum ForceMode
    {
        VelocityChange = 2
    }

    public class Collider : Component
    {
        public bool isTrigger;

        internal virtual Vector3 Center
        {
            get { return transform.position; }
        }

        internal virtual Vector3 Size
        {
            get { return Vector3.zero; }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override Vector3 Center
        {
            get { return transform.position + center; }
        }

        internal override Vector3 Size
        {
            get { return size; }
        }
    }

    public class CharacterController : Collider
    {
        bool grounded;

        internal override Vector3 Size
        {
            get { return new Vector3(1f, 2f, 1f); }
        }

        public bool isGrounded
        {
            get { return grounded; }
        }

        public CollisionFlags Move(Vector3 motion)
        {
            Vector3 p = transform.position + motion;
            grounded = p.y <= 0f;
            if (grounded)
                p.y = 0f;
            transform.position = p;
            return grounded ? CollisionFlags.Below : CollisionFlags.None;
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 centerOfMass;
        public float mass = 1f;
        public float drag;
        public float angularDrag = 0.05f;
        public bool useGravity = true;
        public bool isKinematic;

        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode)
        {
        }
    }

    public struct RaycastHit
    {
    }

    public static class Physics
    {
        static HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            var found = new List<Collider>();
            foreach (Collider c in Active())
            {
                // the box's nearest point to the sphere's centre
                Vector3 min = Min(c), max = Max(c);
                var near = new Vector3(Mathf.Clamp(position.x, min.x, max.x), Mathf.Clamp(position.y, min.y, max.y),
                    Mathf.Clamp(position.z, min.z, max.z));
                if ((layerMask & (1 << c.gameObject.layer)) != 0 && Vector3.SqrMagnitude(near - position) <= radius * radius)
                    found.Add(c);
            }
            return found.ToArray();
        }

        static List<Collider> Active()
        {
            var list = new List<Collider>();
            foreach (GameObject go in Engine.Objects)
            {
                if (go.activeInHierarchy)
                    list.AddRange(go.GetComponents<Collider>());
            }
            return list;
        }

        static Vector3 Min(Collider c)
        {
            return c.Center - c.Size * 0.5f;
        }

        static Vector3 Max(Collider c)
        {
            return c.Center + c.Size * 0.5f;
        }

        static bool Live(Collider c)
        {
            return !c.destroyed && c.gameObject.activeInHierarchy;
        }

        // The object whose Rigidbody or CharacterController moves the collider, or null.
        static GameObject Body(Collider c)
        {
            for (Transform t = c.transform; t != null; t = t.parent)
            {
                if (t.GetComponent<Rigidbody>() != null || t.GetComponent<CharacterController>() != null)
                    return t.gameObject;
            }
            return null;
        }

        // The frame loop's trigger pass.
        internal static void Step()
        {
            List<Collider> cols = Active();
            List<GameObject> bodies = cols.ConvertAll(Body);
            List<Vector3> mins = cols.ConvertAll(Min), maxs = cols.ConvertAll(Max);
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < cols.Count; i++)
            {
                for (int j = i + 1; j < cols.Count; j++)
                {
                    if (!(cols[i].isTrigger || cols[j].isTrigger) || bodies[i] == bodies[j])
                        continue;
                    Vector3 amin = mins[i], amax = maxs[i], bmin = mins[j], bmax = maxs[j];
                    if (amin.x < bmax.x && bmin.x < amax.x && amin.y < bmax.y && bmin.y < amax.y && amin.z < bmax.z && bmin.z < amax.z)
                        now.Add((cols[i], cols[j]));
                }
            }
            HashSet<(Collider, Collider)> before = contacts;
            contacts = now;
            foreach (var pair in now)
                Send(pair, before.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter");
            foreach (var pair in before)
            {
                if (!now.Contains(pair))
                    Send(pair, "OnTriggerExit");
            }
        }

        static void Send((Collider, Collider) pair, string message)
        {
            if (Live(pair.Item1) && Live(pair.Item2))
                Engine.Guard(() => pair.Item1.gameObject.SendMessage(message, pair.Item2, SendMessageOptions.DontRequireReceiver));
            if (Live(pair.Item1) && Live(pair.Item2))
                Engine.Guard(() => pair.Item2.gameObject.SendMessage(message, pair.Item1, SendMessageOptions.DontRequireReceiver));
        }
    }

    // Layers 0-7 are Unity's built-in ones; other names get the user slots 8-31 as they are first asked for,
    // standing in for the project's layer settings.
    public struct LayerMask
    {
        static readonly List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };

        public static int NameToLayer(string layerName)
        {
            int i = names.IndexOf(layerName);
            if (i >= 0 && layerName != "")
                return i;
            if (names.Count >= 32 || string.IsNullOrEmpty(layerName))
                return -1;
            names.Add(layerName);
            return names.Count - 1;
        }

        public static string LayerToName(int layer)
        {
            return layer >= 0 && layer < names.Count ? names[layer] : string.Empty;
        }
    }
}
