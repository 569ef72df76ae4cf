// Stand-in for the Unity engine's 2D physics (Rigidbody2D, Collider2D and its shapes, Physics2D) and the one
// 3D value used (Physics.gravity): bodies move by velocity and gravity each fixed step; there is no collision
// solving, and contacts are delivered by the host (Host.Trigger).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic, Kinematic }

    public enum ForceMode2D { Force }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float mass = 1f;
        public RigidbodyType2D bodyType = RigidbodyType2D.Dynamic;
        Vector2 force;

        public bool isKinematic
        {
            get { return bodyType == RigidbodyType2D.Kinematic; }
            set { bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }
        }

        // Force is applied over the next fixed step (velocity changes by force * step / mass).
        public void AddForce(Vector2 force) { AddForce(force, ForceMode2D.Force); }
        public void AddForce(Vector2 force, ForceMode2D mode)
        {
            if (bodyType == RigidbodyType2D.Dynamic) this.force += force;
        }

        internal override void EngineFixedStep(float dt)
        {
            if (bodyType == RigidbodyType2D.Dynamic)
                velocity += (Physics2D.gravity + force / mass) * dt;
            force = Vector2.zero;
            transform.position += (Vector3)(velocity * dt);
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }
    }

    public class CircleCollider2D : Collider2D { }
    public class PolygonCollider2D : Collider2D { }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0f, -9.81f);
        static readonly HashSet<(Collider2D, Collider2D)> ignored = new HashSet<(Collider2D, Collider2D)>();

        public static void IgnoreCollision(Collider2D a, Collider2D b, bool ignore = true)
        {
            if (ignore) { ignored.Add((a, b)); ignored.Add((b, a)); }
            else { ignored.Remove((a, b)); ignored.Remove((b, a)); }
        }

        public static bool GetIgnoreCollision(Collider2D a, Collider2D b) { return ignored.Contains((a, b)); }

        internal static void Reset()
        {
            gravity = new Vector2(0f, -9.81f);
            ignored.Clear();
        }
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

        internal static void Reset() { gravity = new Vector3(0f, -9.81f, 0f); }
    }
}
