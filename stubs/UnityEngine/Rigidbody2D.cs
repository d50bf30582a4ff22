// Stand-in for the Unity engine's 2D physics body (Rigidbody2D, ForceMode2D, Physics2D): no collision
// engine; each physics step moves the live bodies by gravity, forces, drag and velocity, with mass 1.
using System;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode2D
    {
        Force,
        Impulse
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0f, -9.81f);
    }

    /// <summary>
    /// Shares its position and z rotation with its Transform. MovePosition and MoveRotation take
    /// effect at the next step; a kinematic body moves only by its velocity and those calls.
    /// </summary>
    public class Rigidbody2D : Component
    {
        [NonSerialized] public Vector2 velocity;
        [NonSerialized] public float angularVelocity;
        public float gravityScale = 1f;
        public float drag;
        public float angularDrag = 0.05f;
        public bool isKinematic;

        [NonSerialized] private Vector2 _force;
        [NonSerialized] private bool _hasMovePosition;
        [NonSerialized] private Vector2 _movePosition;
        [NonSerialized] private bool _hasMoveRotation;
        [NonSerialized] private float _moveRotation;

        public Rigidbody2D()
        {
            // One subscription however many bodies are made.
            Engine.PhysicsStep -= StepAll;
            Engine.PhysicsStep += StepAll;
        }

        public Vector2 position
        {
            get { return transform.position; }
            set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
        }

        /// <summary>Degrees about z.</summary>
        public float rotation
        {
            get { return transform.eulerAngles.z; }
            set
            {
                Vector3 e = transform.eulerAngles;
                transform.eulerAngles = new Vector3(e.x, e.y, value);
            }
        }

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (isKinematic) return;
            if (mode == ForceMode2D.Impulse) velocity += force;
            else _force += force;
        }

        public void MovePosition(Vector2 position)
        {
            _hasMovePosition = true;
            _movePosition = position;
        }

        public void MoveRotation(float angle)
        {
            _hasMoveRotation = true;
            _moveRotation = angle;
        }

        /// <summary>One physics step of every body on an active object (the engine's list skips destroyed ones).</summary>
        internal static void StepAll(float dt)
        {
            foreach (Component body in Engine.ActiveComponents(typeof(Rigidbody2D)).ToList())
            {
                if (body != null && body.gameObject.activeInHierarchy) ((Rigidbody2D)body).Step(dt);
            }
        }

        private void Step(float dt)
        {
            if (!isKinematic)
            {
                velocity += (Physics2D.gravity * gravityScale + _force) * dt;
                velocity *= 1f / (1f + drag * dt);
                angularVelocity *= 1f / (1f + angularDrag * dt);
            }
            _force = Vector2.zero;

            if (_hasMovePosition) position = _movePosition;
            else if (velocity.x != 0f || velocity.y != 0f) position += velocity * dt;
            _hasMovePosition = false;

            if (_hasMoveRotation) rotation = _moveRotation;
            else if (angularVelocity != 0f) rotation += angularVelocity * dt;
            _hasMoveRotation = false;
        }
    }
}
