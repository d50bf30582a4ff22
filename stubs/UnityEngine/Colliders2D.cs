// Stand-in for the Unity engine's 2D colliders and area effector: they keep their settings only;
// trigger contacts are delivered by the host (OnTriggerEnter2D / OnTriggerStay2D through SendMessage).
namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public bool isTrigger;
    }

    public class CircleCollider2D : Collider2D
    {
    }

    public class BoxCollider2D : Collider2D
    {
    }

    /// <summary>Pushes nothing by itself: there is no contact simulation.</summary>
    public class AreaEffector2D : Behaviour
    {
        /// <summary>Degrees.</summary>
        public float forceAngle;
    }
}
