// Stand-in for UnityEngine.EventSystems: the data handed to UI event handlers (BaseEventData, PointerEventData, RaycastResult), held values.
namespace UnityEngine.EventSystems
{
    public abstract class AbstractEventData
    {
    }

    public class BaseEventData : AbstractEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
        public float distance;
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public InputButton button { get; set; }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
    }
}
