// Stand-in for UnityEngine's Collider2D, BoxCollider2D, CircleCollider2D, Collision2D and RaycastHit2D (Unity engine), written for this project. Not the real engine.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        // Every collider ever made; Physics2D skips destroyed, disabled and inactive ones.
        internal static readonly List<Collider2D> All = new List<Collider2D>();
        private static int _nextId;
        internal readonly int Id;

        public bool isTrigger;

        public Collider2D()
        {
            Id = ++_nextId;
            All.Add(this);
        }

        internal Vector2 WorldCenter
        {
            get { return transform.position; }
        }

        // Nearest Rigidbody2D on this object or a parent, null when the collider is static.
        internal Rigidbody2D attachedRigidbody
        {
            get
            {
                Transform t = transform;
                while (t != null)
                {
                    Rigidbody2D body = t.GetComponent<Rigidbody2D>();
                    if (body != null)
                    {
                        return body;
                    }
                    t = t.parent;
                }
                return null;
            }
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal float WorldRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
            }
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1f, 1f);

        internal Vector2 WorldHalfSize
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return new Vector2(Math.Abs(size.x * s.x) / 2f, Math.Abs(size.y * s.y) / 2f);
            }
        }
    }

    public class Collision2D
    {
        internal Collider2D collider;
        internal Rigidbody2D rigidbody;

        internal Collision2D(Collider2D collider, Rigidbody2D rigidbody)
        {
            this.collider = collider;
            this.rigidbody = rigidbody;
        }

        // The other side: its body's object when it has one, else the collider's object.
        public GameObject gameObject
        {
            get { return rigidbody != null ? rigidbody.gameObject : collider.gameObject; }
        }
    }

    public struct RaycastHit2D
    {
        private readonly Collider2D _collider;
        private readonly Vector2 _normal;
        internal readonly float distance;

        internal RaycastHit2D(Collider2D collider, Vector2 normal, float distance)
        {
            _collider = collider;
            _normal = normal;
            this.distance = distance;
        }

        public Collider2D collider
        {
            get { return _collider; }
        }

        public Vector2 normal
        {
            get { return _normal; }
        }
    }
}
