/*
 * Keeps the current game state in a static singleton and answers, from that state alone, questions
 * other components ask each frame: which interface elements are visible, how big the blinds are
 * and how fast they change. GoTo is the single path for changing state and fires the side effects
 * tied to the new state. Every static member reads `instance`, so calling any of them before Awake
 * has run throws a NullReferenceException. Several ShouldShow cases also read live flags from
 * Game, WheelCarSelector or GUIController, so those singletons must exist too.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameState : MonoBehaviour {

	public static GameState instance;
	public GameStates currentState;

	void Awake () {
		// If more than one GameState awakes, the last one replaces the earlier instance.
		instance = this;
	}
	public static GameStates GetCurrentState () {
		return instance.currentState;
	}
	/// <summary>
	/// Only the new state decides the side effects, which fire again even if the state is
	/// unchanged.
	/// </summary>
	public static void GoTo (GameStates newState) {
		instance.currentState = newState;
		if (newState == GameStates.CarSelection) {
			WheelCarSelector.instance.shouldUpdateGoButton = true;
			Advertising.FetchIncentivizedAd ();
		}
		else if (newState == GameStates.MainMenu) {
			HighscoreHelper.instance.DisplayLocalHighscores ();
		}
	}
	public static float GetBlindSize () {
		// Blind size is nonzero only after a game over, where it takes Game's current blindScale.
		if (instance.currentState == GameStates.GameOver) {
			return Game.instance.blindScale;
		}
		return 0;
	}
	/// <summary>
	/// Higher values make the blinds move faster: game over is half speed, the main menu four times
	/// and car selection sixteen times the base rate of 1.
	/// </summary>
	public static float GetBlindChangeSpeedMultiplier () {
		if (instance.currentState == GameStates.GameOver) {
			return 0.5f;
		}
		if (instance.currentState == GameStates.MainMenu) {
			return 4;
		}
		if (instance.currentState == GameStates.CarSelection) {
			return 16;
		}
		return 1;
	}
	public static bool ShouldShow (InterfaceElement element) {
		return ShouldShow (element, instance.currentState);
	}
	/// <summary>
	/// Takes the state as an argument so each visibility rule is a pure function of element and
	/// state plus the few live flags it reads; any element without a case falls through to false.
	/// </summary>
	static bool ShouldShow (InterfaceElement element, GameStates state) {
		switch (element) {
		case InterfaceElement.Blinds:
			return state == GameStates.GameOver;
		case InterfaceElement.Carousel:
			return state == GameStates.MainMenu;
		case InterfaceElement.PauseButton:
			return state == GameStates.Play ||
						 state == GameStates.Pause;
		case InterfaceElement.RetryPanel:
			return state == GameStates.CarSelection;
		case InterfaceElement.XPLabel:
			return state == GameStates.CarSelection ||
						 state == GameStates.Pause;
		case InterfaceElement.LeaderboardsButton:
			return (state == GameStates.CarSelection ||
			        state == GameStates.Pause) &&
						 Game.instance.variant == GameVariant.iOSFree;
		case InterfaceElement.GreyEffect:
			// Because && binds tighter than ||, the grey effect shows while paused, while
			// rewinding in any state, or in car selection only when the XP badge is active.
			return state == GameStates.Pause ||
				     Game.instance.rewinding ||
				     state == GameStates.CarSelection &&
				     WheelCarSelector.instance.xpBadge.activeSelf;
		case InterfaceElement.ScratchEffect:
			return state == GameStates.GameOver;
		case InterfaceElement.SettingsPanel:
			return state == GameStates.Pause ||
				     state == GameStates.CarSelection;
		case InterfaceElement.Stash:
			// In game over the stash appears only while the pay-cash-continue panel is slid in.
			return state == GameStates.CarSelection ||
						 state == GameStates.Pause ||
						 state == GameStates.ObjectiveReview ||
						 state == GameStates.Play ||
						 (
							 state == GameStates.GameOver &&
							 GUIController.instance.payCashContinueSlidingTransform.isItIn
						 );
		case InterfaceElement.Darkness:
			return state == GameStates.MainMenu ||
						 state == GameStates.GameOver;
		case InterfaceElement.ActionButton:
			// Visibility follows boost availability in every state except pause, and it is hidden
			// during a rewind.
			return Game.instance.BoostAvailable () &&
						 state != GameStates.Pause &&
						 !Game.instance.rewinding;
		case InterfaceElement.StarIndicator:
			// These two are fixed: the star indicator is always hidden and the fog always shown.
			return false;
		case InterfaceElement.Fog:
			return true;
		}
		return false;
	}

}
