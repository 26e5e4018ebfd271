// Stand-in for UnityEngine.UI.Toggle: isOn, and onValueChanged fired when isOn changes. A click
// on an active, interactable toggle flips it.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Toggle : Selectable, IPointerClickHandler
	{
		[Serializable]
		public class ToggleEvent : UnityEvent<bool> { }

		public ToggleEvent onValueChanged = new ToggleEvent();

		bool m_IsOn;

		public bool isOn { get { return m_IsOn; } set { Set(value, true); } }

		public void SetIsOnWithoutNotify(bool value) { Set(value, false); }

		void Set(bool value, bool sendCallback)
		{
			if (m_IsOn == value)
				return;
			m_IsOn = value;
			if (sendCallback)
				onValueChanged.Invoke(m_IsOn);
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData != null && eventData.button != PointerEventData.InputButton.Left)
				return;
			if (!IsActive() || !IsInteractable())
				return;
			isOn = !isOn;
		}
	}
}
