// Stand-in for the Unity engine's 2D colliders and area effector: they keep their settings only;
// trigger contacts are delivered by the host (OnTriggerEnter2D / OnTriggerStay2D through SendMessage).
namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1f, 1f);
    }

    /// <summary>Pushes nothing by itself: there is no contact simulation.</summary>
    public class AreaEffector2D : Behaviour
    {
        /// <summary>Degrees.</summary>
        public float forceAngle;
    }
}
