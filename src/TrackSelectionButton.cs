/*
 * Clickable arrow that jumps back half a unit when pressed, eases back to its rest position every
 * frame, and steps the track manager backward or forward depending on prev.
 */
using UnityEngine;

public class TrackSelectionButton : MonoBehaviour {
	
	public bool prev;
	public TrackSelectionManager manager;
	
	private Vector3 initialPosition;
	private Vector3 pressedPosition;
		
	void Awake() {
		initialPosition = transform.localPosition;
		pressedPosition = initialPosition - 0.5f * Vector3.forward;
	}
	
	void Update() {
		// Closes about 4 × deltaTime of the remaining gap each frame, giving an ease-out return.
		transform.localPosition = Vector3.Lerp( transform.localPosition, initialPosition, Time.deltaTime * 4.0f );
	}
	
	void OnMouseDown() {
		if( prev ) {
			transform.localPosition = pressedPosition;
			manager.PreviousTrack();
		} else {
			transform.localPosition = pressedPosition;
			manager.NextTrack();
		}
	}
}
