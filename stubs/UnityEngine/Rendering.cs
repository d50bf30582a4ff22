// Stand-in for the Unity engine's cameras and renderers: they keep their fields; nothing is drawn.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        /// <summary>The first enabled camera tagged MainCamera, else the first enabled camera, else null.</summary>
        public static Camera main
        {
            get
            {
                Camera any = null;
                foreach (Camera camera in Engine.ActiveComponents(typeof(Camera)))
                {
                    if (!camera.enabled) continue;
                    if (camera.CompareTag("MainCamera")) return camera;
                    if (any == null) any = camera;
                }
                return any;
            }
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
    }

    public class TrailRenderer : Renderer
    {
        public bool emitting = true;
        public Color startColor = Color.white;
        public Color endColor = Color.white;
    }
}
