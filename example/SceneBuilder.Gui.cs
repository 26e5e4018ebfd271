// The scene's interface: GUIController's panels, buttons and toggles, wired to the handlers the
// scripts offer, as the scene file's button events would be.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static partial class SceneBuilder
{
	/// <summary>A world stage that slides in with the given state's panels.</summary>
	static Transform Stage(string name, ref SlidingTransform[] statePanels)
	{
		// The stage is appended to a new copy of the array, and ref writes that copy back into the
		// GUIController field. Whatever slides that state's panels then slides the stage as well.
		SlidingTransform stage = Kit.Add<SlidingTransform>(name);
		statePanels = new List<SlidingTransform>(statePanels) { stage }.ToArray();
		return stage.transform;
	}

	static SlidingTransform Panel(string name, Transform parent = null, bool isIn = false)
	{
		// Panels default to children of gui, so gui must already be assigned. With isIn false,
		// Host treats everything inside as off screen until the panel slides in.
		SlidingTransform panel = Kit.Add<SlidingTransform>(name, parent == null ? gui.transform : parent);
		panel.isItIn = isIn;
		return panel;
	}

	static void HoldButton(string name, Transform parent, UnityAction down, UnityAction up)
	{
		// The object gets only an EventTrigger and no Selectable, so Host's tap and hold find it
		// by name and never see it as disabled.
		Kit.Hold(Kit.Make(name, parent), () => down(), () => up());
	}

	static void BuildGui()
	{
		// gui is assigned before any Panel call, since Panel parents to it.
		gui = Kit.Make("GUI").AddComponent<GUIController>();
		gui.game = game;
		gui.rectTransform = gui.gameObject.AddComponent<RectTransform>();
		gui.cashTextPrefix = "$";
		gui.xpTextPrefix = "XP ";

		// The money ticker is a text of its own that rises from the cash label.
		GameObject ticker = Kit.Make("Money ticker", gui.transform);
		ticker.AddComponent<RectTransform>();
		ticker.AddComponent<Text>();
		gui.moneyTicker = ticker.AddComponent<MoneyTicker>();
		gui.moneyTicker.speed = 1;
		gui.moneyTicker.topPosition = 40;
		gui.moneyTicker.earnColor = Color.green;
		gui.moneyTicker.spendColor = Color.red;

		// Panels that follow the game state (UpdateSlidingTransforms).
		SlidingTransform menu = Panel("Main menu panel");
		// BuildTrackSelection later appends the menu stage to this one-element array.
		gui.menuSlidingTransforms = new[] { menu };
		// The lambdas read gui.trackSelectionManager at tap time. It is assigned only at the end
		// of BuildGui, in BuildTrackSelection.
		gui.mainMenuPrevTrackButton = Kit.Button("Prev track", menu.transform, () => gui.trackSelectionManager.PreviousTrack());
		gui.mainMenuNextTrackButton = Kit.Button("Next track", menu.transform, () => gui.trackSelectionManager.NextTrack());
		gui.mainMenuPlayButton = Kit.Button("Play", menu.transform, gui.Play);
		gui.mainMenuPlayButton.gameObject.AddComponent<PulseScale>();

		SlidingTransform selection = Panel("Car selection panel");
		gui.carSelectionSlidingTransforms = new[] { selection };
		// Reset sits in a panel inside a panel, so it is on screen only while both its own slider
		// and the car selection panel are in.
		gui.resetSlidingTransform = Panel("Reset slider", selection.transform, true);
		Kit.Button("Reset", gui.resetSlidingTransform.transform, gui.TapReset);
		gui.resetPulseScale = gui.resetSlidingTransform.gameObject.AddComponent<PulseScale>();
		gui.bribeButtonSlidingTransform = Panel("Bribe slider", selection.transform, true);
		Kit.Button("Bribe", gui.bribeButtonSlidingTransform.transform, gui.TapBribe);
		gui.channelIdentButton = Kit.Button("Channel ident", selection.transform, gui.TapIdent);
		gui.channelIdent = gui.channelIdentButton.gameObject.AddComponent<Image>();
		// There is one sprite and one colour per ident, three of each. The track colours share the
		// very same array object as the menu colours.
		gui.channelIdentSprites = new[] { new Sprite(), new Sprite(), new Sprite() };
		gui.channelIdentMenuColors = new[] { Color.red, Color.green, Color.blue };
		gui.channelIdentTrackColors = gui.channelIdentMenuColors;
		gui.carDescriptionText = Kit.Add<Text>("Car description", Kit.Make("Description", selection.transform).transform);
		gui.actionTypeSlidingTransform = Panel("Action types", selection.transform, true);
		// Each CarActionType name gets a toggle, a lock child and an unlock level of index / 2, so
		// indices 0 to 3 give levels 0, 0, 1, 1. Only the first toggle starts on.
		string[] actions = System.Enum.GetNames(typeof(CarActionType));
		gui.actionTypeToggles = new Toggle[actions.Length];
		gui.actionTypeLocks = new GameObject[actions.Length];
		gui.actionTypeUnlockLevels = new int[actions.Length];
		for (int i = 0; i < actions.Length; i++)
		{
			Toggle toggle = Kit.Add<Toggle>(actions[i], gui.actionTypeSlidingTransform.transform);
			toggle.isOn = i == 0;
			gui.actionTypeToggles[i] = Kit.Wire(toggle, gui.TapActionTypeToggle);
			gui.actionTypeLocks[i] = Kit.Make(actions[i] + " lock", gui.actionTypeToggles[i].transform);
			gui.actionTypeUnlockLevels[i] = i / 2;
		}

		SlidingTransform gameOver = Panel("Game over panel");
		gui.payCashContinueSlidingTransform = Panel("Pay cash slider", gameOver.transform);
		// Advertising.instance is read when the button is tapped; BuildServices has created it
		// before BuildGui runs.
		gui.payCashContinueButton = Kit.Button("Pay cash to continue", gui.payCashContinueSlidingTransform.transform, () => Advertising.instance.TapContinueForCash());
		gui.payCashContinueText = Kit.Add<Text>("Continue price", gui.payCashContinueButton.transform);
		gui.gameOverSlidingTransforms = new[] { gameOver };
		// The watch-ad slider hangs from the GUI root, not from the game-over panel, so it slides
		// on its own.
		gui.watchAdContinueSlidingTransform = Panel("Watch ad slider");
		Kit.Button("Watch ad to continue", gui.watchAdContinueSlidingTransform.transform, () => Advertising.instance.TapWatchAdToContinue());
		// This button sits outside every sliding panel, so no panel state hides it.
		gui.gameOverTapButton = Kit.Button("Tap to continue", gui.transform, game.HandleTapAfterGameOver).gameObject;
		Transform blinds = Kit.Make("Blinds", gui.transform).transform;
		game.lifeBlinds = new[] { Kit.Add<Image>("Top blind", blinds), Kit.Add<Image>("Bottom blind", blinds) };

		SlidingTransform advance = Panel("Advance panel");
		gui.advanceSlidingTransforms = new[] { advance };
		gui.nextTrackSlidingTransform = Panel("Next track slider", advance.transform, true);
		gui.nextTrackButton = Kit.Button("Next", gui.nextTrackSlidingTransform.transform, gui.TapNext);
		gui.nextTrackPulseScale = gui.nextTrackButton.gameObject.AddComponent<PulseScale>();
		SlidingTransform retry = Panel("Retry panel");
		gui.retrySlidingTransforms = new[] { retry };
		Kit.Button("Retry", retry.transform, gui.TapRetry);
		Kit.Button("Eject", retry.transform, gui.TapEject);
		gui.objectiveReviewSlidingTransforms = new[] { Panel("Objective review panel") };
		SlidingTransform bribe = Panel("Bribe panel");
		gui.bribeSlidingTransforms = new[] { bribe };
		Kit.Button("Back", bribe.transform, gui.TapBackFromBribe);

		// Panels that their own scripts slide.
		gui.menuSlidingTransform = Panel("Menu slider");
		Kit.Button("Menu", gui.menuSlidingTransform.transform, gui.TapMenu);
		// turboButton is a plain object that holds the pause slider, an Action hold button and the
		// action faces.
		gui.turboButton = Kit.Make("Action button", gui.transform);
		gui.pauseSlidingTransform = Panel("Pause slider", gui.turboButton.transform, true);
		gui.pauseButton = Kit.Button("Pause", gui.pauseSlidingTransform.transform, gui.TapPauseButton);
		gui.pauseButtonText = Kit.Add<Text>("Pause label", gui.pauseButton.transform);
		gui.settingsButtonSlidingTransform = Panel("Settings slider");
		Kit.Button("Settings", gui.settingsButtonSlidingTransform.transform, gui.TapSettingsButton);
		gui.settingsPanel = Panel("Settings panel");
		// The toggle's bool is ignored; each handler is called with no argument.
		gui.soundToggle = Kit.Wire(Kit.Add<Toggle>("Sound", gui.settingsPanel.transform), on => gui.TapSound());
		gui.musicToggle = Kit.Wire(Kit.Add<Toggle>("Music", gui.settingsPanel.transform), on => gui.TapMusic());
		gui.flipToggle = Kit.Wire(Kit.Add<Toggle>("Flip", gui.settingsPanel.transform), on => gui.TapFlip());
		gui.controlsButtonText = Kit.Add<Text>("Controls label", Kit.Button("Controls", gui.settingsPanel.transform, gui.TapControls).transform);
		Kit.Button("Reset all", gui.settingsPanel.transform, game.ResetAll);
		gui.rewindButtonSlidingTransform = Panel("Rewind slider");
		HoldButton("Rewind", gui.rewindButtonSlidingTransform.transform, gui.TapRewindDown, gui.TapRewindUp);
		gui.rewindButtonFace = Kit.Add<Image>("Rewind face", gui.rewindButtonSlidingTransform.transform);
		gui.leaderboardsButtonSlidingTransform = Panel("Leaderboards slider");
		Kit.Button("Leaderboards", gui.leaderboardsButtonSlidingTransform.transform, gui.TapLeaderboardsButton);
		gui.IAPPanel = Panel("Store panel");
		Kit.Button("Watch ad for cash", gui.IAPPanel.transform, () => Advertising.instance.TapWatchAdForCash());
		gui.cashTextFg = Kit.Add<Text>("Cash", gui.transform);
		// The Button added to the cash text is what lets "tap Cash" reach TapCashLabel.
		Kit.Wire(gui.cashTextFg.gameObject.AddComponent<Button>(), gui.TapCashLabel);
		gui.xpTextSlidingTransform = Panel("XP slider");
		gui.xpText = Kit.Add<Text>("XP", gui.xpTextSlidingTransform.transform);

		// Steering and action controls.
		gui.tapControlsSlidingTransform = Panel("Tap controls");
		Kit.Button("Left button", gui.tapControlsSlidingTransform.transform, gui.TapLeftTrack);
		Kit.Button("Right button", gui.tapControlsSlidingTransform.transform, gui.TapRightTrack);
		// This group starts inactive, so Left half and Right half cannot be found until something
		// activates it.
		gui.halfScreenButtons = Kit.Make("Half-screen buttons", gui.transform, false);
		Kit.Button("Left half", gui.halfScreenButtons.transform, gui.TapLeftTrack);
		Kit.Button("Right half", gui.halfScreenButtons.transform, gui.TapRightTrack);
		HoldButton("Action", gui.turboButton.transform, () => gui.TapActionButton(), () => gui.ReleaseActionButton());
		gui.actionButtonRetryGroup = Kit.Make("Action button (menu)", gui.transform);
		// This is a second hold button named "Action"; Host takes whichever of the two comes first
		// among on-screen objects.
		HoldButton("Action", gui.actionButtonRetryGroup.transform, () => gui.TapActionButton(), () => gui.ReleaseActionButton());
		gui.actionButtonFaces = new GameObject[9];
		for (int i = 0; i < gui.actionButtonFaces.Length; i++) gui.actionButtonFaces[i] = Kit.Make("Action face " + i, gui.turboButton.transform);
		gui.carTapHitArea = Kit.Make("Car tap area", gui.transform).transform;
		HoldButton("Car", gui.carTapHitArea, gui.TapCarDown, gui.TapCarUp);
		gui.pleaseWaitPanel = Kit.Make("Please wait", gui.transform, false);
		// The track unlock button is made in BuildWorld, so BuildWorld must run before BuildGui.
		gui.payCashUnlockLevelButton = unlockButton;

		// Fill comes after every explicit link, so it creates objects only for fields still empty.
		Kit.Fill(gui);
		// This runs last because it extends menuSlidingTransforms, which must already hold the
		// main menu panel.
		BuildTrackSelection();
	}

	static void BuildTrackSelection()
	{
		TrackSelectionManager selection = Kit.Make("Track selection").AddComponent<TrackSelectionManager>();
		selection.game = game;
		selection.gui = gui;
		// The manager is filled after game and gui are set, so those two links are kept.
		Kit.Fill(selection);
		gui.trackSelectionManager = selection;
		// The 3D menu objects stand on a stage that is in while the main menu is.
		Transform stage = Stage("Menu stage", ref gui.menuSlidingTransforms);
		// Only the first arrow sets prev; the second keeps its default.
		Kit.Make("Prev arrow", stage).AddComponent<TrackSelectionButton>().prev = true;
		Kit.Make("Next arrow", stage).AddComponent<TrackSelectionButton>();
		// Both arrows, found under the stage, get the same manager.
		foreach (TrackSelectionButton arrow in stage.GetComponentsInChildren<TrackSelectionButton>()) arrow.manager = selection;
		Kit.Make("Title", stage).AddComponent<MenuTitleTapToStart>();
		Kit.Make("TV", stage).AddComponent<TVScreen>();
	}
}
