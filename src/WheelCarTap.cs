/*
 * Forwards a click to the parent WheelCar unless the pointer is over UI.
 */
using UnityEngine;

public class WheelCarTap : MonoBehaviour {

	void OnMouseUpAsButton() {
		if( ! UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject() ) {
			GetComponentInParent<WheelCar>().Tap();
		}
	}
}
