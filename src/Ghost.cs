/*
 * Drives one replayed car that follows the game's recording, handling its appearance, lights,
 * collisions and removal. Each Update squashes and stretches it, grows it in from below the ground
 * while it waits to start, and optionally lifts it away as it fades. It then sets brake, turn and
 * flashing red/blue lights from the recording's upcoming lane switch. Collisions make overlapping
 * ghosts wait, crash ghosts into obstacles after game over, and consume items. Explode is the
 * single removal path: it pays cash, counts the bust, updates the kill streak, unregisters from
 * game.ghosts and despawns the object.
 */
using UnityEngine;

[SelectionBase]
public class Ghost : MonoBehaviour {

	public bool running = false;
	public bool crashed = false;
	public float timeOffset = 0;
	public float invincibleTime = 1;
	public Game game;
	public float lane = 0;
	public float laneTarget = 0;
	public int frameIndex = 0;
	public int preRewindStartFrameIndex = 0;
	public float scaleFactor = 0;
	public bool vulnerable = true;
	public Rigidbody rb;
	public float previousPhase = 0;
	public bool passedGo = false;
	public float phaseOffset = 0;
	public int shouldWait = 0;
	float timeOfCrash;
	public float progress = 0;
	public Game.GhostFrame currentFrame;
	public int nextLaneSwitchFrameIndex = 0;
	public int lapSpawned = 0;
	public int gameOverFrameIndex = 0;
	public bool gameOverWasRunning = false;
	public bool turnedOver = false;

	[Header ("Ice Mode")]
	public bool iceMode = false;
	public GameObject normalCar;
	public GameObject iceCar;

	[Header ("Signaling")]
	public bool signalBrake = false;
	public bool signalLeft = false;
	public bool signalRight = false;
	public bool signalRed = false;
	public bool signalBlue = false;
	public bool alert = false;
	public MeshRenderer signalMesh;
	public Material brakeSignalOn;
	public Material brakeSignalOff;
	public Material directionSignalOn;
	public Material directionSignalOff;
	public Material redLightOn;
	public Material redLightOff;
	public Material blueLightOn;
	public Material blueLightOff;
	public GameObject[] signalLeftObjects;
	public GameObject[] signalRightObjects;
	Material[] materials;
	int flashFrameOffset;

	[Header ("Fade Out on Crash")]
	public GameObject responsibleSign;
	public bool fadingOut = false;
	[Range (0, 1)] public float fadeOutPhase = 0;

	void Awake () {
		materials = signalMesh.sharedMaterials;
		// Random.Range with ints excludes the maximum, so the offset is 0 to 254; it keeps each
		// ghost's lights from flashing in sync with the others.
		flashFrameOffset = Random.Range (0, 255);
	}

	void Update () {
		Vector3 combinedScale = Vector3.one;
		const float shakeMultiplier = 3;
		if (!game.gameOver) {
			float shakeSlowPhase      = Mathf.PingPong (progress, 1f / shakeMultiplier);
			// PingPong keeps the phase between 0 and 1/3, so the height only swings from 1.1 down
			// to about 1.033.
			float heightFactor = Mathf.Lerp (1.1f, 0.9f, shakeSlowPhase);
			combinedScale.y *= heightFactor;
			float scaleCorrection  = 1 / Mathf.Sqrt (heightFactor);
			float shakeFastPhase      = Mathf.Abs (Mathf.Sin (shakeSlowPhase / 2));
			float widthFactor = Mathf.Lerp (1.05f, 0.95f, shakeFastPhase);
			// Width times depth equals scaleCorrection squared, which cancels the height, so
			// volume stays 1; at progress 0: height 1.1, x ≈ 0.953·1.05 ≈ 1.0, z ≈ 0.953/1.05 ≈
			// 0.91.
			combinedScale.x *= scaleCorrection * widthFactor;
			combinedScale.z *= scaleCorrection / widthFactor;
		}
		transform.localScale = combinedScale * game.car.scale;

		// When cop cars are stuck or this ghost has crashed, only the scale above is updated and
		// the rest of the frame is skipped.
		if (game.AreCopCarsStuck ()) return;
		if (crashed) return;
		scaleFactor = Mathf.MoveTowards (scaleFactor, 1, Time.deltaTime * game.car.growSpeed);
		if (!running) {
			Vector3 internalPosition = transform.position;
			// Sits 2 units below ground until scaleFactor passes 0.5, then rises along a
			// square-root curve: 0.75 gives about -0.59, and 1 gives 0.
			internalPosition.y = (Mathf.Pow (Mathf.Clamp01 (2 * (scaleFactor - 0.5f)), 0.5f) - 1) * 2;
			if (fadingOut) {
				// Fading adds up to 100 units of lift as fadeOutPhase falls from 1 to 0.
				internalPosition.y += (1 - fadeOutPhase) * 100;
			}
			transform.position = internalPosition;
		}
		if (fadingOut) {
			// Drops 0.1 per second, so a full fade from 1 takes ten seconds.
			fadeOutPhase = Mathf.Clamp01 (fadeOutPhase - Time.deltaTime / 10);
		}
		// This check does not look at fadingOut, so any ghost that reaches this point with
		// fadeOutPhase at zero explodes.
		if (fadeOutPhase == 0) {
			Explode ();
		}

		lane = laneTarget;
		signalBrake = currentFrame.speedBoost < 1 || !running;
		// flash1 repeats every 20 frames and flash2 every 10, each lit for half its period.
		bool flash1 = (Time.frameCount + flashFrameOffset) % 20 < 10;
		bool flash2 = (Time.frameCount + flashFrameOffset) % 10 < 5;
		if (!game.rewinding) {
			float bendDistance = game.recording[nextLaneSwitchFrameIndex].progress -
												game.recording[     frameIndex ].progress;
			// A switch less than 0.25 progress ahead counts as imminent; the sign of the lane
			// change picks the side, with a 0.01 dead zone.
			bool bendAhead = bendDistance < 0.25f;
			float bendDirection = game.recording[nextLaneSwitchFrameIndex].lane -
														game.recording[     frameIndex ].lane;
			// A crashed ghost, or a parked ghost that is not alerted, flashes both sides like
			// hazard lights.
			signalLeft  = flash2 && (bendAhead && bendDirection >  0.01f || crashed || (!running && !alert));
			signalRight = flash2 && (bendAhead && bendDirection < -0.01f || crashed || (!running && !alert));
			materials[5] = signalLeft  ? directionSignalOn : directionSignalOff;
			materials[6] = signalRight ? directionSignalOn : directionSignalOff;
			materials[7] = signalBrake ?       brakeSignalOn : brakeSignalOff;
			if (frameIndex >= nextLaneSwitchFrameIndex) {
				// The next switch is recomputed only once it has been reached; the reset to 0
				// during a rewind forces a recompute on the first frame after.
				nextLaneSwitchFrameIndex = game.CalculateNextLaneSwitchFrameIndex (frameIndex);
			}
		}
		else {
			nextLaneSwitchFrameIndex = 0;
		}
		signalRed  = !flash1;
		signalBlue =  flash1;
		materials[10] = signalRed  ? redLightOn : redLightOff;
		materials[12] = signalBlue ? blueLightOn : blueLightOff;
		signalMesh.materials = materials;
		for (int i = 0; i < signalLeftObjects.Length; i++) {
			// These objects light only when exactly one side is on, so hazard flashing leaves them
			// off.
			signalLeftObjects[i].SetActive (signalLeft && !signalRight);
 		}
		for (int i = 0; i < signalRightObjects.Length; i++) {
			signalRightObjects[i].SetActive (signalRight && !signalLeft);
 		}

		if (responsibleSign) {
			// The sign marks the game's responsible ghost, as well as any ghost that is parked and
			// not crashed.
			responsibleSign.SetActive (this == game.responsibleGhost ||
				(!running && !crashed));
		}
	}

	void OnTriggerEnter (Collider other) {
		if (other.CompareTag ("Add New Ghost") && running &&
		    !game.gameOver && !game.rewinding && !crashed &&
		    !game.IsPlayerFlyingARocket () &&
		    this == game.responsibleGhost && running) {
			// Only the responsible ghost passing this trigger in normal play spawns the next
			// ghost.
			game.SpawnGhost (null);
		}
		if (other.CompareTag ("Player") && game.IsPlayerFlyingARocket () && !crashed) {
			// crashed is set after Explode so that further contacts with the player do not explode
			// it again.
			Explode ();
			game.crashSound.Play ();
			game.blitz.Flash ();
			crashed = true;
		}
	}

	void OnCollisionEnter (Collision collision) {
		if (!running) return;
		if (game.reviveRewindFramesLeft > 0) return;
		if (collision.gameObject.CompareTag ("Ghost")) {
			Ghost other = collision.gameObject.GetComponent<Ghost> ();
			// The Repeat expression gives the signed phase gap in [-0.5, 0.5): with this at 0.05
			// and the other at 0.95 the gap is +0.1, so the other waits; if the other has no Ghost
			// component, this one waits.
			if (other && Mathf.Repeat (previousPhase - other.previousPhase + 0.5f, 1) - 0.5f > 0) {
				other.shouldWait += game.ghostWaitFrameCount;
			}
			else {
				shouldWait += game.ghostWaitFrameCount;
			}
			game.GhostHitsGhost (this, other);
		}
		if (collision.gameObject.CompareTag ("Obstacle")) {
			if (game.gameOver) {
				Vector3 crashPos = (collision.transform.position + transform.position) * 0.5f;
				// Pushes 2500 upward at the midpoint between the two objects, which tips the car;
				// the sound plays only on the first crash.
				rb.AddForceAtPosition (2500 * Vector3.up, crashPos);
				if (!crashed) {
					Crash ();
					game.smallCrashSound.Play ();
				}
			}
		}
		if (collision.gameObject.CompareTag ("Item")) {
			Item item = collision.gameObject.GetComponent<Item> ();
			item.Consume (false);
		}
	}

	public void Crash (Transform otherTransform) {
		if (!crashed) {
			// The time is kept only from the first crash, so the invincibility window is not
			// restarted.
			timeOfCrash = Time.time;
		}
		running = false;
		crashed = true;
		rb.isKinematic = false;
	}

	public void Crash () {
		Crash (transform);
	}

	public void Explode () {
		Game.PlayExplosionEffect (transform.position);
		if (game.preparingGhost == this) {
			game.preparingGhost = null;
		}
		if (game.gameActuallyStarted) {
			// The payout grows with the streak before it is updated: a streak of 0 pays 50 and a
			// streak of 2 pays 150.
			game.ReceiveCash (50 + 50 * game.car.consecutiveKillCount,
			                  false, true, GhostScreenPosition ());
		}
		game.ghostsBusted++;
		if (game.IsPlayerFlyingARocket ()) {
			game.car.consecutiveKillCount++;
		}
		else {
			game.car.consecutiveKillCount = 0;
		}
		game.ghosts.Remove (this);
		TrashMan.despawn (gameObject);
	}

	public void ThrowAway () {
		// Delay is 0.01 seconds per unit of distance from the player, so a ghost 30 units away
		// explodes after 0.3 seconds.
		Invoke ("Explode", 0.01f * Vector3.Distance (transform.position, game.car.transform.position));
	}

	public void FadeOut () {
		fadingOut = true;
		// Kinematic keeps physics from fighting the upward lift that Update applies while fading.
		rb.isKinematic = true;
	}

	public bool IsDestructible () {
		// With the default invincibleTime of 1, a crashed ghost can be destroyed only one second
		// after its first crash.
		return crashed && Time.time - timeOfCrash > invincibleTime;
	}

	public Vector3 GhostScreenPosition () {
		Camera cam = Game.instance.cam;
		// Returns screen pixel coordinates, which Explode passes to ReceiveCash as the ghost's
		// on-screen position.
		return cam.WorldToScreenPoint (transform.position);
	}

}
