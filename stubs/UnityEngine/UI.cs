// Stand-in for the Unity engine's UI components (UnityEngine.UI): they keep their fields; nothing is
// drawn or laid out, and clicks reach a Button through onClick.Invoke from the host.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public bool preserveAspect;
    }

    public class RawImage : Graphic
    {
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Selectable : MonoBehaviour
    {
        public enum Transition
        {
            None,
            ColorTint
        }

        public bool interactable = true;
        public Transition transition = Transition.ColorTint;

        /// <summary>
        /// Reads only the interactable field; in Unity a parent CanvasGroup that disallows
        /// interaction also makes this false.
        /// </summary>
        public bool IsInteractable()
        {
            return interactable;
        }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Slider : Selectable
    {
        public float minValue;
        public float maxValue = 1f;

        [SerializeField] private float m_Value;

        /// <summary>Kept within [minValue, maxValue].</summary>
        public float value
        {
            get { return m_Value; }
            set { m_Value = value < minValue ? minValue : value > maxValue ? maxValue : value; }
        }
    }

    public class GridLayoutGroup : MonoBehaviour
    {
        public enum Constraint
        {
            FixedRowCount
        }

        public Vector2 cellSize = new Vector2(100f, 100f);
        public Constraint constraint;
        public int constraintCount = 2;
    }
}
