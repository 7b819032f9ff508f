// Stand-in for UnityEngine.EventSystems: EventSystem, UIBehaviour, BaseEventData, PointerEventData, RaycastResult and the pointer handler interfaces. No raycasters: the host says what UI is under the pointer.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	/// <summary>Marker base of the event handler interfaces.</summary>
	public interface IEventSystemHandler
	{
	}

	/// <summary>Receives a pointer press on the object.</summary>
	public interface IPointerDownHandler : IEventSystemHandler
	{
		/// <summary>Called when the pointer is pressed on the object.</summary>
		void OnPointerDown(PointerEventData eventData);
	}

	/// <summary>Receives the release of a pointer that was pressed on the object.</summary>
	public interface IPointerUpHandler : IEventSystemHandler
	{
		/// <summary>Called when the pointer pressed on the object is released.</summary>
		void OnPointerUp(PointerEventData eventData);
	}

	/// <summary>Receives a click (press and release on the same object).</summary>
	public interface IPointerClickHandler : IEventSystemHandler
	{
		/// <summary>Called after a press and release on the object.</summary>
		void OnPointerClick(PointerEventData eventData);
	}

	/// <summary>Receives drag moves of a pointer pressed on the object.</summary>
	public interface IDragHandler : IEventSystemHandler
	{
		/// <summary>Called each time the pressed pointer moves.</summary>
		void OnDrag(PointerEventData eventData);
	}

	/// <summary>Data of an event sent by the event system.</summary>
	public class BaseEventData
	{
		/// <summary>Creates event data for the given event system.</summary>
		public BaseEventData(EventSystem eventSystem)
		{
		}
	}

	/// <summary>Data of a pointer (mouse or touch) event.</summary>
	public class PointerEventData : BaseEventData
	{
		/// <summary>Mouse button of the event.</summary>
		public enum InputButton
		{
			Left = 0
		}

		/// <summary>Creates pointer data as Unity does: pointer id -1 (the left mouse button), position zero, left button.</summary>
		public PointerEventData(EventSystem eventSystem) : base(eventSystem)
		{
			pointerId = -1;
			position = Vector2.zero;
			button = InputButton.Left;
		}

		/// <summary>Id of the pointer: -1 for the left mouse button, else the touch's finger id.</summary>
		public int pointerId { get; set; }

		/// <summary>Current screen position of the pointer.</summary>
		public Vector2 position { get; set; }

		/// <summary>Mouse button of the event (Left for touches).</summary>
		public InputButton button { get; set; }
	}

	/// <summary>A hit of an event system raycast.</summary>
	public struct RaycastResult
	{
		/// <summary>The object hit.</summary>
		public GameObject gameObject { get; set; }
	}

	/// <summary>Base of all UI components: the message methods are protected virtual so subclasses override them.</summary>
	public abstract class UIBehaviour : MonoBehaviour
	{
		/// <summary>Awake message.</summary>
		protected virtual void Awake()
		{
		}

		/// <summary>OnEnable message.</summary>
		protected virtual void OnEnable()
		{
		}

		/// <summary>Start message.</summary>
		protected virtual void Start()
		{
		}

		/// <summary>OnDisable message.</summary>
		protected virtual void OnDisable()
		{
		}

		/// <summary>OnDestroy message.</summary>
		protected virtual void OnDestroy()
		{
		}

		/// <summary>True when the component is enabled and its object active in the hierarchy.</summary>
		public virtual bool IsActive()
		{
			return isActiveAndEnabled;
		}
	}

	/// <summary>
	/// The scene's event system. There are no raycasters: IsPointerOverGameObject and RaycastAll report no UI under the
	/// pointer unless the host's hooks say otherwise.
	/// </summary>
	public class EventSystem : UIBehaviour
	{
		private static List<EventSystem> s_eventSystems = new List<EventSystem>();

		/// <summary>The last enabled event system (null if none).</summary>
		public static EventSystem current
		{
			get
			{
				s_eventSystems.RemoveAll(e => e == null);
				return s_eventSystems.Count > 0 ? s_eventSystems[s_eventSystems.Count - 1] : null;
			}
		}

		/// <summary>Registers this event system as current.</summary>
		protected override void OnEnable()
		{
			base.OnEnable();
			s_eventSystems.Remove(this);
			s_eventSystems.Add(this);
		}

		/// <summary>Unregisters this event system.</summary>
		protected override void OnDisable()
		{
			s_eventSystems.Remove(this);
			base.OnDisable();
		}

		/// <summary>True when the pointer with this id (-1 the mouse, else a finger id) is over a UI object.</summary>
		public bool IsPointerOverGameObject(int pointerId)
		{
			return hostPointerOver != null && hostPointerOver(pointerId);
		}

		/// <summary>Clears raycastResults and fills it with the UI objects under eventData.position, topmost first.</summary>
		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
		{
			raycastResults.Clear();
			if (hostRaycast == null)
			{
				return;
			}
			IList<GameObject> hits = hostRaycast(eventData.position);
			if (hits == null)
			{
				return;
			}
			foreach (GameObject go in hits)
			{
				if (go != null)
				{
					raycastResults.Add(new RaycastResult { gameObject = go });
				}
			}
		}

		// ---- host hooks ----

		/// <summary>Host hook: UI objects under a screen position, topmost first (null or empty: none). Unset: none.</summary>
		public static Func<Vector2, IList<GameObject>> hostRaycast { get; set; }

		/// <summary>Host hook: whether the pointer with this id is over UI. Unset: never.</summary>
		public static Func<int, bool> hostPointerOver { get; set; }
	}
}
