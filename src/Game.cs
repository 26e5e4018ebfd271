/*
 * Runs a lane racer on a circular track. The car's lane phase (0 to 1) sets its ring radius, and
 * its course progress sets the angle around the ring. Each forward fixed step records the car's
 * lane, progress, phase and turning into `recording`, and ghost cars later replay that list by
 * frame index, so they follow the player's earlier path. FixedUpdate picks one of three steps: a
 * menu-only camera update, the forward GameUpdate, or GameRewind, which pops recorded frames and
 * steps ghosts back. Restart clears ghosts, items and the recording, reseeds it and spawns the
 * first ghost; crashes go through BadCrash to a run-up restart or to GameOver, which Revive or
 * GameReallyOver then follow. Static helpers read the shared state through `instance`, which Awake
 * sets.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.Purchasing;

public class Game : MonoBehaviour
{
	/// <summary>
	/// Returned by GetScoreString whenever the score is zero or negative.
	/// </summary>
	const string gameName = "RACE\nYourself";
	const int switchInterval = 5;
	/// <summary>
	/// Base upward force for collisions: CarHitsGhost pushes a ghost with half of it and the car
	/// with twice it (half after game over); GhostHitsGhost pushes each ghost with half of it.
	/// </summary>
	public const int explosionForce = 5000;
	public bool debug;
	public GameVariant variant;
	public bool testRevive;
	/// <summary>
	/// Set to reviveRewindLength by Revive and decremented once per BoostUpdate; while it is above
	/// zero rewinding stays forced on, BadCrash is ignored and the car's action cannot activate.
	/// </summary>
	public int reviveRewindFramesLeft;
	public int reviveRewindLength = 60;
	public bool unlockAll;
	public bool clearAllProgress;
	const float BODY_LERP_FACTOR = 0.9f;
	public Mission currentMission;
	/// <summary>
	/// Assigned in Awake; every static helper below dereferences it, so none of them may run before
	/// this component has awoken.
	/// </summary>
	public static Game instance;
	public bool clearHighscoreOnStart;
	public bool invincible;
	/// <summary>
	/// When true, FixedUpdate calls GameRewind instead of GameUpdate; rewindingEffective mirrors
	/// RewindAllowed and is refreshed in each BoostUpdate.
	/// </summary>
	public bool rewinding;
	public bool rewindingEffective;
	public int rewindBudget;
	public bool keyboardControls;
	public bool tapControls;
	public bool swipeControls;
	public Camera cam;
	public AspectRatioZoom camZoom;
	float camZoomTarget;
	public NoiseAndScratches camScratches;
	public Grayscale camGrayscale;
	/// <summary>
	/// Camera yaw captured in Start; CameraUpdate adds it (mirrored when flipped) to the car's yaw
	/// so the original framing angle is kept.
	/// </summary>
	float cameraStartAngle;
	public float cameraLaneOffset;
	public bool centerCameraHorizontally;
	/// <summary>
	/// Derived in SetCurrentTrack as the track's own flag XOR allTracksUnlocked; it mirrors
	/// lane-switch directions, swaps the up/down action keys and turns the camera 180 degrees.
	/// </summary>
	public bool flipped;
	public bool forceFlip;
	public bool flippedStart;
	public bool noFx;
	/// <summary>
	/// Compared with the live screen shape in each Update, so UpdateAtmosphere reruns only when the
	/// device switches between portrait and landscape.
	/// </summary>
	bool wasPortrait;
	[Space (10)]
	public float vehicleAngleOffset = 180f;
	public Car car;
	public Ghost ghostPrefab;
	/// <summary>
	/// Every spawned ghost, running or idle; newGhost is the most recent spawn, which StartNewGhost
	/// launches at the next lap.
	/// </summary>
	public List<Ghost> ghosts;
	Ghost newGhost;
	public Material ghostMaterial;
	public Material trashMaterial;
	/// <summary>
	/// One frame per recorded fixed step. Ghosts replay it by frameIndex, and GameRewind shortens
	/// it from the end. Its capacity is preallocated in Awake.
	/// </summary>
	public List<GhostFrame> recording;
	public bool recordingStarted;
	GhostFrame firstFrame;
	/// <summary>
	/// Reset to 0 in Restart; SpawnGhost reads this frame for a new ghost's lane and progress.
	/// </summary>
	int spawnFrameIndex;
	public bool gameStarted;
	/// <summary>
	/// Set by AllowRestart one second after GameOver or GameWon; while true, GameUpdate keeps
	/// gameStarted on.
	/// </summary>
	bool canRestart;
	/// <summary>
	/// Course progress at restart. At -0.5 the phase starts at -0.5 and jumps to 0.5 on the first
	/// step without counting as a wrap; the later wrap from near 1 back to 0 sets passedGo and
	/// calls StartActualGame.
	/// </summary>
	public float startingPhase = -0.5f;
	public float gameTime;
	public bool paused;
	/// <summary>
	/// Time of GameOver or GameWon; HandleTapAfterGameOver ignores taps for half a second after it.
	/// </summary>
	public float steeringOverTimestamp;
	/// <summary>
	/// Lane phase where ghosts wait until they start running.
	/// </summary>
	public float startLanePhase;
	/// <summary>
	/// Extra height given to a freshly spawned ghost above its ring position.
	/// </summary>
	public float dropHeight;
	[Space (10)]
	public float minLaneRadius = 7f;
	public float maxLaneRadius = 9f;
	public int laneCount = 5;
	public int ghostsSpawned;
	public int ghostsBusted;
	public int laps;
	public int arenaLaps;
	public int score;
	public int arenaEarnedAmount;
	public int arenaSpentAmount;
	public ScoreDisplay scoreDisplay;
	public int highscore;
	public int xp;
	public GameModes gameMode;
	/// <summary>
	/// Consumed in course-progress units, not seconds; GameUpdate returns to Normal mode once it
	/// runs out.
	/// </summary>
	public float specialModeRemaining;
	public float rocketSplashRadius = 4f;
	/// <summary>
	/// Camera zoom outside Play: CameraUpdate targets Lerp(1, 2, 0.4) = 1.4, against 1 in Play.
	/// </summary>
	public float blindScale = 0.4f;
	public GameObject explosionPrefab;
	public GameObject poofPrefab;
	public Blitz blitz;
	public Image[] lifeBlinds;
	public bool gameOver;
	public bool missionAccomplished;
	public bool justUnlockedNextLevel;
	/// <summary>
	/// A swipe step is Screen.width / xSwipeSteps pixels, in integer division, so a 1920-pixel-wide
	/// screen gives 48-pixel steps.
	/// </summary>
	public float swipeThresholdFactor = 0.0625f;
	public float swipeSpeedMultiplier = 4f;
	int xSwipeSteps = 40;
	int ySwipeSteps = 10;
	/// <summary>
	/// Recomputed each step by DetermineResponsibleGameObject as the running ghost with the lowest
	/// frameIndex. When it crosses the start line, MoveGhost starts the next ghost, and the
	/// policeChatter sound follows it.
	/// </summary>
	public Ghost responsibleGhost;
	/// <summary>
	/// A spawned ghost that has not started running yet; while set, SpawnGhost creates no other
	/// ghost and CleanUpOldStaticGhosts keeps this one.
	/// </summary>
	public Ghost preparingGhost;
	public Transform marker;
	public float minZoom;
	public float maxZoom;
	float cameraShakeTimeLeft;
	Vector3 prevMousePos;
	[HideInInspector] public bool waitingForObjectiveReview;
	bool inputDown;
	bool inputHeld;
	bool leftDown;
	bool rightDown;
	bool leftHeld;
	bool rightHeld;
	bool middleHeld;
	bool upDown;
	bool upUp;
	bool downDown;
	bool downUp;
	bool swipeLeft;
	bool swipeRight;
	bool swipeUp;
	bool swipeDown;
	Vector3 swipeStart;
	Vector3 swipePrevious;
	float swipeDirection;
	bool swipeActive;
	bool swipeStartedInLeftHalf;
	int xUnitsSwiped;
	int yUnitsSwiped;
	[Space (10)]
	public float touchForce = 1f;
	[Space (10)]
	public GameObject[] lightRigs;
	public CharacterCarousel carCrousel;
	public CharacterCarousel trackCarousel;
	public Track[] tracks;
	public SoundController sound;
	public AudioSource music;
	public AudioSource menuMusic;
	public AudioSource crashSound;
	public AudioSource smallCrashSound;
	public AudioHighPassFilter menuMusicHighpass;
	public MusicController musicController;
	public GameObject holeInTheGround;
	public Transform policeWarningBump;
	/// <summary>
	/// One-shot gates: when false, the next SpawnGhost or StartGhost call only re-arms the gate
	/// (SpawnGhost also alerts newGhost and spawns a pickup) instead of acting.
	/// </summary>
	public bool okToSpawnGhost;
	public bool okToStartGhost;
	public Pickups pickupManager;
	/// <summary>
	/// Becomes true on the first start-line crossing after the run-up; gameTime, lap counting,
	/// pickups and rewinding all wait for it.
	/// </summary>
	public bool gameActuallyStarted;
	public int arenaTeleportCount;
	public int speedChangeCount;
	/// <summary>
	/// Displayed cash, eased toward lerpedCashTarget in Update; GetAvailableCash returns the
	/// target, so spending sees the full stash even while the number is still ticking.
	/// </summary>
	public float lerpedCash;
	public float lerpedCashTarget;
	public int trackIndex = -1;
	public GameObject guideParent;
	public GameObject[] guides;
	public bool shouldShowGuides = true;
	public List<GameObject> items;
	
	/// <summary>
	/// Fog values as authored in the scene, captured in Start. UpdateAtmosphere always scales from
	/// these, so repeated calls don't compound.
	/// </summary>
	float initialFogStartDistance;
	float initialFogEndDistance;
	float initialFogDensity;
	
	public float fogRatio = 1.3333334f;

	public int lvl;
	public bool allTracksUnlocked;

	public int preGameCrashes;
	public int continueCount;
	public int exitCount;
	public int resetsInSession;
	public int resetsInArena;
	public int crashesInMission;
	public int objectivesAchievedInPlay;
	public int playTimeInArena;

	[Header ("SWIPE CONTROLS")]
	public float swipeThreshold = 1f;
	public float twitchThreshold = 1f;
	public string[] dailyNotifications;
	public string[] spinNotifications;
	/// <summary>
	/// Finger ids whose touch began off the UI, kept from Began until Ended or Canceled; only these
	/// count as swiping.
	/// </summary>
	List<int> swipingTouchIds;
	/// <summary>
	/// While true, the next lane switch needs one swipe step of travel; after a switch, further
	/// switches need swipeThreshold steps until the finger pauses.
	/// </summary>
	bool firstTwitch;
	float verticalSwipeFactor;
	public float menuSwipeDelay = 0.1f;
	Vector3 previousMenuMousePosition;
	/// <summary>
	/// Horizontal mouse travel summed since the last press in the main menu.
	/// </summary>
	float menuSwipeAccumulator;
	public bool menuSwipeOccured;
	float lastMenuSwipeTime;

	[Header ("Boost")]
	public float actionPhase;
	public bool actionButtonHeld;
	public bool actionEngaged;
	/// <summary>
	/// Last step's actionEngaged, so GameUpdate calls Boost only on steps where the action was not
	/// already engaged.
	/// </summary>
	public bool actionAlreadyEngaged;
	[Space(10)]
	public float boostAmount = 1f;
	float boostRemaining;
	public float boostFollowTargetSpeed = 4f;
	bool deadFrame;
	public ParticleSystem boostParticles;
	public float boostParticlesRate = 100f;
	public int ghostWaitFrameCount = 4;
	/// <summary>
	/// Camera orbit adjustment after game over: zeroed on press, copied from the car selector's
	/// swipe speed while held, then decayed at 60 per second.
	/// </summary>
	float cameraRotateBySwipeFactor;
	int dummyFramesAdded;

	/// <summary>
	/// Runs before any Start, so other components can reach this object through instance and the
	/// back-references wired here.
	/// </summary>
	void Awake ()
	{
		instance = this;
		pickupManager.game = this;
		AnalyticsHelper.game = this;
		recording = new List<GhostFrame>(10000);
		swipingTouchIds = new List<int>(20);
		camZoom = cam.GetComponent<AspectRatioZoom>();
		camScratches = cam.GetComponent<NoiseAndScratches>();
		// The platform back button leaves the app instead of reaching game code.
		Input.backButtonLeavesApp = true;
	}

	/// <summary>
	/// Order matters here: legacy unlocks may raise the stored level before lvl is read,
	/// allTracksUnlocked must be known before SetCurrentTrack derives flipped from it, and fog
	/// defaults must be captured before UpdateAtmosphere scales them.
	/// </summary>
	void Start ()
	{
		Application.targetFrameRate = 60;
		flippedStart = Screen.orientation != UnityEngine.ScreenOrientation.LandscapeLeft;
		cameraStartAngle = cam.transform.eulerAngles.y;
		if (!clearHighscoreOnStart)
			highscore = Persistence.HighScore;
		Persistence.SessionCount++;
		lerpedCashTarget = Persistence.StashedCash;
		lerpedCash = lerpedCashTarget;
		WheelCarSelector.instance.UnlockPurchasedCars ();
		HandleLegacyTrackUnlocks ();
		if (Persistence.IsAllUnlocked)
			PurchaseHelper.instance.UnlockAll (andSave: false);
		UpdateXP ();
		lvl = Persistence.LVL;
		allTracksUnlocked = lvl >= tracks.Length;
		
		trackIndex = Persistence.CurrentTrackIndex;
		SetCurrentTrack (trackIndex);
		car.SwitchModel (Persistence.CurrentCarIndex);

		HighscoreHelper.instance.DisplayLocalHighscores ();

		initialFogStartDistance = RenderSettings.fogStartDistance;
		initialFogEndDistance = RenderSettings.fogEndDistance;
		initialFogDensity = RenderSettings.fogDensity;
		UpdateAtmosphere ();
		PurchaseHelper.instance.InitializePurchasing ();

		// Debug switch that marks every track and car id unlocked in storage.
		if (unlockAll)
		{
			for (int i = 0; i < tracks.Length; i++)
				Persistence.UnlockThing (tracks[i].trackID, 0);
			for (int i = 0; i < WheelCarSelector.instance.wheelCars.Length; i++)
				Persistence.UnlockThing (WheelCarSelector.instance.wheelCars[i].actualCar.characterID, 0, false);
		}
		GUIController.instance.UpdateMainMenu ();
		menuMusic.Play ();
		
		camZoom.secondMultiplier = 1f;
		GUIController.instance.Play ();
		if (Persistence.IsOnFirstSession ())
			Persistence.FirstSessionStart = DateTime.Now;
		AnalyticsHelper._LogSessionStart ();
		AnalyticsHelper.LogSessionStart ();
		AnalyticsHelper.LogAdReport ();
	}

	/// <summary>
	/// Per-frame work that does not need fixed timing: cash display, input, orientation changes and
	/// debug hooks.
	/// </summary>
	void Update ()
	{
		// The Lerp gives a proportional ease, and MoveTowards adds at least 50 units per second so
		// the display reaches the target. A 10-unit gap at 1/60 s closes by about 0.33 + 0.83 =
		// 1.17 in one frame.
		lerpedCash = Mathf.Lerp (lerpedCash, lerpedCashTarget, Time.deltaTime * 2f);
		lerpedCash = Mathf.MoveTowards (lerpedCash, lerpedCashTarget, 50 * Time.deltaTime);
		GUIController.instance.UpdateCashText (Mathf.RoundToInt (lerpedCash));
		if (!paused)
			HandleInput (Time.deltaTime);
		bool portrait = Screen.height > Screen.width;
		if (portrait != wasPortrait)
		{
			wasPortrait = portrait;
			UpdateAtmosphere ();
		}
		// Debug keys and inspector toggles; testRevive and clearAllProgress reset themselves so
		// each acts once.
		if (debug && Input.GetKeyDown (KeyCode.R))
			Revive ();
		if (testRevive)
		{
			testRevive = false;
			Revive ();
		}
		if (clearAllProgress)
		{
			clearAllProgress = false;
			PlayerPrefs.DeleteAll ();
		}
	}

	/// <summary>
	/// Fixed-rate driver. Time scale follows the car's slow-motion factor, and the branch picks
	/// menu camera, forward step or rewind step. It then sets effects, guide visibility and camera
	/// zoom from the game state.
	/// </summary>
	void FixedUpdate ()
	{
		GameStates gameState = GameState.GetCurrentState ();
		bool mainMenu = gameState == GameStates.MainMenu;

		Time.timeScale = car.slowMotionFactor;
		if (!paused)
		{
			if (mainMenu)
				CameraUpdate (Time.fixedDeltaTime);
			else if (!rewinding)
			{
				GameUpdate (Time.fixedDeltaTime);
			}
			else
			{
				for (int i = 0; i < 1; i++)
					GameRewind (Time.fixedDeltaTime);

			}
		}
		// The car is hidden in the main menu, and in car selection until the first crash of the
		// mission flow.
		if (mainMenu || (gameState == GameStates.CarSelection && !MissionFlowManager.instance.firstCrash))
			car.gameObject.SetActive (false);
		guideParent.SetActive (gameState == GameStates.Play || gameState == GameStates.Pause);
		
		camScratches.enabled = GameState.ShouldShow (InterfaceElement.ScratchEffect) && !noFx;
		camGrayscale.enabled = GameState.ShouldShow (InterfaceElement.GreyEffect) && !noFx;
		// The grayscale ramp is darkened by -0.125 when the Darkness element is shown and
		// lightened by 0.125 otherwise.
		camGrayscale.rampOffset = GameState.ShouldShow (InterfaceElement.Darkness) ? -.125f : .125f;
		if (gameState == GameStates.MainMenu)
			camGrayscale.enabled = instance.trackIndex > instance.lvl;
		GUIController.instance.nextTrackPulseScale.pulse = justUnlockedNextLevel;
		RenderSettings.fog = GameState.ShouldShow (InterfaceElement.Fog);
		// Zoom multiplier target: 1.25 while flying a rocket, times 1 + 0.25 × (speedBoost - 1). A
		// boost of 2 in rocket mode gives 1.25 × 1.25 = 1.5625, approached at one unit per second.
		float rocketMultiplier = IsPlayerFlyingARocket () ? 1.25f : 1f;
		float speedBoostMultiplier = 1f + .25f * (car.speedBoost - 1f);
		camZoom.secondMultiplier = Mathf.MoveTowards (camZoom.secondMultiplier, rocketMultiplier * speedBoostMultiplier, Time.fixedDeltaTime);
	}

	/// <summary>
	/// Mathf.Sign returns 1 for zero, so IntSign(0) is 1.
	/// </summary>
	int IntSign (float x)
	{
		return Mathf.RoundToInt (Mathf.Sign (x));
	}

	/// <summary>
	/// Truncates toward zero: -2.7 gives 2 × -1 = -2.
	/// </summary>
	int FloorToZero (float x)
	{
		return Mathf.FloorToInt (Mathf.Abs (x)) * IntSign (x);
	}

	/// <summary>
	/// Rounds the magnitude, then restores the sign: -2.6 gives 3 × -1 = -3.
	/// </summary>
	int RoundToZero (float x)
	{
		return Mathf.RoundToInt (Mathf.Abs (x)) * IntSign (x);
	}

	/// <summary>
	/// Keeps swipingTouchIds in step with the touches: new off-UI fingers are added once, and ended
	/// or canceled fingers are removed. Must run before the held and position queries each frame.
	/// </summary>
	void UpdateSwipeStates ()
	{
		for (int i = 0; i < Input.touchCount; i++)
		{
			if (Input.touches[i].phase == TouchPhase.Began)
			{
				if (!IsTouchOverUI (Input.touches[i].fingerId) && !swipingTouchIds.Contains (Input.touches[i].fingerId))
					swipingTouchIds.Add (Input.touches[i].fingerId);
			}
			else if (Input.touches[i].phase == TouchPhase.Ended || Input.touches[i].phase == TouchPhase.Canceled)
			{
				if (swipingTouchIds.Contains (Input.touches[i].fingerId))
					swipingTouchIds.Remove (Input.touches[i].fingerId);
			}
		}
	}

	/// <summary>
	/// Any new touch off the UI counts. The mouse counts only when there are no touches, so
	/// touch-emulated mouse events do not double-fire.
	/// </summary>
	bool SwipingTouchStarted ()
	{
		for (int i = 0; i < Input.touchCount; i++)
		{
			if (Input.touches[i].phase == TouchPhase.Began && !IsTouchOverUI (Input.touches[i].fingerId))
				return true;
		}
		if (Input.GetMouseButtonDown (0) && Input.touchCount == 0 && !IsTouchOverUI ())
			return true;
		return false;
	}

	/// <summary>
	/// With touches present only tracked swiping fingers count, so a finger held on a button does
	/// not count as a swipe.
	/// </summary>
	bool SwipingTouchHeld ()
	{
		if (Input.touchCount > 0)
			return swipingTouchIds.Count > 0;
		if (Input.GetMouseButton (0) && !IsTouchOverUI ())
			return true;
		return false;
	}

	/// <summary>
	/// Averages the positions of tracked swiping fingers: two at x 100 and 300 give 200. With no
	/// touches and the pointer off the UI, the mouse position is used; otherwise the result is the
	/// zero vector.
	/// </summary>
	Vector3 AverageSwipingPosition ()
	{
		Vector3 totalPosition = Vector3.zero;
		int positionsCount = 0;
		for (int i = 0; i < Input.touchCount; i++)
		{
			if (swipingTouchIds.Contains (Input.touches[i].fingerId))
			{
				totalPosition += new Vector3 (Input.touches[i].position.x, Input.touches[i].position.y);
				positionsCount++;
			}
		}
		if (Input.touchCount == 0 && !IsTouchOverUI ())
			return Input.mousePosition;
		if (positionsCount > 0)
			return totalPosition / positionsCount;
		return Vector3.zero;
	}

	/// <summary>
	/// Averages the value GetForce gives over touches that are on the UI and not swiping, which are
	/// the fingers pressing on-screen buttons; with none, it returns a neutral 1.
	/// </summary>
	float AverageActionButtonPressure ()
	{
		float totalPressure = 0f;
		int pressuresCount = 0;
		for (int i = 0; i < Input.touchCount; i++)
		{
			if (!swipingTouchIds.Contains (Input.touches[i].fingerId) && IsTouchOverUI (Input.touches[i].fingerId))
			{
				totalPressure += Input.touches[i].GetForce();
				pressuresCount++;
			}
		}
		if (pressuresCount > 0)
			return totalPressure / pressuresCount;
		return 1f;
	}



	/// <summary>
	/// A negative id queries the default pointer (the mouse); otherwise the given finger.
	/// </summary>
	bool IsTouchOverUI (int touchId = -1)
	{
		if (touchId >= 0)
			return EventSystem.current.IsPointerOverGameObject (touchId);
		return EventSystem.current.IsPointerOverGameObject();
	}

	/// <summary>
	/// Reads swipes and keys each unpaused frame and turns them into lane switches and
	/// action-button presses in Play, or track swipes in the main menu.
	/// </summary>
	void HandleInput (float deltaTime)
	{
		UpdateSwipeStates ();
		// When the GUI blocks direct taps, every input flag keeps its previous value.
		if (!GUIController.CanTapDirectly ())
			return;
		// With 5 lanes the step is 0.25 of lane phase.
		float laneStepSize = 1f / (laneCount - 1);
		float flipSign = flipped ? -1 : 1;
		Vector3 swipePosition = AverageSwipingPosition ();
		touchForce = AverageActionButtonPressure ();
		inputDown = SwipingTouchStarted () || Input.anyKeyDown;
		inputHeld = SwipingTouchHeld () || Input.anyKey;
		// Swiped lane changes and arrow keys only act in Play.
		bool swipeOnTouchHalf = GameState.GetCurrentState () == GameStates.Play;

		if (swipeControls)
		{
			// A new touch re-anchors the swipe and arms the one-step first twitch.
			if (SwipingTouchStarted ())
			{
				swipeStart = swipePosition;
				swipePrevious = swipeStart;
				swipeDirection = 0;
				swipeActive = false;
				xUnitsSwiped = 0;
				yUnitsSwiped = 0;
				swipeStartedInLeftHalf = swipeStart.x < Screen.width / 2;
				firstTwitch = true;
				verticalSwipeFactor = 0;
			}
			else if (SwipingTouchHeld ())
			{
				Vector3 swipeOffset = swipePosition - swipeStart;
				
				Vector3 deltaPosition = swipePosition - swipePrevious;

				bool touchIsVertical = false;
				if (touchIsVertical)
				{
					verticalSwipeFactor = swipeOffset.y / Screen.height;
				}

				if (swipeOnTouchHalf)
				{
					float currentSwipeStepSize;
					// Integer division: 1920 / 40 = 48 pixels per step.
					currentSwipeStepSize = Screen.width / xSwipeSteps;
					// The first twitch needs one step of travel; later switches need
					// swipeThreshold steps.
					bool swipeJustExceededThreshold = Mathf.Abs (swipeOffset.x) > currentSwipeStepSize * (firstTwitch ? 1 : swipeThreshold);
					// The lane change must be nearly done: within half a lane step, 0.5 / 4 =
					// 0.125 of lane phase with 5 lanes.
					bool swipeFinished = Mathf.Abs(car.lanePhase-car.lanePhaseTarget) < .5f/(laneCount -1);
					if (swipeJustExceededThreshold && swipeFinished)
					{
						// Moves one lane in the swipe's direction, mirrored when flipped. It then
						// re-anchors at the finger, so one long drag can switch several lanes in
						// sequence.
						SwitchLane(Mathf.Sign(swipeOffset.x) * laneStepSize * flipSign);
						swipeStart.x = swipePosition.x;
						firstTwitch = false;
					}
					else if (Mathf.Abs (deltaPosition.x) < currentSwipeStepSize * .1f && !firstTwitch)
					{
						swipeStart.x = swipePosition.x;
						firstTwitch = true;
					}
				}
				swipePrevious = swipePosition;
			}
			else
				verticalSwipeFactor = 0f;
		}

		// These edge flags are rebuilt every frame and only the keyboard sets them, so a key press
		// lasts one frame.
		leftDown = false;
		rightDown = false;
		upDown = false;
		downDown = false;
		upUp = false;
		downUp = false;

		if (keyboardControls)
		{
			leftDown |= Input.GetKeyDown (KeyCode.LeftArrow);
			rightDown |= Input.GetKeyDown (KeyCode.RightArrow);
			upDown |= Input.GetKeyDown (KeyCode.UpArrow);
			downDown |= Input.GetKeyDown (KeyCode.DownArrow);
			upUp |= Input.GetKeyUp (KeyCode.UpArrow);
			downUp |= Input.GetKeyUp (KeyCode.DownArrow);
		}

		// The first press of any kind starts the game and clears the end flags.
		if (!gameStarted && inputDown)
		{
			gameStarted = true;
			gameOver = false;
			missionAccomplished = false;
		}

		if (swipeOnTouchHalf)
		{

			// Left arrow lowers lane phase and right raises it; flipped tracks swap the two.
			if (leftDown)
				SwitchLane (flipped);
			if (rightDown)
				SwitchLane (!flipped);
			// The action button is the up arrow on normal tracks and the down arrow on flipped
			// ones, for both press and release.
			if (upDown && !flipped) {
                GUIController.instance.TapActionButton(true);
            }
			if (downDown && flipped) {
                GUIController.instance.TapActionButton(true);
            }
			if (upUp && !flipped) {
                GUIController.instance.ReleaseActionButton(true);
            }
			if (downUp && flipped) {
                GUIController.instance.ReleaseActionButton(true);
            }
		}
		else if (GameState.GetCurrentState () == GameStates.MainMenu)
			HandleMenuSwipes ();
	}

	public void HandleTapOnCar ()
	{
		if (GameState.GetCurrentState () == GameStates.Play && pickupManager.lastPickedSpecial)
			pickupManager.EngageLastSpecial ();
	}

	/// <summary>
	/// During Pause a tap acts as the pause button. Otherwise, half a second after the run ended,
	/// the tap closes the run, swaps the music and goes to car selection.
	/// </summary>
	public void HandleTapAfterGameOver ()
	{
		if (GameState.GetCurrentState () == GameStates.Pause)
			GUIController.instance.TapPauseButton ();
		else if (Time.time - steeringOverTimestamp > .5f)
		{
			GameReallyOver ();
			music.Stop ();
			menuMusic.Play ();
			sound.policeChatter.Stop ();
			// An interstitial is attempted only when configured for after-play and no arena
			// teleport happened in this run.
			if (Advertising.instance.usingInterstitials && Advertising.instance.interstitialType == AdType.InterstitialAfterPlay && Game.instance.arenaTeleportCount == 0)
				Advertising.instance.AttemptInterstitial ();
			GameState.GoTo (GameStates.CarSelection);
		}
	}

	/// <summary>
	/// Main-menu track browsing by mouse drag: at most one track change per press, once the drag
	/// exceeds one swipe step and menuSwipeDelay has passed since the press.
	/// </summary>
	void HandleMenuSwipes ()
	{
		if (!GUIController.CanTapDirectly ())
			return;
		if (Input.GetMouseButtonDown (0))
		{
			previousMenuMousePosition = Input.mousePosition;
			menuSwipeAccumulator = 0f;
			menuSwipeOccured = false;
			lastMenuSwipeTime = Time.time;
		}
		if (Input.GetMouseButton (0))
			menuSwipeAccumulator += Input.mousePosition.x - previousMenuMousePosition.x;
		previousMenuMousePosition = Input.mousePosition;
		// Shadows the swipeThreshold field: one swipe step in pixels, integer-divided like in
		// HandleInput.
		float swipeThreshold = Screen.width / xSwipeSteps * 1f;
		if (Mathf.Abs (menuSwipeAccumulator) > swipeThreshold && Time.time > lastMenuSwipeTime + menuSwipeDelay && Input.GetMouseButton (0) && !menuSwipeOccured)
		{
			// A leftward drag (negative sum) moves to the next track and a rightward one to the
			// previous, each only if its menu button is interactable.
			if (menuSwipeAccumulator < 0f)
			{
				if (GUIController.instance.mainMenuNextTrackButton.interactable)
				{
					GUIController.instance.trackSelectionManager.NextTrack ();
					lastMenuSwipeTime = Time.time;
				}
			}
			else
			{
				if (GUIController.instance.mainMenuPrevTrackButton.interactable)
				{
					GUIController.instance.trackSelectionManager.PreviousTrack ();
					lastMenuSwipeTime = Time.time;
				}
			}
			previousMenuMousePosition = Input.mousePosition;
			menuSwipeOccured = true;

		}

	}


	/// <summary>
	/// Callers pass the on-screen direction; flipped tracks invert it.
	/// </summary>
	public void SwitchLaneFlipSensitive (bool increasePhase)
	{
		SwitchLane (flipped ? !increasePhase : increasePhase);
	}

	public void SwitchLane (bool increasePhase)
	{
		// 1 / (laneCount - 1f) stays in floating point; with ints, 1 / 4 would be 0.
		float step = 1 / (laneCount - 1f);
		SwitchLane (increasePhase ? step : -step);
	}

	/// <summary>
	/// Moves the lane target by an offset and keeps it within 0 to 1.
	/// </summary>
	public void SwitchLane (float offset)
	{
		
		float phase = car.lanePhaseTarget;
		phase += offset;
		phase = Mathf.Clamp01 (phase);
		// At an edge the clamp leaves the target unchanged, so there is no screech and
		// previousLanePhaseTarget is kept: 1.0 + 0.25 clamps back to 1.0.
		if (phase != car.lanePhaseTarget)
		{
			car.previousLanePhaseTarget = car.lanePhaseTarget;
			car.lanePhaseTarget = phase;
			sound.Screech ();
		}
	}

	/// <summary>
	/// Snaps the lane target to the nearest real lane, used when a rewind ends between lanes. With
	/// 5 lanes, 0.6 × 4 = 2.4 rounds to 2, giving 0.5.
	/// </summary>
	public void QuantizeLanePhase ()
	{
		float steps = laneCount - 1;
		float newPhase = Mathf.Clamp01 (Mathf.Round (car.lanePhaseTarget * steps) / steps);
		if (newPhase != car.lanePhaseTarget)
		{
			car.previousLanePhaseTarget = car.lanePhaseTarget;
			car.lanePhaseTarget = newPhase;
			sound.Screech ();
		}
	}

	public static float GetAvailableCash ()
	{
		return instance.lerpedCashTarget;
	}

	/// <summary>
	/// XP is the analytics point count plus stored extra XP; it is logged to the leaderboard helper
	/// and written to the GUI text.
	/// </summary>
	public void UpdateXP ()
	{
		xp = AnalyticsHelper.CountPoints () + Persistence.ExtraXP;
		LeaderboardsHelper.LogResult ("xp", xp);
		GUIController gui = GUIController.instance;
		gui.xpText.text = gui.xpTextPrefix + xp + gui.xpTextSuffix;
	}

	/// <summary>
	/// A held special pickup takes priority over the car's own action, which engages only in Normal
	/// mode and with at least the variation's trigger threshold of charge.
	/// </summary>
	public void Boost ()
	{
		if (pickupManager.lastPickedSpecial)
			pickupManager.EngageLastSpecial ();
		else if (BoostAvailable () && actionPhase >= car.variation.actionTriggerThreshold)
		{
			actionEngaged = true;
		}
	}

	/// <summary>
	/// Per-step action logic. It updates the charge, picks the active effect from the car's action
	/// type, then drives speed boost, particles, slow motion and rewinding.
	/// </summary>
	public void BoostUpdate (float deltaTime)
	{
		// Releasing the button ends an engaged action.
		actionEngaged &= actionButtonHeld;
		if (actionEngaged)
			actionPhase -= car.variation.actionConsumptionRate * deltaTime;
		else
			actionPhase += car.variation.actionReplenishRate * deltaTime;
		// An empty charge also ends it; the clamp then keeps actionPhase in 0 to 1.
		if (actionPhase <= 0)
			actionEngaged = false;
		actionPhase = Mathf.Clamp01 (actionPhase);
		var emissionModule = boostParticles.emission;
		emissionModule.enabled = false;

		// Captured before rewinding is recomputed below, so the end of a rewind can be detected at
		// the bottom.
		bool wasRewinding = rewinding;
		rewindingEffective = RewindAllowed ();
		float upperLimit = .075f;
		// Vertical swipe sign is mirrored on flipped tracks; a factor past ±0.075 while the mouse
		// is held selects accelerating or rewinding.
		float usableVerticalSwipeFactor = verticalSwipeFactor * (flipped ? -1 : 1);
		bool gotTapOnEitherSideOfCar = Input.GetMouseButton (0);
		// Boost param booleans initialization
		bool isDecelerating = false;
		bool isAccelerating = gotTapOnEitherSideOfCar && usableVerticalSwipeFactor >= upperLimit;



		bool isLowJumping = false;
		bool isSlowingTime = false;
		bool isRewinding = gotTapOnEitherSideOfCar && usableVerticalSwipeFactor <= -upperLimit;

		// Activate carAction / Boost
		if (car.forcePower || actionButtonHeld)
		{
			// The action type maps to exactly one effect flag, and none applies while paused or
			// during a revive rewind.
			if (!paused && reviveRewindFramesLeft == 0)
			{
				if (car.variation.actionType == CarActionType.Energize)
					isDecelerating = true;
				if (car.variation.actionType == CarActionType.Turbo)
					isAccelerating = true;
				if (car.variation.actionType == CarActionType.SlowMotion)
					isSlowingTime = true;
				if (car.variation.actionType == CarActionType.Rewind)
					isRewinding = true;
			}
		}

		// The UI rewind control forces rewinding regardless of the car's action type.
		if (GUIController.instance.rewindFromUI)
			isRewinding = true;

		// Speed-boost target per effect: accelerating gives 1 + actionPhase (0.6 charge gives
		// 1.6); decelerating gives Clamp(1 - 0.5 × touchForce, 0.5, 0.9), so force 1 gives 0.5;
		// otherwise 1.
		if (isLowJumping)
			car.speedBoostTarget = Mathf.Clamp (1 + Mathf.Max (0, actionPhase) * touchForce, 1.1f, 2.2f);
		else if (isAccelerating)
			car.speedBoostTarget = 1 + Mathf.Max (0, actionPhase) * 1;
		else if (isDecelerating)
			car.speedBoostTarget = Mathf.Clamp (1 - .5f * touchForce, .5f, .9f);
		else
			car.speedBoostTarget = 1;
		// Approaches the target at boostFollowTargetSpeed per second, 4 by default.
		car.speedBoost = Mathf.MoveTowards (car.speedBoost, car.speedBoostTarget, boostFollowTargetSpeed * deltaTime);
		// While accelerating the boost is scaled by pressure and held within 1.1 to 2.9, so even
		// the first step jumps to at least 1.1.
		if (isAccelerating)
			car.speedBoost = Mathf.Clamp (car.speedBoost * touchForce, 1.1f, 2.9f);
		emissionModule.enabled = isAccelerating || isLowJumping;
		var rateMinMaxCurve = emissionModule.rate;
		// Particle rate scales with remaining charge and pressure: 100 × 0.5 × 1 = 50 per second
		// at half charge.
		rateMinMaxCurve.constantMax = boostParticlesRate * Mathf.Max (0, actionPhase * touchForce);
		rateMinMaxCurve.constantMin = rateMinMaxCurve.constantMax;
		// Slow-motion target Clamp(1 - 0.75 × touchForce, 1/16, 0.5); force 1 gives 0.25, which
		// FixedUpdate applies as the time scale.
		if (isSlowingTime)
			car.slowMotionFactorTarget = Mathf.Clamp (1f - .75f * touchForce, 1/16f, .5f);
		else
			car.slowMotionFactorTarget = 1;
		// Halves the remaining gap on each call, independent of deltaTime.
		car.slowMotionFactor = Mathf.Lerp (car.slowMotionFactor, car.slowMotionFactorTarget, .5f);
		// Rewinding is refused while flying a rocket.
		if (isRewinding) {
            rewinding = !IsPlayerFlyingARocket();
		}
		else
			rewinding = false;
		// Revive sets 60 frames; each call here decrements, and rewinding ends on the call that
		// reaches 0, giving 60 rewind steps.
		if (reviveRewindFramesLeft > 0)
		{
			reviveRewindFramesLeft--;
			rewinding = reviveRewindFramesLeft > 0;
		}
		// Leaving a rewind can stop between lanes, so the target is snapped to a lane.
		if (wasRewinding && !rewinding)
			QuantizeLanePhase ();
	}

	public bool BoostAvailable ()
	{
		return gameMode == GameModes.Normal && !gameOver && GameState.GetCurrentState () != GameStates.MainMenu;
	}

	/// <summary>
	/// One forward fixed step. Its order matters: lane and responsible ghost first; then speed,
	/// special-mode time and progress; then pickups and lap handling, recording and ghost replay;
	/// then car pose, camera, overlays and finally the action update.
	/// </summary>
	void GameUpdate (float deltaTime)
	{
		if (canRestart)
			gameStarted = true;
		// strafing is true while the lane phase is more than 0.001 away from its target.
		car.lanePhase = CalculateNewLanePhase (car.lanePhase, car.lanePhaseTarget, deltaTime);
		car.strafing = Mathf.Abs (car.lanePhase - car.lanePhaseTarget) > .001f;
		DetermineResponsibleGameObject ();

		// The timer runs only between the actual start and the end of the run.
		if (gameStarted && gameActuallyStarted && !gameOver && !missionAccomplished)
			gameTime += deltaTime;

		// player speed
		car.previousSpeed = car.actualSpeed;
		// Final speed is the product of base speed, boost, variation multiplier, jump factor, a
		// ghost-proximity factor and a lane factor.
		car.actualSpeed = car.speed;
		car.actualSpeed *= car.speedBoost;
		car.actualSpeed *= car.variation.speedMultiplier;
		car.actualSpeed *= Mathf.Lerp (1, car.jumpSpeed, car.jumpCurve.Evaluate (car.jumpPhase));
		float autoSpeed = car.variation.autoSpeedAmount;
		// With autoSpeedAmount 0.3, a ghost right ahead (front proximity 1) and none behind give 1
		// - 0.3 = 0.7; a ghost right behind alone gives 1.3.
		car.actualSpeed *= 1f - autoSpeed * CalculateFrontProximity () + autoSpeed * CalculateFrontProximity (true);
		// Rocket mode replaces the speed, but the lane factor below still applies.
		if (IsPlayerFlyingARocket ())
			car.actualSpeed = car.specialSpeed;

		// Inner lanes move faster in phase: lane 0 multiplies by 1.7, lane 1 by 1.
		car.actualSpeed *= CalculateLaneToSpeedMultiplier (car.lanePhaseTarget);

		// movement
		float deltaProgress = deltaTime * car.actualSpeed;

		// The special mode ends on the step whose progress covers what remains, then the model
		// switches back and the screen flashes.
		if (specialModeRemaining > deltaProgress)
			specialModeRemaining -= deltaProgress;
		else if (specialModeRemaining > 0)
		{
			specialModeRemaining = 0;
			gameMode = GameModes.Normal;
			car.SwitchFromSpecial ();
			blitz.Flash ();
		}

		if (!gameOver)
		{
			car.courseProgress += deltaTime * car.actualSpeed;
			car.coursePhase = Mathf.Repeat (car.courseProgress, 1f);
			// True once per lap, on the step that crosses phase 0.5 after the actual start and
			// before the run ends.
			bool detectedHalfway = car.previousPhase < .5f && car.coursePhase >= .5f && gameActuallyStarted && !gameOver && !missionAccomplished;
			if (detectedHalfway && gameMode == GameModes.Normal)
			{
				// The current pickup type's enum value sets how many halfway crossings an
				// uncollected pickup may survive. With 2, an available pickup raises misses to 1
				// and then 2, and the next crossing spawns a new one.
				int intendedPickupInterval = (int)pickupManager.GetCurrentPickupType ();
				if (pickupManager.IsPickupAvailable () && pickupManager.misses < intendedPickupInterval)
					pickupManager.misses++;
				else
				{
					pickupManager.SpawnNewPickup ();
				}
			}


			// A wrap in phase means the start line was crossed; it must be read before
			// previousPhase is overwritten.
			car.passedGo = car.previousPhase > car.coursePhase;
			car.previousPhase = car.coursePhase;
		}
		if (car.passedGo)
		{
			// The first crossing after the run-up starts the actual game, and the same step then
			// counts lap 1.
			if (!gameActuallyStarted)
				StartActualGame ();
			if (gameActuallyStarted && !gameOver && !missionAccomplished && !IsPlayerFlyingARocket ())
			{
				// Each counted lap raises the speed and, if no ghost is currently responsible,
				// starts the waiting ghost.
				recordingStarted = gameActuallyStarted;
				if (recordingStarted)
				{
					laps++;
					arenaLaps++;
					UpdateSpeed ();
					if (!responsibleGhost)
						StartNewGhost ();
				}
			}
		}

		// No frames are recorded while ghosts are frozen by a special mode or after the run ends,
		// so replay frames line up with moving steps.
		if (recordingStarted && !AreCopCarsStuck () && !gameOver && !missionAccomplished)
			RecordFrame ();

		cameraShakeTimeLeft = Mathf.Max (0, cameraShakeTimeLeft - deltaTime);

		// Each running, upright ghost advances one frame per step unless it has wait frames to
		// burn. preRewindStartFrameIndex is snapshotted for every ghost.
		if (!AreCopCarsStuck () && !missionAccomplished)
			for (int i = 0; i < ghosts.Count; i++)
			{
				if (ghosts[i].running && !ghosts[i].crashed && !ghosts[i].turnedOver)
				{
					if (ghosts[i].shouldWait > 0)
						ghosts[i].shouldWait--;
					else
						ghosts[i].frameIndex++;
					MoveGhost (ghosts[i]);
				}
				ghosts[i].preRewindStartFrameIndex = ghosts[i].frameIndex;
			}
		// After the mission is won, ghosts are re-posed at their current frame with their phase
		// offset and no longer advance.
		if (missionAccomplished)
			for (int i = 0; i < ghosts.Count; i++)
				MoveGhost (ghosts[i], phaseOffset: ghosts[i].phaseOffset);

		if (!gameOver)
		{
			// In rocket mode the special body rides the ring instead of the car's rigidbody.
			if (IsPlayerFlyingARocket ())
				MoveBody (car.specialBody, car.lanePhase, car.coursePhase);
			else
				MoveBody (car.rb, car.lanePhase, car.coursePhase);
			// Turn target is 200 degrees per unit of lane gap, scaled by life: a 0.25 gap at full
			// life gives 50; at zero life the factor is 0.1.
			car.turningRotationTarget = (car.lanePhaseTarget - car.lanePhase) * 200 * CalculateLifeToGlobalSpeedMultiplier ();
			// Turning speed is 120 degrees per second, four times faster when reversing direction.
			float response = car.turningRotation * car.turningRotationTarget < 0 ? 4 : 1;
			car.turningRotation = Mathf.MoveTowards (car.turningRotation, car.turningRotationTarget, 120 * deltaTime * response);
			// The jump completes over jumpDuration seconds and then holds at 1.
			car.jumpPhase = Mathf.Clamp01 (car.jumpPhase + deltaTime / car.jumpDuration);
			// Hover rises toward 1 over hoverAscendTime while engaged and falls toward 0 over
			// hoverDescendTime otherwise.
			if (car.actionType == CarActionType.Hover)
				car.hoverPhase = Mathf.MoveTowards (car.hoverPhase, actionEngaged ? 1 : 0, deltaTime / (actionEngaged ? car.hoverAscendTime : car.hoverDescendTime));
			else
				car.hoverPhase = 0f;
			// The car's y is forced to 0 every step; jump and hover phases are not applied here.
			Vector3 carPosition = car.transform.position;
			carPosition.y = 0;
			car.transform.position = carPosition;
		}
		// Spinner scale and height follow factor = 1 - remaining / 0.25, raised to the fourth
		// power. With 0.125 left: 0.5⁴ = 0.0625, so scale 0.9375 and height 0.25; with nothing
		// left it is hidden at height 4.
		float specialModeDuration = 0.25f;
		float factor = Mathf.Max (0, 1 - specialModeRemaining / specialModeDuration);
		float specialScaleFactor = Mathf.Pow (factor, 4);
		float specialSpinnerHeight = 4;
		car.specialSpinner.localScale = (1 - specialScaleFactor) * Vector3.one;
		Vector3 specialSpinnerLocalPosition = car.specialSpinner.localPosition;
		specialSpinnerLocalPosition.y = specialSpinnerHeight * specialScaleFactor;
		car.specialSpinner.localPosition = specialSpinnerLocalPosition;
		car.specialSpinner.RotateAround (car.specialSpinner.forward, 5 * deltaTime);
		// The camera reads car.transform's yaw here, before this step's turningRotation is added
		// by the Rotate below.
		CameraUpdate (deltaTime);
		if (!gameOver)
		{
			if (!IsPlayerFlyingARocket ())
				car.transform.Rotate (0f, car.turningRotation, 0f);
			else
				car.specialModel.transform.Rotate (0f, car.turningRotation, 0f);
		}
		if (Time.frameCount > 1) // this prevents blinding the player on the first frame
		{
			// Life blinds ease toward the state's target size: fast while playing (6) and slow
			// after game over (0.5), plus a minimum linear rate.
			Vector3 targetScale = new Vector3 (1f, GameState.GetBlindSize (), 1f);
			float blindApproachSpeed = gameOver ? .5f : 6f;
			for (int i = 0; i < lifeBlinds.Length; i++)
				lifeBlinds[i].transform.localScale = Vector3.MoveTowards (
					Vector3.Lerp (lifeBlinds[i].transform.localScale, targetScale, deltaTime * blindApproachSpeed),
					targetScale, deltaTime * .1f * GameState.GetBlindChangeSpeedMultiplier ());
		}
		// Swipe guides show only in Play with swipe controls, and only until StartActualGame
		// clears shouldShowGuides.
		for (int i = 0; i < guides.Length; i++)
			guides[i].SetActive (shouldShowGuides && GameState.GetCurrentState () == GameStates.Play && swipeControls);

		if (!gameOver)
			car.life = Mathf.MoveTowards (car.life, 1f, deltaTime / car.lifeRegainTime);
		if (!AreCopCarsStuck ())
		{
			// The hole shows while the newest ghost is still growing. Its depth opens fast and
			// closes near full size: scale 0.2 gives min(0.5, 1) = 0.5, and 0.95 gives min(1,
			// 0.45) = 0.45.
			holeInTheGround.SetActive (newGhost && newGhost.scaleFactor < 1);
			if (newGhost)
			{
				Vector3 holeZScale = holeInTheGround.transform.localScale;
				holeZScale.z = Mathf.Clamp01 (newGhost.scaleFactor * 2.5f);
				holeZScale.z = Mathf.Min (holeZScale.z, Mathf.Clamp01 ((1 - newGhost.scaleFactor) * 9f));
				holeInTheGround.transform.localScale = holeZScale;
			}
		}
		if (policeWarningBump)
		{
			// The warning bump appears after the first spawn and grows from a flat (1, 0, 1) scale
			// to one at 4 units per second.
			policeWarningBump.gameObject.SetActive (ghostsSpawned > 0);
			if (policeWarningBump.gameObject.activeSelf)
				policeWarningBump.localScale = Vector3.MoveTowards (policeWarningBump.localScale, Vector3.one, deltaTime * 4);
			else
				policeWarningBump.localScale = Vector3.right + Vector3.forward;
		}
		sound.policeChatter.transform.position = responsibleGhost ? responsibleGhost.transform.position : car.transform.position;
		if (newGhost)
			newGhost.rb.isKinematic = !newGhost.running && !newGhost.crashed;

		if (!gameOver)
		{
			// Boost is requested only on steps where the action was not already engaged;
			// BoostUpdate then updates charge and effects.
			if (actionButtonHeld && !actionAlreadyEngaged)
				Boost ();

			actionAlreadyEngaged = actionEngaged;
			BoostUpdate (deltaTime);
		}
	}

	/// <summary>
	/// Rewinding needs the actual start and more than one full lap of progress, which keeps the
	/// run-up frames out of reach.
	/// </summary>
	bool RewindAllowed ()
	{
		return gameActuallyStarted && car.courseProgress > 1f;
	}

	/// <summary>
	/// One rewind step: it drops the newest recorded frame, restores the car from the frame now
	/// last, and steps every ghost back one frame.
	/// </summary>
	void GameRewind (float deltaTime)
	{
		// Finds the running ghost with the lowest frame index before the step back; a minimum of 0
		// is treated as not yet set.
		int minFrameIndex = 0;
		int earliestGhostIndex = -1;
		for (int i = 0; i < ghosts.Count; i++)
			if (ghosts[i].running)
			{
				if (ghosts[i].frameIndex < minFrameIndex || minFrameIndex == 0)
				{
					minFrameIndex = ghosts[i].frameIndex;
					earliestGhostIndex = i;
				}
			}
		// Each step needs two frames: one to remove and one to restore from.
		if (RewindAllowed ())
		{
			recording.RemoveAt (recording.Count - 1);
			GhostFrame frameNow = recording[recording.Count - 1];

			car.courseProgress = frameNow.progress;
			car.coursePhase = frameNow.phase;
			car.previousPhase = car.coursePhase;
			car.lanePhaseTarget = frameNow.lane;
			car.lanePhase = frameNow.lane;
			MoveBody (car.rb, car.lanePhase, car.coursePhase);
			// MoveGhost clamps indexes, so ghosts cannot step below frame 0.
			for (int i = 0; i < ghosts.Count; i++)
			{
				ghosts[i].frameIndex--;
				MoveGhost (ghosts[i]);
			}
		}
		else
			actionButtonHeld = false;

		// Checked against the index before this step's decrement: a ghost found at frame 8 is
		// stepped to 7 and then removed with a poof.
		if (minFrameIndex == 8)
			KillGhost (earliestGhostIndex);

		// BoostUpdate still runs, so releasing the button (or the refusal above) ends the rewind
		// on this step.
		BoostUpdate (deltaTime);
		CameraUpdate (deltaTime);
	}

	/// <summary>
	/// Places the camera rig. Yaw depends on the state, pitch on lane and boost, horizontal offset
	/// on the state, and zoom on whether play is on.
	/// </summary>
	void CameraUpdate (float deltaTime)
	{
		float dir = flipped ? 180 : 0;
		float rollDir = flipped ? -1 : 1;
		GameStates gameState = GameState.GetCurrentState ();
		bool mainMenu = gameState == GameStates.MainMenu;
		bool spinTheWheel = gameState == GameStates.SpinTheWheel;
		// Uses the mouse and real frame time even when called from fixed steps.
		if (Input.GetMouseButtonDown (0))
			cameraRotateBySwipeFactor = 0;
		else if (Input.GetMouseButton (0))
			cameraRotateBySwipeFactor = WheelCarSelector.instance.swipeSpeed;
		else
			cameraRotateBySwipeFactor = Mathf.MoveTowardsAngle (cameraRotateBySwipeFactor, 0, 60 * Time.deltaTime);
		Vector3 camLocalEulers = cam.transform.parent.localEulerAngles;
		// Yaw by state: the menu leaves it alone; the wheel screen follows the wheel's roll; game
		// over orbits at 10 degrees per second minus the swipe factor; the run-up eases to the
		// start angle; otherwise it follows the car or rocket model.
		if (mainMenu)
		{
		}
		else if (spinTheWheel)
			camLocalEulers.y = GachaManager.instance.wheel.transform.localEulerAngles.z;
		else if (gameOver)
			camLocalEulers.y -= deltaTime * 10 - cameraRotateBySwipeFactor;
		else if (car.courseProgress < 1f)
			camLocalEulers.y = Mathf.LerpAngle (camLocalEulers.y, dir + rollDir * cameraStartAngle - vehicleAngleOffset, deltaTime * 4f);
		else if (IsPlayerFlyingARocket ())
		{
			camLocalEulers.y = car.specialModel.transform.eulerAngles.y + rollDir * cameraStartAngle + dir;
		}
		else
		{
			camLocalEulers.y = car.transform.eulerAngles.y + rollDir * cameraStartAngle + dir;
		}
		// Pitch eases from 320 toward 290 as lane phase and boost rise: lane 0.5 and boost 1 give
		// 0.5 × 0.75 + 0.5 × 0.25 = 0.5, so a pitch of 305, approached at 40 degrees per second.
		float speedingFactor = Mathf.Lerp (car.lanePhase, car.speedBoost / 2, .25f);
		float pitch = Mathf.Lerp (320, 290, speedingFactor);
		if (mainMenu || spinTheWheel)
			pitch = 290;
		camLocalEulers.x = Mathf.MoveTowardsAngle (camLocalEulers.x, pitch, 40 * deltaTime);
		cam.transform.parent.localEulerAngles = camLocalEulers;
		Vector3 camLocalPosition = cam.transform.localPosition;
		float camHorizontalOffset = camLocalPosition.x;
		float baseHorizontalOffset = Mathf.Lerp (2, 5, car.lanePhase);
		baseHorizontalOffset += cameraLaneOffset;
		// Horizontal offset by state: 0 in menu and wheel, 1.75 in selection and review screens,
		// and 6 to the flip side otherwise, covering an eighth of the gap per call.
		if (gameState == GameStates.MainMenu || gameState == GameStates.SpinTheWheel)
		{
			baseHorizontalOffset = 0;
		}
		else if (gameState == GameStates.CarSelection || gameState == GameStates.ObjectiveReview || gameState == GameStates.Advance || gameState == GameStates.Retry)
			baseHorizontalOffset = 1.75f;
		else
		{
			baseHorizontalOffset = 6 * rollDir;
		}
		camHorizontalOffset = Mathf.Lerp (camHorizontalOffset, baseHorizontalOffset, .125f);
		camLocalPosition.x = camHorizontalOffset;
		cam.transform.localPosition = camLocalPosition;
		// Play zooms to 1; other states to Lerp(1, 2, blindScale), at 0.3 per second.
		camZoomTarget = blindScale;
		if (GameState.GetCurrentState () == GameStates.Play)
			camZoomTarget = 0f;
		camZoomTarget = Mathf.Lerp (1, 2f, camZoomTarget);
		camZoom.multiplier = Mathf.MoveTowards (camZoom.multiplier, camZoomTarget, .3f * deltaTime);
	}

	/// <summary>
	/// Appends the car's current state as one replay frame.
	/// </summary>
	void RecordFrame ()
	{
		GhostFrame frame;
		frame.timestamp = gameTime;
		frame.lane = car.lanePhase;
		frame.progress = car.courseProgress;
		frame.phase = car.coursePhase;
		frame.turningRotation = car.turningRotation;
		frame.height = 0; // actual height is zero
		frame.speedBoost = car.speedBoost;
		recording.Add (frame);
		if (recording.Count == 1)
			firstFrame = frame;
	}

	public void StartNewGhost ()
	{
		if (ghosts.Count > 0)
			StartGhost (newGhost);
	}

	/// <summary>
	/// If the start gate is closed after the actual start, this call only opens it. Otherwise the
	/// ghost is activated at frame 0 and replays the recording from its beginning. Nothing starts
	/// during a rewind or after game over.
	/// </summary>
	void StartGhost (Ghost ghost)
	{
		if (gameOver)
			return;
		if (!okToStartGhost && gameActuallyStarted)
			okToStartGhost = true;
		else if (gameActuallyStarted && ghost && !rewinding)
		{
			ghost.gameObject.SetActive (true);
			// Offset that aligns the ghost's clock with the first recorded frame's timestamp.
			ghost.timeOffset = -gameTime + firstFrame.timestamp;
			ghost.running = true;
			ghost.crashed = false;
			ghost.frameIndex = 0;
			ghost.previousPhase = 0;
			preparingGhost = null;
			sound.startGhost.Play ();
		}
	}

	/// <summary>
	/// Creates a new ghost from the pool at the recorded spawn frame's lane, parked at phase 0 and
	/// raised by dropHeight, with scale 0. A closed spawn gate instead alerts the current ghost,
	/// spawns a pickup and reopens the gate.
	/// </summary>
	public void SpawnGhost (Ghost spawner = null)
	{
		if (gameOver)
			return;
		if (!okToSpawnGhost)
		{
			if (newGhost)
				newGhost.alert = true;
			pickupManager.SpawnNewPickup ();
			okToSpawnGhost = true;
		}
		else if (!preparingGhost)
		{
			// Only one ghost may be waiting to start at a time.
			ghostsSpawned++;
			GhostFrame frame = new GhostFrame();
			// With an empty recording the default frame is used, putting the ghost at lane 0 and
			// progress 0.
			if (recording.Count > 0)
				frame = recording[spawnFrameIndex];
			newGhost = TrashMan.spawn (ghostPrefab.gameObject, Vector3.zero, default (Quaternion)).GetComponent<Ghost> ();
			newGhost.running = false;
			newGhost.crashed = false;
			newGhost.alert = false;
			newGhost.laneTarget = frame.lane;
			newGhost.lane = newGhost.laneTarget;
			newGhost.gameObject.SetActive (true);
			newGhost.name = "Ghost #" + ghostsSpawned;
			newGhost.game = this;
			newGhost.scaleFactor = 0;
			newGhost.progress = frame.progress;
			newGhost.passedGo = false;
			newGhost.lapSpawned = laps;
			newGhost.fadingOut = false;
			newGhost.fadeOutPhase = 1f;
			MoveBody (newGhost.rb, newGhost.laneTarget, 0f, 1f);
			newGhost.transform.position += dropHeight * Vector3.up;
			newGhost.nextLaneSwitchFrameIndex = CalculateNextLaneSwitchFrameIndex ();
			newGhost.vulnerable = false;
			newGhost.shouldWait = 0;
			newGhost.phaseOffset = 0;
			ghosts.Add (newGhost);
			preparingGhost = newGhost;
			// Any other ghost that is neither running nor crashed is returned to the pool here.
			CleanUpOldStaticGhosts ();
			sound.spawnGhost.Play ();
		}
	}

	/// <summary>
	/// Removal shifts later indexes down, so callers must not reuse an index after this.
	/// </summary>
	void KillGhost (int index)
	{
		PlayPoofEffect (ghosts[index].transform.position);
		RemoveGhost (index);
	}

	/// <summary>
	/// Returns the ghost to the pool and then drops it from the list.
	/// </summary>
	void RemoveGhost (int index)
	{
		TrashMan.despawn (ghosts[index].gameObject);
		ghosts.RemoveAt (index);
	}

	/// <summary>
	/// Removes idle ghosts other than the one being prepared.
	/// </summary>
	void CleanUpOldStaticGhosts ()
	{

		// The index advances only when nothing was removed, because RemoveAt shifts the next ghost
		// into this slot.
		int index = 0;
		while (index < ghosts.Count)
		{
			Ghost ghost = ghosts[index];
			if (!ghost.running && !ghost.crashed && ghost != preparingGhost)
				RemoveGhost (index);
			else
				index++;
		}
	}



	/// <summary>
	/// Places a body on the ring by polar coordinates: angle from phase plus vehicleAngleOffset,
	/// radius from lane. Transform and rigidbody are set directly.
	/// </summary>
	void MoveBody (Rigidbody body, float lane, float phase, float lerpFactor = BODY_LERP_FACTOR, float height = -1)
	{
		// Phase 0, a 180° offset and lane 0.5 give radius 8 and angle 3π, so x = -8 and z ≈ 0.
		float angle = phase * Mathf.PI * 2 + vehicleAngleOffset * Mathf.Deg2Rad + Mathf.PI * 2;
		float radius = GetLaneRadius (lane);
		Vector3 moveTarget = body.transform.position;
		moveTarget.x = radius * Mathf.Cos (angle);
		moveTarget.z = radius * Mathf.Sin (angle);
		// The default height -1 keeps the current y; any value from -1 up, such as 0, overrides
		// it.
		if (height > -1)
			moveTarget.y = height;

		body.transform.position = moveTarget;
		body.position = moveTarget;
		Vector3 eulerTarget = Vector3.zero;
		// Yaw is the negated polar angle, so the body faces along the circle; e.g. phase 0.25 with
		// a 180° offset gives angle = 3π/2 + 2π and a yaw of -630°.
		eulerTarget.y = -angle * Mathf.Rad2Deg;
		body.rotation = Quaternion.Euler (eulerTarget);
		body.transform.eulerAngles = eulerTarget;
	}

	/// <summary>
	/// Poses a ghost from the recording. Running ghosts take their frame's lane target, phase,
	/// turning and height; idle ones are parked at the start lane.
	/// </summary>
	void MoveGhost (Ghost ghost, int frameIndex = -1, float phaseOffset = 0)
	{
		if (frameIndex >= 0)
			ghost.frameIndex = frameIndex;
		// Clamping keeps rewinds and over-advanced ghosts inside the recording; it requires a
		// non-empty recording.
		ghost.frameIndex = Mathf.Clamp (ghost.frameIndex, 0, recording.Count - 1);
		
		// The body is placed using ghost.lane, while only laneTarget is taken from the frame here.
		if (ghost.running)
		{
			GhostFrame frame = recording[ghost.frameIndex];
			ghost.laneTarget = frame.lane;
			ghost.passedGo = ghost.previousPhase > frame.phase;
			ghost.previousPhase = frame.phase;
			ghost.currentFrame = frame;
			MoveBody (ghost.rb, ghost.lane, frame.phase + phaseOffset, 1f, frame.height);
			ghost.transform.Rotate (0f, frame.turningRotation, 0f);
			ghost.progress = frame.progress;
			Vector3 ghostPosition = ghost.rb.position;
			ghostPosition.y = frame.height;
			ghost.rb.MovePosition (ghostPosition);
		}
		else
		{
			ghost.progress = 0;
			ghost.lane = startLanePhase;
			ghost.laneTarget = ghost.lane;
			ghost.previousPhase = ghost.laneTarget;
			MoveBody (ghost.rb, startLanePhase, 0f, 1f);
		}
		// When the responsible ghost crosses the start line, the waiting ghost is launched.
		if (ghost.passedGo && ghost == responsibleGhost && !gameOver)
			StartNewGhost ();
	}

	/// <summary>
	/// Applied once per counted lap: 0.1 × 1.05 + 0.002 gives 0.107.
	/// </summary>
	void UpdateSpeed ()
	{
		car.speed = (car.speed * car.speedMultiply) + car.speedAdd;
	}

	/// <summary>
	/// Spending is receiving a negative amount.
	/// </summary>
	public void SpendCash (int amount, bool atLastTapPosition = false, bool atScreenPosition = false, Vector3 screenPosition = default (Vector3))
	{
		ReceiveCash (-amount, atLastTapPosition, atScreenPosition, screenPosition);
	}

	/// <summary>
	/// Stash and score take the signed amount. Earned counters add only the positive part and spent
	/// counters only the negative part: receiving 30 adds 30 earned, and spending 20 adds -20
	/// spent.
	/// </summary>
	public void ReceiveCash (int amount, bool atLastTapPosition = false, bool atScreenPosition = false, Vector3 screenPosition = default (Vector3))
	{
		Persistence.StashedCash += amount;
		score += amount;
		// Cash objectives advance only in Play and only on gains.
		if (GameState.GetCurrentState () == GameStates.Play && MissionFlowManager.instance.currentObjective && MissionFlowManager.instance.currentObjective.type == MissionFlowObjectiveType.CashObtained)
			MissionFlowManager.instance.currentObjective.currentProgress += Mathf.Max (0, amount);
		arenaEarnedAmount += Mathf.Max (0, amount);
		Persistence.CashEarnedAtThisLevel += Mathf.Max (0, amount);
		arenaSpentAmount += Mathf.Min (amount, 0);
		Persistence.CashSpentAtThisLevel += Mathf.Min (amount, 0);
		GUIController.instance.moneyTicker.Tick (amount, atLastTapPosition, atScreenPosition, screenPosition);
	}

	/// <summary>
	/// A fatal hit after the first lap ends the run. During the run-up, it reverts the objective
	/// and restarts instead. Invincibility and revive rewinds ignore it.
	/// </summary>
	public void BadCrash ()
	{
		if (invincible)
			return;
		if (reviveRewindFramesLeft > 0)
			return;
		if (car.courseProgress > 1f)
			GameOver ();
		else
		{
			if (MissionFlowManager.instance.currentObjective)
				MissionFlowManager.instance.currentObjective.Revert ();
			// Restart zeroes preGameCrashes, so the incremented count is taken first and restored
			// after.
			int newPreGameCrashes = preGameCrashes + 1;
			Restart (true, true);
			preGameCrashes = newPreGameCrashes;
			crashSound.Play ();
		}
	}

	/// <summary>
	/// Kills the car and resets action state on every call. The effects block runs only on the
	/// first call while the game is not yet over.
	/// </summary>
	public void GameOver ()
	{
		if (invincible)
			return;
		car.life = 0;
		cameraShakeTimeLeft = 1;
		WheelCarSelector.instance.selectedCar.rented = false;
		rewinding = false;
		rewindBudget = 0;
		actionButtonHeld = false;
		actionEngaged = false;
		if (!gameOver)
		{

			// Each ghost's running state and frame are saved so Revive can put them back.
			for (int i = 0; i < ghosts.Count; i++)
			{
				ghosts[i].gameOverWasRunning = ghosts[i].running;
				ghosts[i].gameOverFrameIndex = ghosts[i].frameIndex;
			}
			gameOver = true;
			blitz.Flash ();
			PlayExplosionEffect (car.transform.position);
			sound.policeChatter.Stop ();
			crashSound.Play ();
			sound.helicopter.Play ();
			car.rb.isKinematic = false;
			ReportScore (score);
			// Taps can close the run after one second.
			Invoke (nameof(AllowRestart), 1f);
			GameState.GoTo (GameStates.GameOver);
			steeringOverTimestamp = Time.time;
			MissionFlowManager.instance.firstCrash = true;
			Advertising.instance.InitShouldAllowContinue ();
		}
	}

	/// <summary>
	/// Closes a finished run: wrecks the car, keeps or resets mission progress, adds totals to
	/// stored stats, logs analytics and clears the per-run continue and exit counts.
	/// </summary>
	public void GameReallyOver ()
	{
		car.PowerOff ();
		car.Wreck ();
		WheelCarSelector.instance.selectedCar.temporarilyUnlocked = false;
		string playType = AnalyticsHelper.GetPlayType ();
		// With rememberProgress, the current objective continues; otherwise the mission restarts
		// for the current track.
		if (MissionFlowManager.instance.rememberProgress)
		{
			if (MissionFlowManager.instance.currentObjective)
				MissionFlowManager.instance.currentObjective.Continue ();
		}
		else
			MissionFlowManager.instance.Init (trackIndex);
		crashesInMission++;
		Persistence.GameEndCount++;
		Persistence.TotalKillCount += ghostsBusted;
		Persistence.TotalPlayTime += ScoreDisplay.seconds;
		playTimeInArena += ScoreDisplay.seconds;
		HighscoreHelper.instance.SubmitLocalHighscores ();
		LeaderboardsHelper.LogFinalResults ();
		UpdateXP ();
		AnalyticsHelper.LogPlayEnd ();
		AnalyticsHelper._LogGameOver ();
		AnalyticsHelper.LogGameEnd (preGameCrashes, exitCount, continueCount, playType, laps);
		continueCount = 0;
		exitCount = 0;
	}

	/// <summary>
	/// Allowed only after game over. It restores the ghosts saved by GameOver and returns to Play.
	/// Then it forces rewinding for reviveRewindLength steps, which BoostUpdate counts down.
	/// </summary>
	public void Revive ()
	{
		if (!gameOver)
			return;
		StopAllCoroutines ();
		Advertising.instance.continuesInARow++;
		reviveRewindFramesLeft = reviveRewindLength;
		gameOver = false;
		car.life = 1f;
		for (int i = 0; i < ghosts.Count; i++)
		{
			ghosts[i].crashed = false;
			ghosts[i].running = ghosts[i].gameOverWasRunning;
			ghosts[i].frameIndex = ghosts[i].gameOverFrameIndex;
			ghosts[i].rb.isKinematic = true;
		}
		GameState.GoTo (GameStates.Play);
		rewinding = true;
		sound.helicopter.Stop ();
		sound.reviveRewind.Play ();
	}

	/// <summary>
	/// Ghosts stop advancing while missionAccomplished is set, and taps can leave after one second.
	/// </summary>
	public void GameWon ()
	{
		missionAccomplished = true;
		GameState.GoTo (GameStates.GameWon);
		steeringOverTimestamp = Time.time;
		Invoke (nameof(AllowRestart), 1f);
	}

	public void AllowRestart ()
	{
		canRestart = true;
	}

	/// <summary>
	/// Begins a run on the stored track. firstTime also resets score, laps, timer, speed and
	/// sounds; otherwise, if the track changes, scores are submitted and the next track is chosen.
	/// Both paths rebuild the car pose and reseed the recording.
	/// </summary>
	public void Restart (bool firstTime = true, bool sameTrack = true)
	{
		// Cancels a pending AllowRestart from the previous run.
		CancelInvoke ();
		car.gameObject.SetActive (true);

		lvl = Persistence.LVL;
		pickupManager.Init ();
		preGameCrashes = 0;
		arenaLaps = 0;
		arenaEarnedAmount = 0;
		arenaSpentAmount = 0;
		ghostsSpawned = 0;
		spawnFrameIndex = 0;
		ghostsBusted = 0;
		car.consecutiveKillCount = 0;
		car.consecutiveBumpCount = 0;
		okToSpawnGhost = true;
		okToStartGhost = true;
		preparingGhost = null;
		rewinding = false;
		rewindBudget = 0;
		reviveRewindFramesLeft = 0;
		cam.orthographicSize = minZoom;
		// A first start resets score, laps, timer and speed, and keeps the car powered off until
		// the run-up ends.
		if (firstTime)
		{
			score = 0;
			laps = 0;
			gameTime = 0f;
			scoreDisplay.SetTimerText (forceUpdate: true);
			car.speed = car.speedInit;
			car.lanePhaseTarget = 0.5f;
			car.lanePhase = car.lanePhaseTarget;
			gameActuallyStarted = false;
			pickupManager.lastPickedSpecial = null;
			actionButtonHeld = false;
			gameMode = GameModes.Normal;
			blitz.Flash ();
			gameStarted = false;
			menuMusic.Stop ();
			sound.policeChatter.Stop ();
			sound.helicopter.Stop ();
			sound.recordNoise.Play ();
			sound.engineStart.Play ();
		}
		else
		{
			// A track change submits the old track's results before switching.
			if (!sameTrack)
			{
				HighscoreHelper.instance.SubmitLocalHighscores ();
				LeaderboardsHelper.LogFinalResults ();
			}
			car.lanePhaseTarget = 0.5f;
			car.lanePhase = car.lanePhaseTarget;
			car.courseProgress = 0f;
			car.courseProgress = startingPhase;
			gameActuallyStarted = false;
			if (!sameTrack)
				NextTrack ();

		}
		// Progress and phase both start at startingPhase, and previousPhase matches, so the first
		// step does not read as a start-line crossing.
		car.courseProgress = startingPhase;
		car.ceiledProgressBeforeFirstPickup = 0;
		car.coursePhase = car.courseProgress;
		car.previousPhase = car.coursePhase;
		car.turningRotationTarget = 0;
		car.turningRotation = 0;
		car.transform.position = Vector3.zero;
		car.rb.position = Vector3.zero;
		car.rb.velocity = Vector3.zero;
		car.rb.angularVelocity = Vector3.zero;
		car.rb.rotation = Quaternion.identity;
		// Height 0 puts the car on the ground.
		MoveBody (car.rb, car.lanePhase, car.coursePhase, 1f, 0);
		car.transform.rotation = Quaternion.identity;
		car.rb.rotation = Quaternion.identity;

		for (int i = 0; i < lifeBlinds.Length; i++)
			lifeBlinds[i].transform.localScale = Vector3.one;
		canRestart = false;
		gameOver = false;
		missionAccomplished = false;
		car.life = 1;
		car.jumpPhase = 1f;
		boostRemaining = 0;
		car.speedBoostTarget = 1f;
		car.speedBoost = car.speedBoostTarget;
		car.slowMotionFactorTarget = 1;
		car.slowMotionFactor = car.slowMotionFactorTarget;
		GameState.GoTo (GameStates.Play);
		Persistence.GameCount++;
		arenaTeleportCount = 0;
		speedChangeCount++;
		Advertising.instance.continuesInARow = 0;
		Advertising.instance.adsWatchedInARow = 0;
		objectivesAchievedInPlay = 0;
		
		// The stored track index wins here, so a NextTrack call above applies only because it also
		// stores its index.
		SetCurrentTrack (Persistence.CurrentTrackIndex);
		if (trackIndex >= 0 && trackIndex < tracks.Length)
			tracks[trackIndex].Init ();
		// Ghosts and items go back to the pool before the lists are cleared.
		foreach (Ghost ghost in ghosts)
			TrashMan.despawn (ghost.gameObject);
		ghosts.Clear ();
		foreach (GameObject x in items)
			TrashMan.despawn (x);
		items.Clear ();
		// The recording is reseeded before SpawnGhost, which reads recording[spawnFrameIndex]; the
		// spawn gate was opened above, so this call spawns.
		recording.Clear ();
		AddFirstFrame ();
		AddFakeLapToRecording ();
		recordingStarted = true;
		SpawnGhost ();
		MissionFlowManager.instance.Init (trackIndex);
		car.PowerOff ();
		waitingForObjectiveReview = true;
		AnalyticsHelper.LogPlayStart ();
	}

	/// <summary>
	/// Wraps around: with 4 tracks, index 3 moves to 0. The new track is marked unlocked in
	/// storage.
	/// </summary>
	public void NextTrack ()
	{
		SetCurrentTrack ((trackIndex + 1) % tracks.Length);
		Persistence.UnlockThing (Persistence.CurrentTrackID, 0, true, true);
		UpdateAtmosphere ();
	}

	/// <summary>
	/// Selects the first track with a matching id; an unknown id changes nothing.
	/// </summary>
	public void SetCurrentTrack (string trackID)
	{
		for (int i = 0; i < tracks.Length; i++)
			if (trackID == tracks[i].trackID)
			{
				SetCurrentTrack (i);
				break;
			}
	}

	/// <summary>
	/// Activates only the chosen track and stores its index. The index must be within the tracks
	/// array.
	/// </summary>
	public void SetCurrentTrack (int index)
	{
		trackIndex = index;
		for (int i = 0; i < tracks.Length; i++)
			tracks[i].gameObject.SetActive (i == index);
		tracks[index].Init ();
		// Bool inequality acts as XOR: an unflipped track becomes flipped once every track is
		// unlocked.
		flipped = tracks[index].flipped != allTracksUnlocked;
		Persistence.CurrentTrackIndex = index;
	}

	/// <summary>
	/// A positive score of 250 gives "250 $".
	/// </summary>
	public string GetScoreString ()
	{
		if (score <= 0)
			return gameName;
		else
		{
			return score + " $";
		}
	}



	/// <summary>
	/// Only raises the high score, storing it when beaten.
	/// </summary>
	void ReportScore (int newScore, bool leaderboardToo = true)
	{
		if (newScore > highscore)
		{
			highscore = newScore;
			Persistence.HighScore = highscore;
		}
	}

	/// <summary>
	/// Called on the first start-line crossing after the run-up.
	/// </summary>
	public void StartActualGame ()
	{

		gameActuallyStarted = true;
		// Progress just past 0 rounds up to 1.
		car.ceiledProgressBeforeFirstPickup = Mathf.Ceil (car.courseProgress);
		sound.recordNoise.Stop ();
		if (!music.isPlaying && GUIController.instance.musicToggle.isOn)
		{
			music.Play ();
		}
		if (!sound.policeChatter.isPlaying)
		{
			sound.policeChatter.Play ();
			// The chatter loop starts at a random point of its clip.
			sound.policeChatter.time = UnityEngine.Random.value * sound.policeChatter.clip.length;
		}
		shouldShowGuides = false;
	}

	/// <summary>
	/// Fits fog to the screen shape and the track.
	/// </summary>
	public void UpdateAtmosphere ()
	{
		float ratio = (float) Screen.width / Screen.height;
		// Landscape 1920×1080 gives 1.778 / 1.333 = 1.333, bringing fog closer; portrait gives
		// 0.5625 × 1.333 = 0.75, pushing it away.
		if (Screen.width > Screen.height)
			ratio /= fogRatio;
		else
			ratio *= fogRatio;
		ratio *= tracks[trackIndex].fogMultiplier;
		// Distances divide by the ratio and density multiplies by it, always starting from the
		// values captured in Start.
		RenderSettings.fogStartDistance = initialFogStartDistance / ratio;
		RenderSettings.fogEndDistance = initialFogEndDistance / ratio;
		RenderSettings.fogDensity = initialFogDensity * ratio;
		RenderSettings.fogColor = tracks[trackIndex].fogColor;
		cam.backgroundColor = tracks[trackIndex].skyColor;
	}

	/// <summary>
	/// These three special modes freeze ghost replay and recording; the vulnerability check below
	/// returns true for the same three.
	/// </summary>
	public bool AreCopCarsStuck ()
	{
		return gameMode == GameModes.RocketLauncher || gameMode == GameModes.FishGrenade || gameMode == GameModes.IceBreaker;
	}

	public bool AreCopCarsVulnerable ()
	{
		return gameMode == GameModes.RocketLauncher || gameMode == GameModes.FishGrenade || gameMode == GameModes.IceBreaker;
	}

	public bool IsPlayerFlyingARocket ()
	{
		return gameMode == GameModes.RocketLauncher;
	}

	/// <summary>
	/// Tests a screen region three ways. Touches use halves and exact thirds; the mouse uses halves
	/// or edges at 37.5% and 62.5% of the width; arrow keys come last.
	/// </summary>
	bool HasTouchEventOccured (bool held, TouchPosition touchPosition)
	{
		for (int i = 0; i < Input.touchCount; i++)
		{
			Touch touch = Input.touches[i];
			bool positionPass = false;
			// Held means Stationary or Moved; a press means Began.
			bool eventPass = (held && (touch.phase == TouchPhase.Stationary || touch.phase == TouchPhase.Moved))
			                 || (!held && touch.phase == TouchPhase.Began);
			switch (touchPosition)
			{
			case TouchPosition.LeftHalf:
				{
					positionPass = touch.position.x < Screen.width / 2;
					break;
				}
			case TouchPosition.RightHalf:
				{
					positionPass = touch.position.x >= Screen.width / 2;
					break;
				}
			case TouchPosition.LeftThird:
				{
					positionPass = touch.position.x <= Screen.width / 3;
					break;
				}
			case TouchPosition.MiddleThird:
				{
					positionPass = touch.position.x > Screen.width / 3 && touch.position.x < Screen.width * 2 / 3;
					break;
				}
			case TouchPosition.RightThird:
				{
					positionPass = touch.position.x >= Screen.width * 2 / 3;
					break;
				}
			}
			if (positionPass && eventPass)
				return true;
		}
		// && binds tighter than ||, so this reads as (held and button held) or (not held and
		// button pressed).
		bool mouseEventPass = held && Input.GetMouseButton (0) || !held && Input.GetMouseButtonDown (0);
		bool mousePositionPass = false;
		// On a 1000-pixel width, the mouse's left zone ends at 375 and its right zone starts at
		// 625, against 333 and 666 for touches.
		float leftThirdEdge = Screen.width * .375f;
		float rightThirdEdge = Screen.width * 0.625f;
		switch (touchPosition)
		{
		case TouchPosition.LeftHalf:
			{
				mousePositionPass = Input.mousePosition.x < Screen.width / 2;
				break;
			}
		case TouchPosition.RightHalf:
			{
				mousePositionPass = Input.mousePosition.x >= Screen.width / 2;
				break;
			}
		case TouchPosition.LeftThird:
			{
				mousePositionPass = Input.mousePosition.x <= leftThirdEdge;
				break;
			}
		case TouchPosition.MiddleThird:
			{
				mousePositionPass = Input.mousePosition.x > leftThirdEdge && Input.mousePosition.x < rightThirdEdge;
				break;
			}
		case TouchPosition.RightThird:
			{
				mousePositionPass = Input.mousePosition.x >= rightThirdEdge;
				break;
			}
		}
		if (mousePositionPass && mouseEventPass)
			return true;
		// Left and right regions map to their arrow keys, and the middle region to the down arrow.
		switch (touchPosition)
		{
		case TouchPosition.LeftHalf:
		case TouchPosition.LeftThird:
			return held ? Input.GetKey (KeyCode.LeftArrow) : Input.GetKeyDown (KeyCode.LeftArrow);
		case TouchPosition.RightHalf:
		case TouchPosition.RightThird:
			return held ? Input.GetKey (KeyCode.RightArrow) : Input.GetKeyDown (KeyCode.RightArrow);
		case TouchPosition.MiddleThird:
			return held ? Input.GetKey (KeyCode.DownArrow) : Input.GetKeyDown (KeyCode.DownArrow);
		}
		return false;
	}

	/// <summary>
	/// Counts running, uncrashed ghosts within 0.5 / laneCount of lane phase, 0.1 with 5 lanes.
	/// </summary>
	public int GetGhostCountOnLane (float lanePhase)
	{
		int count = 0;
		for (int i = 0; i < ghosts.Count; i++)
		{
			if (ghosts[i].running && !ghosts[i].crashed && Mathf.Abs (lanePhase - ghosts[i].lane) < .5f / laneCount)
				count++;
		}
		return count;
	}

	/// <summary>
	/// Picks the running, upright ghost with the lowest frame index; ties go to the first in the
	/// list.
	/// </summary>
	public void DetermineResponsibleGameObject ()
	{
		responsibleGhost = null;
		// Starting at the last index means a ghost on the final frame is never picked.
		float minFrameIndex = recording.Count - 1;
		for (int i = 0; i < ghosts.Count; i++)
		{
			Ghost ghost = ghosts[i];
			if (ghost.running && !ghost.crashed && ghost.frameIndex < minFrameIndex && !ghost.turnedOver)
			{
				minFrameIndex = ghost.frameIndex;
				responsibleGhost = ghost;
			}
		}
	}

	/// <summary>
	/// Computes two candidate moves toward the target and keeps whichever lands closer. With
	/// current 0, target 0.25, laneChangeSpeed 0.1, boost 1 and deltaTime 1/60, the lerp gives
	/// 0.025 and the linear move 1.7 / 60 / 1.5 ≈ 0.019, so 0.025 is returned.
	/// </summary>
	public static float CalculateNewLanePhase (float currentPhase, float targetPhase, float deltaTime)
	{
		// The lerp fraction grows with boost and does not scale with deltaTime.
		float lerpingPhase = Mathf.Lerp (currentPhase, targetPhase, instance.car.laneChangeSpeed * (1 + (instance.car.speedBoost - 1) * .85f));
		float speedFactor = instance.car.variation.speedMultiplier;
		float translationPhase = Mathf.MoveTowards (currentPhase, targetPhase, CalculateLaneToSpeedMultiplier (currentPhase) * speedFactor * deltaTime / 1.5f);
		if (Mathf.Abs (lerpingPhase - targetPhase) < Mathf.Abs (translationPhase - targetPhase))
			return lerpingPhase;
		return translationPhase;
	}

	public static float CalculateLifeToSpeedMultiplier ()
	{
		return 1f;
	}

	/// <summary>
	/// Life 0.5 gives 0.55.
	/// </summary>
	public static float CalculateLifeToGlobalSpeedMultiplier ()
	{
		return Mathf.Lerp (0.1f, 1f, instance.car.life);
	}

	/// <summary>
	/// Lane 0.5 gives 1.35.
	/// </summary>
	public static float CalculateLaneToSpeedMultiplier (float lanePhase)
	{
		return Mathf.Lerp (1.7f, 1f, lanePhase);
	}

	/// <summary>
	/// First index after fromIndex whose lane differs, or the last index if none does. Lanes [0.5,
	/// 0.5, 0.75] from 0 give 2.
	/// </summary>
	public int CalculateNextLaneSwitchFrameIndex (int fromIndex = 0)
	{
		int i = fromIndex;
		while (i < recording.Count - 1 && recording[fromIndex].lane == recording[i].lane)
		{
			i++;
		}
		return i;
	}

	/// <summary>
	/// Exactly one rig stays active; the car's headlights follow that rig's tag.
	/// </summary>
	public void PickRandomLights ()
	{
		int chosenLightRigIndex = UnityEngine.Random.Range (0, lightRigs.Length);
		for (int i = 0; i < lightRigs.Length; i++)
		{
			lightRigs[i].SetActive (i == chosenLightRigIndex);
			if (i == chosenLightRigIndex)
				car.headlights.SetActive (lightRigs[i].CompareTag ("Use Headlights"));
		}
	}

	/// <summary>
	/// Ignored while rewinding. A crashed ghost explodes when hit again before game over; a fully
	/// grown, uncrashed ghost crashes. Ghosts still growing are not affected.
	/// </summary>
	public void CarHitsGhost (Ghost victim)
	{
		if (rewinding)
			return;
		if (victim.crashed && !gameOver)
			victim.Explode ();
		else if (!victim.crashed && victim.scaleFactor == 1)
		{

			victim.Crash ();
			Vector3 crashPos = 0.5f * (victim.transform.position + car.transform.position);
			victim.rb.AddForceAtPosition (.5f * explosionForce * Vector3.up, crashPos);
			// The car gets four times the ghost's push while playing, and the same push after game
			// over.
			car.rb.AddForceAtPosition ((gameOver ? .5f : 2f) * explosionForce * Vector3.up, crashPos);
			if (gameOver)
				smallCrashSound.Play ();
			// A non-invincible variation ends the run through BadCrash; otherwise, including when
			// the car has no variation, only the crash sound plays.
			if (car.variation && !car.variation.invincible)
			{
				BadCrash ();
			}
			else
				crashSound.Play ();
		}
	}

	/// <summary>
	/// Chain crashes happen only after game over and outside a revive rewind.
	/// </summary>
	public void GhostHitsGhost (Ghost killer, Ghost victim)
	{
		if (gameOver && reviveRewindFramesLeft == 0)
		{
			Vector3 crashPos = 0.5f * (victim.transform.position + killer.transform.position);
			// A push applies unless both were already crashed, and the sound only when exactly one
			// was.
			if (!killer.crashed || !victim.crashed)
			{
				killer.rb.AddForceAtPosition (.5f * explosionForce * Vector3.up, crashPos);
				victim.rb.AddForceAtPosition (.5f * explosionForce * Vector3.up, crashPos);
			}
			if (killer.crashed != victim.crashed)
				smallCrashSound.Play ();
			if (!killer.crashed)
				killer.Crash ();
			if (!victim.crashed)
				victim.Crash ();
		}
	}

	/// <summary>
	/// Start-line frame; every field not set here stays zero.
	/// </summary>
	void AddFirstFrame ()
	{
		GhostFrame frame = new GhostFrame ();
		frame.lane = 0.5f;
		frame.speedBoost = 1;
		frame.phase = 0;
		frame.progress = 0;
		recording.Add (frame);
	}

	/// <summary>
	/// Appends count + 1 frames, where count is startingPhase divided by one step's normal advance
	/// at 60 steps per second, rounded up. Phase steps evenly and progress is one lower. For
	/// example, startingPhase 0.5 and speedInit 0.1 give 223 steps of about 0.00224.
	/// </summary>
	void AddFakeLapToRecording ()
	{

		GhostFrame frame = new GhostFrame ();
		frame.lane = 0.5f;
		frame.speedBoost = 1;
		frame.height = car.transform.position.y;
		frame.turningRotation = 0;
		float normalAdvPerFixedUpdate = car.speedInit * CalculateLaneToSpeedMultiplier (frame.lane) / 60;
		int reducedDummyFramesCount = Mathf.CeilToInt (startingPhase / normalAdvPerFixedUpdate);
		float reducedAdv = startingPhase / reducedDummyFramesCount;
		for (int i = 0; i <= reducedDummyFramesCount; i++)
		{
			frame.phase = reducedAdv * i;
			frame.progress = frame.phase - 1;
			recording.Add (frame);
		}
		dummyFramesAdded = reducedDummyFramesCount + 1;
	}

	/// <summary>
	/// XOR with the same key twice returns the input.
	/// </summary>
	public static int CryptInt (int input, int key)
	{
		return input ^ key;
	}

	/// <summary>
	/// Keeps whichever of the lerp or the linear move ends closer, so each call covers at least
	/// minStep: 0 toward 10 with t 0.1 and minStep 2 gives 2.
	/// </summary>
	public static float LerpTowards (float source, float destination, float t, float minStep)
	{
		return CloserTo (Mathf.Lerp (source, destination, t), Mathf.MoveTowards (source, destination, minStep), destination);
	}

	/// <summary>
	/// Ties return b.
	/// </summary>
	public static float CloserTo (float a, float b, float x)
	{
		return Mathf.Abs (a - x) < Mathf.Abs (b - x) ? a : b;
	}

	/// <summary>
	/// Lane phase 0.5 with radii 7 and 9 gives 8.
	/// </summary>
	public static float GetLaneRadius (float phase)
	{
		return Mathf.Lerp (instance.minLaneRadius, instance.maxLaneRadius, phase);
	}

	public enum TouchPosition
	{
		LeftHalf,
		RightHalf,
		LeftThird,
		MiddleThird,
		RightThird
	}

	public enum GameModes
	{
		Normal,
		IceBreaker,
		RocketLauncher,
		FishGrenade,
		DynamitePlunger,
		SnowGoBlue
	}

	/// <summary>
	/// One recorded fixed step of the car, replayed by ghosts and restored by rewinds.
	/// </summary>
	public struct GhostFrame
	{
		public float timestamp;
		public float lane;
		public float progress;
		public float phase;
		public float turningRotation;
		public float height;
		public float speedBoost;
	}

	/// <summary>
	/// Pooled through TrashMan; nothing here despawns the instance.
	/// </summary>
	public static void PlayExplosionEffect (Vector3 position)
	{
		TrashMan.spawn (instance.explosionPrefab, position, Quaternion.identity);
	}

	public static void PlayPoofEffect (Vector3 position)
	{
		TrashMan.spawn (instance.poofPrefab, position, Quaternion.identity);
	}

	/// <summary>
	/// For each running ghost: lane overlap is Clamp01(1 - 3 × lane gap), times Clamp01(1 - 6 ×
	/// progress gap), counted only when the wrapped gap is under half a lap. The result is the
	/// highest value over all ghosts.
	/// </summary>
	public float CalculateFrontProximity (bool rearProximityInstead = false)
	{
		float value = 0;
		for (int i = 0; i < ghosts.Count; i++)
		{
			Ghost ghost = ghosts[i];
			if (ghost.running)
			{
				float laneDist01 = Mathf.Abs (car.lanePhase - ghost.lane);
				// A lane gap of 0.25 gives 0.25; a gap of a third or more gives 0.
				float laneFacing01 = Mathf.Clamp01 (1 - laneDist01 * 3f);
				float progress01 = ghost.progress - car.courseProgress;
				if (rearProximityInstead)
					progress01 *= -1f;
				// Repeat wraps the gap into 0 to 1, so a ghost just behind reads as nearly a lap
				// ahead and is skipped.
				progress01 = Mathf.Repeat (progress01, 1f);
				if (progress01 < .5f)
				{
					// Only gaps under a sixth of a lap count: a same-lane ghost 0.05 ahead gives
					// 0.7.
					float progressPart = Mathf.Clamp01 (1 - progress01 * 6f);
					value = Mathf.Max (value, laneFacing01 * progressPart);
				}
			}
		}

		return value;
	}

	/// <summary>
	/// Raises the stored level to the highest unlocked track index, skipping the track whose id is
	/// "desert"; it never lowers it.
	/// </summary>
	void HandleLegacyTrackUnlocks ()
	{
		int lastPurchasedLVL = -1;
		for (int i = 1; i < tracks.Length; i++) // from 1, because the first track is free
			if (tracks[i].trackID != "desert" && Persistence.IsThingUnlocked (tracks[i].trackID))
				lastPurchasedLVL = i;
		if (lastPurchasedLVL > Persistence.LVL)
			Persistence.LVL = lastPurchasedLVL;
	}

	/// <summary>
	/// True only when no car is playable, affordable to buy or affordable to fix; an empty car list
	/// also gives true.
	/// </summary>
	public bool ShouldSuggestReset ()
	{
		WheelCar[] wheelCars = WheelCarSelector.instance.wheelCars;
		for (int i = 0; i < wheelCars.Length; i++)
		{
			if (wheelCars[i].IsPlayable ())
				return false;
			if (wheelCars[i].IsBuyingAffordable ())
				return false;
			if (wheelCars[i].IsFixingAffordable ())
				return false;
		}
		return true;
	}

	public static bool IsFreeVersion ()
	{
		return instance.variant == GameVariant.iOSFree || instance.variant == GameVariant.standardFree || instance.variant == GameVariant.tvOSFree;
	}

	public bool CarsShouldGetWrecked ()
	{
		return false;
	}

	/// <summary>
	/// Wipes all saved preferences except the all-unlocked, sound, music and control settings, then
	/// reloads the scene.
	/// </summary>
	public void ResetAll ()
	{
		print ("RESET ALL");
		GUIController.instance.pleaseWaitPanel.SetActive (true);
		bool areAllUnlocked = Persistence.IsAllUnlocked;
		bool isSoundOn = Persistence.IsSoundOn;
		bool isMusicOn = Persistence.IsMusicOn;
		ControlTypes controlType = Persistence.ControlType;
		PlayerPrefs.DeleteAll ();
		Persistence.IsAllUnlocked = areAllUnlocked;
		Persistence.IsSoundOn = isSoundOn;
		Persistence.IsMusicOn = isMusicOn;
		Persistence.ControlType = controlType;
		SceneManager.LoadScene (SceneManager.GetActiveScene ().buildIndex);
	}

	/// <summary>
	/// Cancels all earlier local notifications, so repeated calls do not pile up. It then schedules
	/// one random daily message repeating from tomorrow, and a spin message only while the wheel's
	/// wait is above zero.
	/// </summary>
	public void ScheduleDailyLocalNotifications ()
	{
		UnityEngine.iOS.NotificationServices.CancelAllLocalNotifications ();
		if (dailyNotifications.Length > 0)
		{
			UnityEngine.iOS.LocalNotification daily = new UnityEngine.iOS.LocalNotification ();
			daily.fireDate = DateTime.Now.AddDays (1);
			daily.repeatInterval = UnityEngine.iOS.CalendarUnit.Day;
			daily.alertBody = dailyNotifications[UnityEngine.Random.Range (0, dailyNotifications.Length)];
			UnityEngine.iOS.NotificationServices.ScheduleLocalNotification (daily);
		}
		if (spinNotifications.Length > 0 && GachaManager.instance.timeUntilReady > 0)
		{
			UnityEngine.iOS.LocalNotification spin = new UnityEngine.iOS.LocalNotification ();
			spin.fireDate = DateTime.Now.AddSeconds (GachaManager.instance.timeUntilReady);
			spin.alertBody = spinNotifications[UnityEngine.Random.Range (0, spinNotifications.Length)];
			UnityEngine.iOS.NotificationServices.ScheduleLocalNotification (spin);
		}
	}

}
