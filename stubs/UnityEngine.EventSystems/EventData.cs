// Stand-in for UnityEngine.EventSystems event data and handler interfaces.
namespace UnityEngine.EventSystems
{
	public abstract class AbstractEventData
	{
		public bool used { get; private set; }
		public virtual void Use() { used = true; }
		public virtual void Reset() { used = false; }
	}

	public class BaseEventData : AbstractEventData
	{
		protected readonly EventSystem m_EventSystem;

		public BaseEventData(EventSystem eventSystem) { m_EventSystem = eventSystem; }
	}

	public class PointerEventData : BaseEventData
	{
		public enum InputButton { Left = 0, Right = 1, Middle = 2 }

		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

		public int pointerId { get; set; }
		public Vector2 position { get; set; }
		public InputButton button { get; set; }
		public GameObject pointerPress { get; set; }
	}

	public interface IEventSystemHandler { }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
}
