// Stand-in for the Unity engine's physics: no physics engine. Colliders and rigidbodies keep their settings,
// nothing collides and no trigger message is sent. CharacterController.Move moves the transform and stands
// it on flat ground at y = 0 (no other collision).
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
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
    }

    public class CharacterController : Collider
    {
        bool grounded;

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
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            return new Collider[0];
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
