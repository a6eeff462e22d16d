// Stand-in for Unity's UnityEngine.EventSystems: the pointer handler interfaces, event data, and an
// EventSystem component that keeps the selection. The host delivers clicks (EventSystem.Click). Not
// Unity's code.
using System.Linq;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public partial class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public partial class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public Vector2 position { get; set; }
        public Camera pressEventCamera { get; set; }
    }

    public partial class EventSystem : UIBehaviour
    {
        private static EventSystem currentSystem;
        private GameObject selected;

        public static EventSystem current
        {
            get { return currentSystem != null ? currentSystem : null; }
            set { currentSystem = value; }
        }

        public int pixelDragThreshold { get; set; } = 10;
        public GameObject currentSelectedGameObject { get { return selected; } }

        protected virtual void OnEnable() { if (currentSystem == null) { currentSystem = this; } }

        protected virtual void OnDisable() { if (ReferenceEquals(currentSystem, this)) { currentSystem = null; } }

        public void SetSelectedGameObject(GameObject selected) { this.selected = selected; }

        /// <summary>Host call: a click on the active object of that name, delivered to its pointer handlers as Unity's input module would.</summary>
        public static bool Click(string objectName)
        {
            GameObject target = Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).FirstOrDefault(g => g.name == objectName);
            if (target == null) { return false; }
            PointerEventData data = new PointerEventData(current);
            IPointerDownHandler[] downs = target.GetComponents<IPointerDownHandler>();
            foreach (IPointerDownHandler h in downs) { h.OnPointerDown(data); }
            foreach (IPointerUpHandler h in target.GetComponents<IPointerUpHandler>()) { h.OnPointerUp(data); }
            foreach (IPointerClickHandler h in target.GetComponents<IPointerClickHandler>()) { h.OnPointerClick(data); }
            return true;
        }
    }
}
