// Stand-in for the Unity engine's UI event interfaces (UnityEngine.EventSystems): the host builds a
// PointerEventData and calls OnPointerClick itself; there is no event system.
namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public class BaseEventData
    {
    }

    public class PointerEventData : BaseEventData
    {
        /// <summary>Screen position of the pointer.</summary>
        public Vector2 position;
    }
}
