/*
 * Clicking this collider forwards a tap to the GUI action button, passing false.
 */
using UnityEngine;

public class TVScreen : MonoBehaviour {

	private Game game;

	// Use this for initialization
	void Start () {
		game = Game.instance;
	}
	
	void OnMouseDown() {
		GUIController.instance.TapActionButton( false );
	}
}
