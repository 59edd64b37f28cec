// Stands in for Unity's UI event system (UnityEngine.EventSystems): UIBehaviour, event data and handler interfaces.
// No input is dispatched; the start calls the handlers directly.
namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Base of the UI components.
    /// </summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void OnEnable()
        {
        }

        protected virtual void OnDisable()
        {
        }

        /// <summary>
        /// True while the component is enabled on an active object.
        /// </summary>
        public virtual bool IsActive()
        {
            return isActiveAndEnabled;
        }
    }

    /// <summary>
    /// The scene's event system; only named by event data.
    /// </summary>
    public class EventSystem : UIBehaviour
    {
    }

    /// <summary>
    /// Data of a UI event.
    /// </summary>
    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    /// <summary>
    /// Data of a pointer (touch) event.
    /// </summary>
    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem)
            : base(eventSystem)
        {
        }
    }

    /// <summary>
    /// Base of the event handler interfaces.
    /// </summary>
    public interface IEventSystemHandler
    {
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IBeginDragHandler : IEventSystemHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler : IEventSystemHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }

    public interface IScrollHandler : IEventSystemHandler
    {
        void OnScroll(PointerEventData eventData);
    }
}
