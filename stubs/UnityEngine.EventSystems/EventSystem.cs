// Stand-in for UnityEngine.EventSystems.EventSystem. There is no raycasting: the host says which
// UI object the pointer is on by setting pointerOverObject.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public class EventSystem : UIBehaviour
	{
		static readonly List<EventSystem> enabledSystems = new List<EventSystem>();

		/// <summary>The event system enabled last (null when none is enabled).</summary>
		public static EventSystem current
		{
			get { return enabledSystems.Count > 0 ? enabledSystems[enabledSystems.Count - 1] : null; }
			set
			{
				enabledSystems.Remove(value);
				if (value != null)
					enabledSystems.Add(value);
			}
		}

		/// <summary>Host hook: the UI object under the pointer (mouse or any touch), or null.</summary>
		public GameObject pointerOverObject;

		protected override void OnEnable()
		{
			current = this;
		}

		protected override void OnDisable()
		{
			enabledSystems.Remove(this);
		}

		protected override void OnDestroy()
		{
			enabledSystems.Remove(this);
		}

		/// <summary>True while the pointer is on an active UI object.</summary>
		public bool IsPointerOverGameObject()
		{
			return pointerOverObject != null && pointerOverObject.activeInHierarchy;
		}

		/// <summary>Same as IsPointerOverGameObject(): the host has one pointer for all ids.</summary>
		public bool IsPointerOverGameObject(int pointerId)
		{
			return IsPointerOverGameObject();
		}
	}
}
