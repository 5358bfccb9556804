// Stand-in for UnityEngine's Rigidbody2D and RigidbodySleepMode2D (Unity engine), written for this project. Not the real engine. Top-down: no gravity.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RigidbodySleepMode2D
    {
        StartAwake,
        StartAsleep
    }

    public class Rigidbody2D : Component
    {
        internal static readonly List<Rigidbody2D> All = new List<Rigidbody2D>();

        public float mass = 1f;
        public RigidbodySleepMode2D sleepMode = RigidbodySleepMode2D.StartAwake;

        internal Vector2 Velocity;
        internal Vector2 Force;
        internal Vector2 MoveTarget;
        internal bool HasMoveTarget;
        internal bool Asleep;
        // A kinematic body (set in an asset file) moves only where it is put: forces and other bodies do not push it.
        internal bool isKinematic;

        public Rigidbody2D()
        {
            All.Add(this);
        }

        public Vector2 velocity
        {
            get { return Velocity; }
            set
            {
                Velocity = value;
                if (value != Vector2.zero)
                {
                    Asleep = false;
                }
            }
        }

        // ForceMode2D.Force: applied over the next physics step.
        public void AddForce(Vector2 force)
        {
            Force = Force + force;
            Asleep = false;
        }

        // The body reaches the position at the next physics step.
        public void MovePosition(Vector2 position)
        {
            MoveTarget = position;
            HasMoveTarget = true;
            Asleep = false;
        }

        public void Sleep()
        {
            Asleep = true;
            Velocity = Vector2.zero;
        }

        public void WakeUp()
        {
            Asleep = false;
        }

        internal float InverseMass
        {
            get { return mass > 0f && !isKinematic ? 1f / mass : 0f; }
        }

        internal void Integrate(float dt)
        {
            if (Asleep)
            {
                Force = Vector2.zero;
                HasMoveTarget = false;
                return;
            }
            Velocity = Velocity + Force * (InverseMass * dt);
            Force = Vector2.zero;
            Vector3 p = transform.position;
            Vector2 next = HasMoveTarget ? MoveTarget : new Vector2(p.x + Velocity.x * dt, p.y + Velocity.y * dt);
            HasMoveTarget = false;
            transform.position = new Vector3(next.x, next.y, p.z);
        }

        internal void Shift(Vector2 delta)
        {
            Vector3 p = transform.position;
            transform.position = new Vector3(p.x + delta.x, p.y + delta.y, p.z);
        }
    }
}
