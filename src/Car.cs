/*
 * Holds the player car's live state (lane and course phases, speeds, jump and hover values, life)
 * in public fields that other game code reads and writes, and drives the car's visual feedback
 * every frame: a squash-and-stretch scale tied to coursePhase, fire, smoke, dust and spark
 * emission, and which carried item and button indicator are shown for the pickup manager's last
 * special. Physics contacts are routed to the game: ghosts, ghost spawning, exit objectives,
 * pickups, obstacles and items. SwitchModel shows one car from the WheelCarSelector list and
 * rebinds the item pivot and horn. SwitchToSpecial stores lane and course values that
 * SwitchFromSpecial writes back, so the two are used as a pair.
 */
using UnityEngine;

public class Car : MonoBehaviour {
	public Game game;
	public GameObject headlights;
	public float scale = 0.5f;
	public float growSpeed = 2.0f;
	public float speedInit = 0.2f;
	public float speedMultiply = 1.0f;
	public float turboMultiply = 1.0f;
	public float snowSpeed = 0.1f;
	public float speedBoost = 1.0f;
	public float speedBoostTarget = 1.0f;
	public float slowMotionFactor = 1.0f;


	[Header("Life and Death")]
	public float lifeHitAmount = 0.5f;
	public float lifeRegainTime = 15.0f;

	[Range(0.0f, 1.0f)]
	public float life = 1.0f;

	public Rigidbody rb;

	public float previousPhase;
	public bool passedGo;

	public float lanePhase;

	[Range(0.0f, 1.0f)]
	public float lanePhaseTarget;
	[Range(0.0f, 1.0f)]
	public float previousLanePhaseTarget;
	public float laneChangeSpeed;
	public bool strafing;
	
	[Range(0.0f, 1.0f)]
	public float coursePhase;
	public float courseProgress;
	public float ceiledProgressBeforeFirstPickup = 0f; // used to simulate first phase gap
	
	public float speedAdd;
	public float turboAdd;
	public float speed;
	public float actualSpeed;
	public float previousSpeed;
	public float slowMotionFactorTarget;

	public float turningRotation;
	public float turningRotationTarget;
	
	public bool wrecked;


	[Header("Jump!")]
	public float jumpDuration = 1.0f;
	public float jumpHeight = 2.0f;
	public float jumpThreshold = 1.0f;
	public float jumpSpeed = 1.5f;

	[Range(0.0f, 1.0f)]
	public float jumpPhase;
	public AnimationCurve jumpCurve;

	[Header("Hover...")]
	public float hoverHeight = 2.0f;
	public float hoverAscendTime = 0.125f;
	public float hoverDescendTime = 0.5f;
	public float hoverPhase;

	[Space(10)]
	public GameObject[] carModels;

	public float specialSpeed = 0.4f;
	public GameObject specialModel;
	public Transform specialSpinner;
	public Rigidbody specialBody;
	public float specialStartLane;
	public float specialStartLaneTarget;
	public float specialStartPhase;
	public float specialStartProgress;

	public CarVariation variation;
	public int carModelIndex = -1;

	public bool go;

	public CarActionType actionType;

	[Header("Particle systems")]
	public GameObject fire;
	public GameObject smoke;
	ParticleSystem.EmissionModule fireEmission;
	ParticleSystem.EmissionModule smokeEmission;
	public ParticleSystem dust;
	public ParticleSystem leftSparks;
	public ParticleSystem rightSparks;
	[HideInInspector] public bool showLeftSparks;
	[HideInInspector] public bool showRightSparks;
	public Transform carriedItemsPivot;
	public GameObject[] carriedItems;
	public GameObject[] buttonIndicators;

	public AudioListener listener;

    public int consecutiveKillCount;
    public int consecutiveBumpCount;

	[Space(10)]
	public float[] repairSpeedMultiplierByLVL;

	public bool forcePower;
	public float dustRate = 10.0f;

    /// <summary>
    /// Awake caches the Rigidbody and the fire and smoke emission modules; Update toggles those
    /// cached modules, so Awake must run first.
    /// </summary>
    void Awake() {
		rb = GetComponent<Rigidbody> ();
		fireEmission = fire.GetComponent<ParticleSystem> ().emission;
		smokeEmission = smoke.GetComponent<ParticleSystem> ().emission;
	}
	
	// Update is called once per frame
	void Update () {
		// go is a one-shot request: it is cleared at once and life is set to -1, below the 0..1
		// range shown in the inspector.
		if (go) {
			go = false;
			life = -1.0f;
		}
		
		if (!game.gameOver) {
			// car sprite scaling
			Vector3 squash = Vector3.one;
			float squashesPerLap = 3.0f;
			// Squash cycles three times per lap: Repeat wraps coursePhase into [0, 1/3), and
			// scaling by 2*PI*3 maps each third to one full cosine period (coursePhase 0.1 gives
			// squashPhase = 0.6*PI).
			float squashPhase = 2.0f * Mathf.PI * squashesPerLap * Mathf.Repeat (coursePhase, 1 / squashesPerLap);
			float portion = Mathf.Abs (Mathf.Cos (squashPhase));
			// portion is 1 at the cosine peaks, giving the flattest 0.9, and 0 between them,
			// giving the tallest 1.1; for squashPhase 0.6*PI, portion is about 0.309 and
			// scaleFactor about 1.038.
			float scaleFactor = Mathf.Lerp (1.1f, 0.9f, portion);
			squash.y *= scaleFactor;
			// Dividing both x and z by the square root of scaleFactor cancels the y change, so the
			// car's volume stays the same: x*z shrinks by 1/scaleFactor while y grows by
			// scaleFactor.
			float invScaleFactor = 1.0f / Mathf.Sqrt (scaleFactor);
			float widthPortion = Mathf.Abs (Mathf.Sin (squashPhase / 2.0f));
			float widthFactor = Mathf.Lerp (1.05f, 0.95f, widthPortion);
			// widthFactor multiplies x and divides z, so width and length trade off against each
			// other without changing their product.
			squash.x *= invScaleFactor * widthFactor;
			squash.z *= invScaleFactor / widthFactor;
			transform.localScale = squash * scale;
		}
		listener.transform.position = transform.position;


		// Fire shows only after game over; smoke shows once life drops below 1 or the game is
		// over, and the GameObject follows the same flag.
		fireEmission.enabled = game.gameOver;
		fire.SetActive (fireEmission.enabled);
		smokeEmission.enabled = (life < 1.0f || game.gameOver);
		smoke.SetActive (smokeEmission.enabled);

		ParticleSystem.EmissionModule dustEmission = dust.emission;
		// Dust starts only after courseProgress passes the game's startingPhase by 0.01.
		dustEmission.enabled = courseProgress > (game.startingPhase + 0.01f) && !game.gameOver;
		float dustMultiplier = 0.5f;
        // Dust grows with the per-frame speed change and the distance left to the target lane; a
        // speed change of 0.002 adds 1.0 and a lane gap of 0.05 adds 1.0, giving 2.5, clamped to
        // 2.0. The car's own multiplier is applied after the clamp and may push it higher.
        dustMultiplier += 500 * Mathf.Abs(actualSpeed - previousSpeed);
        dustMultiplier += 20 * Mathf.Abs(lanePhaseTarget - lanePhase);
		dustMultiplier = Mathf.Clamp (dustMultiplier, 0.5f, 2.0f);
		dustMultiplier *= variation.dustEmissionMultiplier;

		if (game.gameMode == Game.GameModes.RocketLauncher) {
			dustMultiplier = 0.0f;
		}
		
        dustEmission.rate = new ParticleSystem.MinMaxCurve(dustMultiplier * dustRate);

		// Spark flags are cleared each frame and can only be set again by the SnowGoBlue ghost
		// check below.
		showLeftSparks = false;
		showRightSparks = false;

		if (game.gameMode == Game.GameModes.SnowGoBlue) {
			// Lanes are spaced evenly across lane phase 0..1, so 5 lanes gives a width of 0.25.
			float laneWidth = 1.0f / (game.laneCount - 1);
			float carCoursePhase = coursePhase;
			float carLanePhase = lanePhase;
			for (int i = 0; i < game.ghosts.Count; i++) {
				Ghost ghost = game.ghosts [i];
				if (!ghost.crashed && ghost.scaleFactor > 0.9f) {
					float lp = ghost.currentFrame.lane;
					if (!ghost.running && !ghost.crashed) {
						// A ghost that is not running is treated as sitting in the middle lane.
						lp = 0.5f;
					}
					float lpDiff = lp - carLanePhase;
					float ghostCoursePhase = ghost.currentFrame.phase;
					float coursePhaseDiff = Mathf.Abs (ghostCoursePhase - carCoursePhase);
					// Takes the shorter way around the lap, so phases 0.99 and 0.01 are 0.02 apart
					// rather than 0.98.
					coursePhaseDiff = Mathf.Min (coursePhaseDiff, 1.0f - coursePhaseDiff);
					// A ghost side by side with the car, within 1.1 lane widths, throws sparks on
					// the side it is on: a lower lane phase gives left sparks, a higher one gives
					// right sparks.
					if (coursePhaseDiff < 0.02f && courseProgress > 1.25f) {
						if (lpDiff < 0.0f && lpDiff > -1.1f * laneWidth) {
							showLeftSparks = true;
						}
						if (lpDiff > 0.0f && lpDiff < 1.1f * laneWidth) {
							showRightSparks = true;
						}
					}
				}
			}
		}

		ParticleSystem.EmissionModule sparksEmission = leftSparks.emission;
		sparksEmission.enabled = showLeftSparks;
		sparksEmission = rightSparks.emission;
		sparksEmission.enabled = showRightSparks;

		// Each carried item is shown only if it is the last picked special's carriedOnCarObject;
		// button indicators also need the Play state.
		for (int i = 0; i < carriedItems.Length; i++) {
			carriedItems [i].SetActive ((game.pickupManager.lastPickedSpecial != null) && (game.pickupManager.lastPickedSpecial.carriedOnCarObject == carriedItems [i]));
		}
		for (int i = 0; i < buttonIndicators.Length; i++) {
			buttonIndicators [i].SetActive ((game.pickupManager.lastPickedSpecial != null) && (game.pickupManager.lastPickedSpecial.carriedButtonIndicator == buttonIndicators [i]) && GameState.GetCurrentState() == GameStates.Play);
		}
	}

	void OnTriggerStay(Collider other) {
		// This runs on every physics step while the overlap lasts and, unlike the other handlers,
		// is not skipped after game over.
		if (other.CompareTag ("Ghost")) {
			game.CarHitsGhost (other.GetComponent<Ghost>());
		}
	}

	void OnTriggerEnter(Collider other) {
		if (game.gameOver || game.IsPlayerFlyingARocket()) {
			return;
		}
		if (other.CompareTag ("Add New Ghost")) {
			// The spawn trigger adds a ghost only when no responsibleGhost is set.
			if (game.responsibleGhost == null) {
				game.SpawnGhost (null);
			}

		}
		if (other.CompareTag ("Exit")) {
			if (!game.rewinding) {
				if (MissionFlowManager.instance.currentObjective && MissionFlowManager.instance.currentObjective.type == MissionFlowObjectiveType.Advance) {
					MissionFlowManager.instance.currentObjective.Solve();
				}
			}
		}
	}

	void OnCollisionEnter (Collision collision) {
		if (game.gameOver || game.rewinding || game.IsPlayerFlyingARocket()) {
			return;
		}
		if (collision.collider.CompareTag ("Pickup")) {
			// auto pickup (special)
			if ((game.pickupManager.lastPickedSpecial == null) || (game.pickupManager.lastPickedSpecial.type != PickupType.Special) || (game.pickupManager.currentPickup.type != PickupType.Special)) {
				game.pickupManager.ConsumeCurrentPickupDelayed ();
			}
		}
		if (collision.collider.CompareTag ("Obstacle")) {
			// The upward push is applied at the midpoint between the car and the obstacle, so it
			// also tips the car, and its size grows with speedBoost.
			Vector3 pos = 0.5f * (transform.position + collision.collider.transform.position);
			rb.AddForceAtPosition (1.5f * speedBoost * Game.explosionForce * Vector3.up, pos);

			game.BadCrash ();
		}

		if (collision.gameObject.CompareTag ("Item")) {
			collision.gameObject.GetComponent<Item> ().Consume (true);
		}
	}
	
	public void SwitchModel(CarVariation carVariation) {
		int newModelIndex = 0;
		WheelCar[] cars = WheelCarSelector.instance.wheelCars;
		// The search starts at index 1, so index 0 is the result when no later entry matches.
		for (int i = 1; i < cars.Length; i++) {
			if (cars[i].actualCar == carVariation) {
				newModelIndex = i;
				break;
			}
		}
		SwitchModel(newModelIndex);
	}
		
	public void SwitchModel(int newIndex = -1) {
		WheelCar[] cars = WheelCarSelector.instance.wheelCars;

		int nextIndex = newIndex;
		if (nextIndex < 0) {
			if (carModelIndex < 0) {
				nextIndex = 0;

			} else {
				// Random.Range with ints excludes its max, so the offset is 1..Length-1 and never
				// lands on the current car; with 4 cars and current 2 the result is 3, 0 or 1.
				nextIndex = (carModelIndex + 1 + Random.Range (0, cars.Length - 1)) % cars.Length;
			}
		}

		carModelIndex = nextIndex;

		variation = WheelCarSelector.instance.wheelCars [carModelIndex].actualCar;
		// The item pivot is moved under the new car's itemHolder and keeps its local offsets.
		carriedItemsPivot.SetParent (variation.itemHolder, false);
		game.sound.horn.clip = variation.hornClip;
		// Every car is hidden first so that exactly one, the chosen index, ends up active.
		for (int i = 0; i < cars.Length; i++) {
			cars[i].actualCar.gameObject.SetActive(false);
		}
		for (int i = 0; i < cars.Length; i++) {
			if (i == carModelIndex) {
				cars[i].actualCar.gameObject.SetActive(true);
			}
		}
	}
	
	public void SwitchToSpecial() {
		specialModel.SetActive (true);
		// The lane and course values are read from game.car and stored here.
		specialStartLane = game.car.lanePhase;
		specialStartLaneTarget = game.car.lanePhaseTarget;
		specialStartPhase = game.car.coursePhase;
		specialStartProgress = game.car.courseProgress;
        consecutiveKillCount = 0;
    }

	public void SwitchFromSpecial() {
		specialModel.SetActive (false);
		lanePhase = specialStartLane;
		lanePhaseTarget = specialStartLaneTarget;
		coursePhase = specialStartPhase;
		courseProgress = specialStartProgress;
		// With no ghosts left, ghost spawning and starting are allowed again.
		if (game.ghosts.Count == 0) {
			game.okToSpawnGhost = true;
			game.okToStartGhost = true;
		}
        consecutiveKillCount= 0;
    }

	public void Wreck() {
		// The wreck is saved only for cars the player owns outright (not rented or temporarily
		// unlocked), unless everything is unlocked.
		if ((!variation.rentalCar && !variation.wheelCar.temporarilyUnlocked) || PurchaseHelper.instance.allUnlocked) {
			Persistence.SetCarIsWrecked (variation.characterID, true);
		}
	}

	public void SetActionType(CarActionType action) {
		game.car.actionType =  action;
		Persistence.ActionType = action;
	}

	public void PowerOn() {
		// Without a stored special, forcePower stays on until PowerOff clears it.
		if (game.pickupManager.lastPickedSpecial) {
			game.pickupManager.EngageLastSpecial ();
		} else {
			forcePower = true;
		}
	}
	
	public void PowerOff() {
		forcePower = false;
	}

    public void AwardBump()
    {
        // Each consecutive bump pays 5 more than the last: 5, 10, 15 and so on; the counter is not
        // reset here.
        game.ReceiveCash(5 + consecutiveBumpCount * 5, false, false, Vector3.zero);
        consecutiveBumpCount++;
    }

	public static float GetRepairSpeedMultiplier() {
		Game game = Game.instance;
		// The comparison holds only when lvl is already a valid index; any other level, or an
		// empty array, gives 1.0.
		if (game.lvl == Mathf.Clamp(game.lvl, 0, game.car.repairSpeedMultiplierByLVL.Length - 1)) {
			return game.car.repairSpeedMultiplierByLVL [game.lvl];
		}
		return 1.0f;
	}
}
