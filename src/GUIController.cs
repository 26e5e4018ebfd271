/*
 * Runs the HUD and menus through one scene instance. Each frame, Update reads the current
 * GameState, shows or hides element groups only when their wanted visibility changes, and sets
 * every SlidingTransform's isItIn flag. The public Tap* methods handle UI events: they change
 * flags on Game, values in Persistence, and the GameState, then play a sound and log the tap.
 * Start copies saved settings into the toggles, and the toggle handlers write them back. The
 * static helpers depend on the instance set in Awake and on Game.instance.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using UnityStandardAssets.ImageEffects;

public class GUIController : MonoBehaviour
{
    public Game game;
	public RectTransform rectTransform;

	/// <summary>
	/// Set in Awake. CanTapDirectly and some handlers here read it, so with several GUIController
	/// components the last one to wake is the one used.
	/// </summary>
	public static GUIController instance;

    public GameObject turboButton;

    /// <summary>
    /// Goes in front of the number in UpdateCashText, which writes only cashTextFg.
    /// </summary>
    public string cashTextPrefix;
    public Text cashTextBg;
    public Text cashTextFg;
    public MoneyTicker moneyTicker;

    public string xpTextPrefix, xpTextSuffix;
    public Text xpText;
	public SlidingTransform xpTextSlidingTransform;

    public Text pauseButtonText;
	public Button pauseButton;

    public GameObject[] gamePlayElements;
    public GameObject[] gameOverElements;
    public GameObject[] menuElements;
    public GameObject retryPanel;

    [Header("Sliding transforms")]
    public SlidingTransform[] menuSlidingTransforms;
    public SlidingTransform[] carSelectionSlidingTransforms;
    public SlidingTransform[] gameOverSlidingTransforms;
    public SlidingTransform[] objectiveReviewSlidingTransforms;
    public SlidingTransform[] advanceSlidingTransforms;
    public SlidingTransform[] retrySlidingTransforms;
    public SlidingTransform[] bribeSlidingTransforms;
    public SlidingTransform[] starSlidingTransforms;
    public SlidingTransform menuSlidingTransform;
    public SlidingTransform resetSlidingTransform;
    public SlidingTransform nextTrackSlidingTransform;
    public SlidingTransform pauseSlidingTransform;
    public SlidingTransform bribeButtonSlidingTransform;
    public SlidingTransform leaderboardsButtonSlidingTransform;
    public SlidingTransform settingsButtonSlidingTransform;
	public SlidingTransform rewindButtonSlidingTransform;
    public SlidingTransform tapControlsSlidingTransform;
	public SlidingTransform actionTypeSlidingTransform;
	public SlidingTransform objectiveIndicatorGroupSlidingTransform;
    public SlidingTransform settingsPanel;
    public SlidingTransform IAPPanel;
    public GameObject halfScreenButtons;

    public PulseScale resetPulseScale;
    public Button nextTrackButton;
    public PulseScale nextTrackPulseScale;

    public Text levelCompleteText;
    public Text carDescriptionText;
    public BribeMachine bribeMachine;

    [Space(10)]
    public Text controlsButtonText;
    /// <summary>
    /// Loaded from Persistence in Start and cycled by TapControls. Update turns it into
    /// game.swipeControls and game.tapControls every frame.
    /// </summary>
    public ControlTypes controlType;
    public Toggle flipToggle;
    public Toggle soundToggle;
    public Toggle musicToggle;

    [Header("Main menu")]
    public GameObject mainMenu;
    public GameObject mainCamera;
    public Button mainMenuPrevTrackButton;
    public Button mainMenuNextTrackButton;
    public Button mainMenuPlayButton;
    public TrackSelectionManager trackSelectionManager;

    public Grayscale tvCameraGrayscale;

    public GameObject actionButtonRetryGroup;
    public GameObject actionButtonRetryEnabled;
    public GameObject actionButtonRetryDisabled;
    public GameObject actionButtonTurbo;
    public GameObject[] actionButtonFaces;

    public Image rewindButtonFace;
    public Color rewindButtonFaceInitialColor;
    /// <summary>
    /// True from TapRewindDown until TapRewindUp. While true it keeps the rewind button slid in and
    /// the settings button out.
    /// </summary>
    public bool rewindFromUI;

    public Transform carTapHitArea;

    public Image actionPhaseIndicator;

    [Space(10)]
    public MenuGridManager menuGridManager;

    [Space(10)]
    public Toggle[] actionTypeToggles;
    /// <summary>
    /// Lines up by index with actionTypeToggles, actionTypeLocks and the CarActionType values.
    /// Entry i is the LVL at which action type i can be chosen. The toggle loop indexes it by
    /// toggle count, so it needs at least that many entries.
    /// </summary>
    public int[] actionTypeUnlockLevels;
    public GameObject[] actionTypeLocks;

    [Space(10)]
    public GameObject gameOverTapButton;

    public GameObject pleaseWaitPanel;

    public SlidingTransform watchAdContinueSlidingTransform;
    public Transform timeRemainingBar;

    [Space(10)]
    public SlidingTransform payCashContinueSlidingTransform;
    public Button payCashContinueButton;
    public Text payCashContinueText;

    [Space(10)]
    public Button payCashUnlockLevelButton;

    [Space(10)]
    public Image channelIdent;
    public Button channelIdentButton;
    public Sprite[] channelIdentSprites;
    public Color[] channelIdentMenuColors;
    public Color channelIdentMenuFlashColor;
    public Color[] channelIdentTrackColors;
    public Color channelIdentPlayColor;

    /// <summary>
    /// The last amount written by UpdateCashText. It starts at 0.
    /// </summary>
    private int prevCash;

    /// <summary>
    /// Update calls SetActive only when the wanted visibility differs from these. Starting them at
    /// true assumes the objects are visible in the scene at load.
    /// </summary>
    private bool showedMenuElements = true;
    private bool showedCash = true;

	// Use this for initialization
    void Awake()
    {
        instance = this;
    }

	void Start() {
        // Loads the saved settings into the settings-panel controls so they show the stored state.
        controlType = Persistence.ControlType;
        controlsButtonText.text = controlType.ToString();
        flipToggle.isOn = Persistence.IsCameraFlipped;
        soundToggle.isOn = Persistence.IsSoundOn;
        musicToggle.isOn = Persistence.IsMusicOn;

        // Keeps the face colour as authored in the scene, before anything else changes it.
        rewindButtonFaceInitialColor = rewindButtonFace.color;

        // The ad-continue option exists only in the free version.
        watchAdContinueSlidingTransform.gameObject.SetActive(Game.IsFreeVersion());
        // With false it only syncs the toggles with the saved action type and the unlocks; it does
        // no auto-selection.
        UpdateActionTypePanel(false);
	}

    void Update()
    {
        GameStates cgs = GameState.GetCurrentState();

        // Menu elements show only during car selection and objective review.
        bool shouldShowMenuElements = cgs == GameStates.CarSelection || cgs == GameStates.ObjectiveReview;
        if (shouldShowMenuElements != showedMenuElements) {
            for (int i = 0; i < menuElements.Length; i++)
            {
                menuElements[i].SetActive(shouldShowMenuElements);
            }

            showedMenuElements = shouldShowMenuElements;
        }

        turboButton.SetActive(cgs == GameStates.Play && !game.rewinding
		);

        // The tap area over the car appears only while a special pickup is held during play. It
        // follows the car's screen position every frame so a tap on the car reaches TapCarDown.
        bool showCarTapHitArea = game.pickupManager.lastPickedSpecial && GameState.GetCurrentState() == GameStates.Play;
        if (showCarTapHitArea != carTapHitArea.gameObject.activeSelf) {
            carTapHitArea.gameObject.SetActive(showCarTapHitArea);
        }
        if (showCarTapHitArea) {
            carTapHitArea.position = CarScreenPosition();
        }

        UpdateSlidingTransforms();

        // Moves the colour 20% of the remaining gap toward the track's menu colour each frame.
        // channelIdentMenuColors needs an entry for every trackIndex.
        channelIdent.color = Color.Lerp(channelIdent.color, channelIdentMenuColors[game.trackIndex], 0.2f);
        if (WheelCarSelector.instance.selectedCar) {
            // TapIdent cycles the car's track. It works only in car selection and only when the
            // selected car has any unlocked track.
            channelIdentButton.interactable = WheelCarSelector.instance.selectedCar.actualCar.IsAnyTrackUnlocked() && cgs == GameStates.CarSelection;
        }

        resetPulseScale.pulse = game.ShouldSuggestReset();

        gameOverTapButton.SetActive(cgs == GameStates.GameOver || cgs == GameStates.Pause);

        bool shouldShowCash = GameState.ShouldShow(InterfaceElement.Stash);
        if (shouldShowCash != showedCash) {
            cashTextBg.gameObject.SetActive(shouldShowCash);
            cashTextFg.gameObject.SetActive(shouldShowCash);

            showedCash = shouldShowCash;
        }

        // Left_Right makes both flags false; that mode uses halfScreenButtons instead.
        game.swipeControls = controlType == ControlTypes.Swipe;
        game.tapControls = controlType == ControlTypes.Button;

        tapControlsSlidingTransform.isItIn = GameState.GetCurrentState() == GameStates.Play;

        if (tapControlsSlidingTransform.gameObject.activeSelf != game.tapControls) {
            tapControlsSlidingTransform.gameObject.SetActive(game.tapControls);
        }

        bool shouldShowhalfScreenButtons = cgs == GameStates.Play && controlType == ControlTypes.Left_Right;
        if (halfScreenButtons.activeSelf != shouldShowhalfScreenButtons) {
            halfScreenButtons.SetActive(shouldShowhalfScreenButtons);
        }

        // Follows the toggle every frame by pausing rather than stopping, so playback resumes
        // where it left off.
        if (!musicToggle.isOn) {
            game.music.Pause();
            game.menuMusic.Pause();
        } else {
            game.music.UnPause();
            game.menuMusic.UnPause();
        }

        bool shouldShowActionButtonRetryGroup = cgs == GameStates.MainMenu;
        if (actionButtonRetryGroup.activeSelf != shouldShowActionButtonRetryGroup) {
            actionButtonRetryGroup.SetActive(shouldShowActionButtonRetryGroup);
        }

        // The bar's height scales directly with actionPhase. It turns green once actionPhase
        // passes the car's trigger threshold or the action is engaged, and is otherwise yellow.
        // While engaged it is blended halfway toward white.
        actionPhaseIndicator.transform.localScale = new Vector3(1f, game.actionPhase, 1f);
        actionPhaseIndicator.color = game.actionPhase >= game.car.variation.actionTriggerThreshold || game.actionEngaged ? Color.green : Color.yellow;
        if (game.actionEngaged) {
            actionPhaseIndicator.color = Color.Lerp(actionPhaseIndicator.color, Color.white, 0.5f);
        }


        // Bounce from the relative gap between the shown and target cash. For example, lerpedCash
        // 90 and target 100 give a gap of 0.1, so the scale is 1 + 1.6 = 2.6, clamped to 1.5; a
        // gap of 0.01 gives 1.16. The scale stays 1 while lerpedCash is 0.
        float cashTextFgBounce = 0f;
        if (game.lerpedCash != 0f) {
            cashTextFgBounce = Mathf.Abs((game.lerpedCashTarget - game.lerpedCash) / game.lerpedCashTarget);
        }
        float scale = Mathf.Clamp(1f + 16f * cashTextFgBounce, 0.5f, 1.5f);
        cashTextFg.transform.localScale = Vector3.one * scale;

        // The label takes taps only in car selection with settings closed.
        cashTextFg.raycastTarget = GameState.GetCurrentState() == GameStates.CarSelection && !settingsPanel.isItIn;
    }

	/// <summary>
	/// The default of -1 means reading Persistence.StashedCash. The early-return check runs before
	/// that swap and prevCash stores the resolved amount, so a -1 call passes the check unless
	/// prevCash is itself -1.
	/// </summary>
	public void UpdateCashText(int cash = -1) {
		if(cash == prevCash) {
			return;
		}
		
		if(cash < 0) {
			cash = Persistence.StashedCash;
		}
		
		string totalText = cashTextPrefix + cash;
		cashTextFg.text = totalText;
		
		prevCash = cash;
	}

    /// <summary>
    /// The car's action type maps to faces 0–5. A held special pickup overrides that with 6–8, and
    /// Grenade and Bomb share 8. If nothing matches, the index stays -1 and every face is hidden.
    /// </summary>
    public void SelectAppropriateActionButtonFace() {
        int faceIndexToShow = -1;
        if (game.car && game.car.variation) {
            switch (game.car.actionType) {
                case CarActionType.Turbo:
                    faceIndexToShow = 0;
                    break;
                case CarActionType.TimeToughen:
                    faceIndexToShow = 1;
                    break;
                case CarActionType.Jump:
                    faceIndexToShow = 2;
                    break;
                case CarActionType.Hover:
                    faceIndexToShow = 3;
                    break;
                case CarActionType.Rewind:
                    faceIndexToShow = 4;
                    break;
                case CarActionType.SlowMotion:
                    faceIndexToShow = 5;
                    break;
            }
        }

        if (game.pickupManager.lastPickedSpecial) {
            switch (game.pickupManager.lastPickedSpecial.specialType) {
                case SpecialPickupType.Rocket:
                    faceIndexToShow = 6;
                    break;
                case SpecialPickupType.Landmine:
                    faceIndexToShow = 7;
                    break;
                case SpecialPickupType.Grenade:
                case SpecialPickupType.Bomb:
                    faceIndexToShow = 8;
                    break;
            }
        }

        for (int i = 0; i < actionButtonFaces.Length; i++) {
            actionButtonFaces[i].SetActive(i == faceIndexToShow);
        }
    }

    /// <summary>
    /// Hides both retry variants. Update shows or hides the group that contains them.
    /// </summary>
    public void UpdateActionButtonAppearance() {
        actionButtonRetryEnabled.SetActive(false);
        actionButtonRetryDisabled.SetActive(false);
    }

    public void UpdateMainMenu() {
        int trackIndex = Game.instance.trackIndex;
        int lvl = Persistence.LVL;

        UpdateMainMenuButtonStates(lvl, trackIndex);
        UpdateMainMenuUnlockableAdventisments(lvl, trackIndex);
    }

    /// <summary>
    /// Play is enabled for any track up to LVL and pulses only on the newest unlocked one. For
    /// example, with LVL 2, tracks 0–1 are playable without pulse, track 2 pulses, and track 3 is
    /// disabled.
    /// </summary>
    public void UpdateMainMenuButtonStates(int lvl, int trackIndex) {
        mainMenuPrevTrackButton.interactable = trackIndex > 0;
        mainMenuNextTrackButton.interactable = trackIndex < Game.instance.tracks.Length - 1;
        mainMenuPlayButton.interactable = trackIndex <= lvl;
        mainMenuPlayButton.GetComponent<PulseScale>().pulse = trackIndex == lvl;
        payCashUnlockLevelButton.interactable = Advertising.GetTrackUnlockPrice() <= Persistence.StashedCash;
    }

    /// <summary>
    /// First hides every track's adverts, then shows the current track's ones only when that track
    /// is still locked (trackIndex &gt; lvl).
    /// </summary>
    public void UpdateMainMenuUnlockableAdventisments(int lvl, int trackIndex) {
        Track[] tracks = Game.instance.tracks;

        for (int t = 0; t < tracks.Length; t++) {
            for (int u = 0; u < tracks[t].unlockableMainMenuAdvertisments.Length; u++) {
                tracks[t].unlockableMainMenuAdvertisments[u].SetActive(false);
            }
        }

        if (trackIndex > lvl) {
            for (int u = 0; u < tracks[trackIndex].unlockableMainMenuAdvertisments.Length; u++) {
                tracks[trackIndex].unlockableMainMenuAdvertisments[u].SetActive(true);
            }
        }
    }

    public void UpdateActionTypePanel(bool levelHasChanged) {
        int index = (int)Persistence.ActionType;
        int lvl = Persistence.LVL;

        // If the new LVL equals an unlock level, the car switches to the matching action type; if
        // several entries match, the last wins. The call then recurses with false to refresh the
        // toggles from the persisted values.
        if (levelHasChanged) {
            int autoChosenIndex = -1;
            for (int i = 0; i < actionTypeUnlockLevels.Length; i++) {
                if (lvl == actionTypeUnlockLevels[i]) {
                    autoChosenIndex = i;
                }
            }

            if (autoChosenIndex != -1) {
                game.car.SetActionType((CarActionType)autoChosenIndex);
            }

            UpdateActionTypePanel(false);
        } else {
            for (int i = 0; i < actionTypeToggles.Length; i++) {
                // For example, with unlock levels {0, 3} at LVL 2, toggle 1 is disabled and shows
                // its lock.
                actionTypeToggles[i].isOn = i == index;
                actionTypeToggles[i].interactable = lvl >= actionTypeUnlockLevels[i];
                actionTypeLocks[i].SetActive(!actionTypeToggles[i].interactable);
            }
        }
    }

    public void TapActionTypeToggle(bool isOn) {
        // The isOn argument is not used. The loop takes the last toggle that is on and falls back
        // to 0 when none is, so toggle order must match the CarActionType values.
        int index = 0;
        for (int i = 0; i < actionTypeToggles.Length; i++)
        {
            if (actionTypeToggles[i].isOn) {
                index = i;
            }
        }

        CarActionType selectedType = (CarActionType)index;
        game.car.SetActionType(selectedType);
        game.sound.click.Play();

        AnalyticsHelper.LogUITap("Action " + selectedType.ToString());
    }

    public void TapPauseButton() {
        // Flips pause, closes settings when resuming, and moves GameState to Pause or Play. It
        // also clears the action-button flags so a held press does not carry across.
        game.paused = !game.paused;

        if (!game.paused) {
            GUIController.instance.settingsPanel.isItIn = false;
        }

        GameState.GoTo(Game.instance.paused ? GameStates.Pause : GameStates.Play);
        UpdatePauseButtonAppearance();
        game.sound.click.Play();
        game.actionButtonHeld = false;
        game.actionEngaged = false;

        AnalyticsHelper.LogUITap(Game.instance.paused ? "Pause" : "Unpause");
    }

    public void TapLeaderboardsButton() {
        LeaderboardsHelper.ShowTrackLeaderboards(game.trackIndex);
        game.sound.click.Play();
        AnalyticsHelper.LogUITap("Leaderboards");
    }

    public void UpdatePauseButtonAppearance() {
        pauseButtonText.text = Game.instance.paused ? "\n=" : "\n||";
    }

    public void TapLeftTrack() {
        // game.flipped is passed as-is for left and negated for right, so flipping swaps which
        // lane each side selects.
        game.SwitchLane(game.flipped);
    }

    public void TapRightTrack() {
        game.SwitchLane(!game.flipped);
    }

    public void TapBrake() {
    }

    public void TapActionButton(bool click = true) {
        // In the main menu, play starts only when both the saved car and the shown track are
        // unlocked. Otherwise the track goes back to the saved one and the saved car is
        // reselected. In any other state, the press marks the action button as held until
        // ReleaseActionButton.
        if (GameState.GetCurrentState() == GameStates.MainMenu) {
            WheelCar[] wheelCars = WheelCarSelector.instance.wheelCars;

            bool currentCarIsUnlocked   = wheelCars[Persistence.CurrentCarIndex].unlocked;
            bool currentTrackIsUnlocked = game.trackIndex <= Persistence.LVL;

            if (currentCarIsUnlocked && currentTrackIsUnlocked) {
                Play();
            } else {
                if (!currentTrackIsUnlocked) {
                    game.trackIndex = Persistence.CurrentTrackIndex;
                    trackSelectionManager.UpdateTrackModel(true, true);
                    trackSelectionManager.UpdateTrackGUI();
                }
                if (!currentCarIsUnlocked) {
                    // Marks only the saved car as selected.
                    int bestUnlockedCarIndex = Persistence.CurrentCarIndex;

                    for (int i = 0; i < wheelCars.Length; i++) {
                        wheelCars[i].selected = i == bestUnlockedCarIndex;
                    }

                    menuGridManager.shouldShowBuyLabel = false;
                }

                UpdateActionButtonAppearance();
            }

            if (click) {
                game.sound.click.Play();
            }
        } else {
            game.actionButtonHeld = true;
        }
        
    }

    public void ReleaseActionButton(bool click = true) {
        game.actionButtonHeld = false;
    }

    public void TapRewind() {
        // Sets the budget to 10 whatever it was before.
        game.rewindBudget = 10;
    }

    public void Play() {
        WheelCarSelector selector = WheelCarSelector.instance;

        // Refreshes each car's unlock flag from Persistence and clears its crashed flag before the
        // saved car is selected.
        for (int i = 0; i < selector.wheelCars.Length; i++) {
            WheelCar wheelCar = selector.wheelCars[i];
            wheelCar.unlocked = Persistence.IsThingUnlocked(wheelCar.actualCar.characterID);
            wheelCar.crashed = false;
        }

        selector.selectedCar = selector.wheelCars[Persistence.CurrentCarIndex];

        Persistence.CurrentTrackIndex = game.trackIndex;
        game.SetCurrentTrack(game.trackIndex);

        trackSelectionManager.UpdateTrackModel(true, true);

        // Runs after CurrentTrackIndex is stored, because it is passed that value.
        MissionFlowManager.instance.Init(Persistence.CurrentTrackIndex, false);

        GameState.GoTo(GameStates.CarSelection);
        game.gameStarted = true;
        game.gameOver = true;
        game.sound.menuWhoosh.Play();

        WheelCarSelector.instance.SelectBestCar(true);
        
        game.sound.click.Play();
		
        // Per-arena counters start from zero for the new track. resetsInSession is kept, so the ad
        // count in TapReset carries over.
        game.resetsInArena = 0;
        game.crashesInMission = 0;
        game.playTimeInArena = 0;
        // The next launch will not open in the main menu; TapMenu sets this back to true.
        Persistence.StartNextSessionInMainMenu = false;

        AnalyticsHelper.LogUITap("Play Track");
    }

    public void TapBuy() {
    }

    public void TapRetry() {
        // Unpauses first so the pause flag and GameState are back to Play before the restart.
        if (game.paused) {
            TapPauseButton();
        }
		game.Restart(true, true);
        game.sound.click.Play();
    }

    public void TapAdvance() {
        // Moves the saved track on by one before going to the main menu.
        Persistence.CurrentTrackIndex++;
        GameState.GoTo(GameStates.MainMenu);
    }

    public void TapEject() {
        TapMenu();
    }

    public void TapMenu() {
        // Leaves pause through TapPauseButton so its state and button are consistent before the
        // state switches to MainMenu.
        if (game.paused) {
            TapPauseButton();
        }
        GameState.GoTo(GameStates.MainMenu);
        trackSelectionManager.UpdateTrackModel(true, true);

        UpdateMainMenu();
        game.justUnlockedNextLevel = false;
        game.sound.helicopter.Stop();
        game.sound.click.Play();
        game.sound.menuWhoosh.Play();

        Persistence.StartNextSessionInMainMenu = true;

        AnalyticsHelper.LogUITap("Menu");
    }

    public void TapIdent() {
        WheelCarSelector.instance.selectedCar.actualCar.SelectNextTrack();
        game.sound.click.Play();
    }

    public void TapNext() {
        trackSelectionManager.NextTrack();
		// Stores game.trackIndex as it stands after NextTrack has run.
		Persistence.CurrentTrackIndex = game.trackIndex;
        GameState.GoTo(GameStates.MainMenu);
        trackSelectionManager.UpdateTrackModel(true, true);
        
        UpdateMainMenu();
        game.justUnlockedNextLevel = false;
        game.sound.helicopter.Stop();
        game.sound.click.Play();
        game.sound.advance.Play();

        AnalyticsHelper.LogUITap("Advance");
    }

    public void TapReset() {
        MissionFlowManager.instance.Init(Persistence.CurrentTrackIndex, false);
        WheelCarSelector.instance.FixAllCars();
        WheelCarSelector.instance.SelectBestCar(false);
        MissionFlowManager.instance.firstCrash = false;
        trackSelectionManager.UpdateTrackModel(true, true);
        game.sound.helicopter.Stop();

        game.blitz.Flash();
        
        game.sound.click.Play();
        game.sound.wrong.Play();
        game.sound.whoop.Play();

        AnalyticsHelper.LogUITap("Reset");

        // resetsInSession is incremented before the ad check, so the first reset counts as 1.
        game.resetsInArena++;
        game.resetsInSession++;
        game.crashesInMission = 0;

        // Shows an interstitial on every Nth reset of the session once LVL > 0. For example, with
        // N = 3, resets 3, 6 and 9 show one.
        bool shouldShowInterstitialAd = Persistence.LVL > 0
            && game.resetsInSession % Advertising.instance.showInterstitialAfterResetCount == 0;

        AnalyticsHelper.LogReset(shouldShowInterstitialAd);

        if (shouldShowInterstitialAd) {
            Advertising.ShowInterstitialAd();
        }
    }

    public void TapBribe() {
        GameState.GoTo(GameStates.BribeTheGame);
        bribeMachine.Init();

        game.sound.click.Play();
        game.sound.menuWhoosh.Play();

        AnalyticsHelper.LogUITap("Bribe enter");
    }

    public void TapBackFromBribe() {
        GameState.GoTo(GameStates.CarSelection);
        // Refreshes the action toggles after bribing, since unlocks may have changed.
        GUIController.instance.UpdateActionTypePanel(false);

        game.sound.click.Play();
        game.sound.menuWhoosh.Play();

        AnalyticsHelper.LogUITap("Bribe exit");
    }

    public void TapSettingsButton() {
        settingsPanel.isItIn = !settingsPanel.isItIn;
        Game.instance.sound.click.Play();
        if (settingsPanel.isItIn) {
            game.sound.ratchet.Play();
        } else {
            game.sound.whoop.Play();
        }

        AnalyticsHelper.LogUITap((settingsPanel.isItIn ? "Show" : "Hide") + " Settings Panel");

        GameStates cgs = GameState.GetCurrentState();
        // In Play or Pause, each tap also flips pause through TapPauseButton, which closes the
        // panel again whenever it resumes play.
        if (cgs == GameStates.Play || cgs == GameStates.Pause) {
            TapPauseButton();
        }
    }

    public void TapCashLabel() {
        // Prevent opening when Settings panel is open.
        if (settingsPanel.isItIn) {
            return;
        }
        GameStates cgs = GameState.GetCurrentState();
        if (cgs == GameStates.Play || cgs == GameStates.Pause) {
            return;
        }
        IAPPanel.isItIn = !IAPPanel.isItIn;
        game.sound.click.Play();
        if (IAPPanel.isItIn) {
            game.sound.moneyPickup.Play();
        } else {
            game.sound.whoop.Play();
        }

        AnalyticsHelper.LogUITap((IAPPanel.isItIn ? "Show" : "Hide") + " IAP Panel");
    }

    public void TapControls() {
        // Cycles the enum values 0, 1, 2 and back to 0, then saves the choice.
        controlType = (ControlTypes)(((int)controlType + 1) % 3);
        Persistence.ControlType = controlType;
        controlsButtonText.text = controlType.ToString();
        game.sound.click.Play();

        AnalyticsHelper.LogUITap("Controls " + controlType.ToString());
    }

    public void TapFlip() {
        Persistence.IsCameraFlipped = flipToggle.isOn;
        game.sound.click.Play();

        AnalyticsHelper.LogUITap("Flip " + (flipToggle.isOn ? "ON" : "OFF"));
    }

    public void TapSound() {
        Persistence.IsSoundOn = soundToggle.isOn;
        game.sound.click.Play();

        AnalyticsHelper.LogUITap("Sound " + (soundToggle.isOn ? "ON" : "OFF"));
    }

    public void TapMusic() {
        Persistence.IsMusicOn = musicToggle.isOn;
        game.sound.click.Play();

        AnalyticsHelper.LogUITap("Music " + (musicToggle.isOn ? "ON" : "OFF"));
    }

    public void TapCarDown() {
        // Needs the primary button or touch to be down and the game unpaused. A held special
        // pickup fires first; otherwise the horn plays during play, and TapCarUp stops it.
        if (!Input.GetMouseButton(0)) {
            return;
        }

        if (game.paused) {
            return;
        }

        if (game.pickupManager.lastPickedSpecial) {
            game.pickupManager.EngageLastSpecial();
        } else if (GameState.GetCurrentState() == GameStates.Play) {
            game.sound.horn.Play();
        }
    }

    public void TapCarUp() {
        game.sound.horn.Stop();
    }

    public void TapRewindDown() {
        // Holding rewind resumes play first so the rewind runs unpaused.
        if (game.paused) {
            TapPauseButton();
        }
        rewindFromUI = true;
    }

    public void TapRewindUp() {
        rewindFromUI = false;
        if (!game.paused) {
            TapSettingsButton();
        }
    }

    public void Slide(SlidingTransform[] sliders, bool slideIn) {
        for (int i = 0; i < sliders.Length; i++)
        {
            sliders[i].isItIn = slideIn;
        }
    }

    public void UpdateSlidingTransforms() {
        GameStates cgs = GameState.GetCurrentState();

        // Every group slides out first, then the current state's group is set back in within the
        // same frame. The car-selection group waits until Time.fixedTime passes 0.5 s.
        Slide(menuSlidingTransforms, false);
        Slide(carSelectionSlidingTransforms, false);
        Slide(gameOverSlidingTransforms, false);
        Slide(objectiveReviewSlidingTransforms, false);
        Slide(advanceSlidingTransforms, false);
        Slide(retrySlidingTransforms, false);
        Slide(bribeSlidingTransforms, false);

        switch (cgs) {
            case GameStates.MainMenu:
                Slide(menuSlidingTransforms, true);
                break;
            case GameStates.CarSelection:
                Slide(carSelectionSlidingTransforms, Time.fixedTime > 0.5f);
                break;
            case GameStates.GameOver:
                Slide(gameOverSlidingTransforms, true);
                break;
            case GameStates.ObjectiveReview:
                Slide(objectiveReviewSlidingTransforms, true);
                break;
            case GameStates.Advance:
                Slide(advanceSlidingTransforms, true);
                break;
            case GameStates.Retry:
                Slide(retrySlidingTransforms, true);
                break;
            case GameStates.BribeTheGame:
                Slide(bribeSlidingTransforms, true);
                break;
        }

        menuSlidingTransform.isItIn = cgs == GameStates.CarSelection;

        // Hidden while rewinding from the UI or while the IAP panel is open.
        settingsButtonSlidingTransform.isItIn =
            !rewindFromUI
            && !IAPPanel.isItIn
            && (cgs == GameStates.CarSelection || cgs == GameStates.Play || cgs == GameStates.Pause);

        // Shown in pause or during a UI rewind, but only when rewinding is effective.
        rewindButtonSlidingTransform.isItIn =
			(cgs == GameStates.Pause || rewindFromUI)
			&& game.rewindingEffective;

        xpTextSlidingTransform.isItIn =
            GameState.ShouldShow(InterfaceElement.XPLabel);

        leaderboardsButtonSlidingTransform.isItIn =
            GameState.ShouldShow(InterfaceElement.LeaderboardsButton)
            && LeaderboardsHelper.instance.available
            && CanTapDirectly();
    }

    /// <summary>
    /// True when no overlay (settings, IAP or please-wait) is open. It needs instance to be set.
    /// </summary>
    public static bool CanTapDirectly() {
        return !instance.settingsPanel.isItIn && !instance.IAPPanel.isItIn && !instance.pleaseWaitPanel.activeSelf;
    }

    /// <summary>
    /// The car's position in screen pixels from Game's camera; Update uses it to place
    /// carTapHitArea.
    /// </summary>
    public static Vector3 CarScreenPosition() {
        Camera cam = Game.instance.cam;
        Car car = Game.instance.car;
        return cam.WorldToScreenPoint(car.transform.position);
    }

    // Convert 1s and 0s to l and O
    public static string Convert01sToLetters(string input) {
        // Works on a copy of the characters and leaves every other character as it is. For
        // example, "1009" becomes "lOO9".
        char[] output = input.ToCharArray();
        for (int i = 0; i < output.Length; i++) {
            if (output[i] == '1') {
                output[i] = 'l';
            } else if (output[i] == '0') {
                output[i] = 'O';
            }
        }
        return new string(output);
    }

    /// <summary>
    /// Color is a struct, so only the returned value carries the new alpha; the caller's variable
    /// is not changed.
    /// </summary>
    public static Color SetAlpha(Color originalColor, float alpha)
    {
        originalColor.a = alpha;
        return originalColor;
    }
}
