using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MenuTitleTapToStart : MonoBehaviour {

	void OnMouseUpAsButton()
	{
		// Starts play only on a menu tap that was not a swipe and did not land on a UI element.
		if(GameState.GetCurrentState() == GameStates.MainMenu &&
		   !Game.instance.menuSwipeOccured &&
		   GUIController.instance.mainMenuPlayButton.interactable &&
		   GUIController.CanTapDirectly() &&
		   !EventSystem.current.IsPointerOverGameObject())
		{
			GUIController.instance.Play();
		}
	}

	void OnMouseDown()
	{
	}
}
