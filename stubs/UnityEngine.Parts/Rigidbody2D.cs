// Stand-in for the Unity engine's 2D physics body (Rigidbody2D, ForceMode2D, Physics2D): no collision
// engine; each physics step moves the live bodies by gravity, forces, drag and velocity, with mass 1.
using System.Collections.Generic;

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
        private static readonly List<Rigidbody2D> s_Bodies = new List<Rigidbody2D>();

        public Vector2 velocity;
        public float angularVelocity;
        public float gravityScale = 1f;
        public float drag;
        public float angularDrag = 0.05f;
        public bool isKinematic;

        private Vector2 _force;
        private bool _hasMovePosition;
        private Vector2 _movePosition;
        private bool _hasMoveRotation;
        private float _moveRotation;

        public Rigidbody2D()
        {
            s_Bodies.Add(this);
            // Both calls together keep one subscription, whether the hook is a field or an event.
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

        /// <summary>One physics step of every live body on an active object.</summary>
        internal static void StepAll(float dt)
        {
            s_Bodies.RemoveAll(b => b == null);
            foreach (var body in s_Bodies.ToArray())
            {
                if (body == null || body.gameObject == null || !body.gameObject.activeInHierarchy) continue;
                body.Step(dt);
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
