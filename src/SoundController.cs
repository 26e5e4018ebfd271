/*
 * Mixes the game's looping and one-shot audio each frame from the car's speed, the game state and
 * the GUI toggles. Start caches Game.instance and the AudioSources under this object. Update then
 * mutes them from the sound toggle, sets the record noise from the music toggle, and drives the
 * tire, spark and engine loops. Screech calls and sudden speed changes both feed
 * screechAccumulator, which decays toward zero.
 */
using UnityEngine;

public class SoundController : MonoBehaviour
{
	Game game;

	public AudioSource engineStart;
	public AudioSource engineLoop;
	public float engineLoopVolume = 1f;
	public AudioSource tireLoop;
	public float tireLoopVolume = 1f;
	public AudioSource sparkLoop;
	public AudioSource horn;
	public float screechAccumulator;

	public RandomSoundTrigger laneSwitch;
	public RandomSoundTrigger moneyPickup;
	public RandomSoundTrigger weaponPickup;
	public RandomSoundTrigger travelPickup;
	public RandomSoundTrigger boarding;
	public RandomSoundTrigger teleport;

	public RandomSoundTrigger spawnGhost;
	public RandomSoundTrigger startGhost;
	public RandomSoundTrigger whoop;
	public RandomSoundTrigger click;

	public AudioSource policeChatter;
	public AudioSource helicopter;
	public AudioSource recordNoise;
	public AudioSource rocketLaunch;
	public AudioSource carUnlock;
	public AudioSource carJump;
	public AudioSource bombThrow;
	public AudioSource landmineBeeps;
	public AudioSource receiveStar;
	public AudioSource finishLevel;
	public AudioSource advance;
	public AudioSource menuWhoosh;
	public AudioSource wrong;
	public AudioSource reviveRewind;
	public AudioSource ratchet;
	public RandomSoundTrigger tickTock;
	public AudioSource channelSwitch;
	public RandomSoundTrigger bubblePop;

	AudioSource [] allSources;

	public bool mute;	

	void Start()
	{
		game = Game.instance;

		// Sources are gathered once, and inactive children are skipped by default, so sources
		// enabled later are not muted by Update.
		allSources = this.GetComponentsInChildren<AudioSource>();
	}

	void Update()
	{
		GameStates currentState = GameState.GetCurrentState();

		mute = (GUIController.instance.soundToggle.isOn == false);
		
		for (int i=0; i<allSources.Length; ++i)
		{
			allSources[i].mute = mute;
		}

		// This runs after the loop over all sources, so the music toggle alone decides
		// recordNoise.
		recordNoise.mute = (GUIController.instance.musicToggle.isOn == false);
		
		//screeching sound

		float deltaSpeed = game.car.actualSpeed - game.car.previousSpeed;
		// A per-frame speed change of 0.002 gives 500 × 0.002 - 0.5 = 0.5. Changes under 0.001 add
		// nothing.
		float deltaTrigger = Mathf.Clamp01(Mathf.Abs(500 * deltaSpeed) - 0.5f);
		screechAccumulator = Mathf.MoveTowards(Mathf.Clamp01(screechAccumulator + deltaTrigger), 0f, Time.deltaTime * 1f);

		// Tire noise also rises while speedBoost is off its target or below 1: boost 0.5 with
		// target 1 gives 0.5 × 10 + 0.5 × 0.4 = 5.2.
		float idleTireVolume = Mathf.Abs(game.car.speedBoostTarget - game.car.speedBoost) * 10f + Mathf.Max(0,(1f-game.car.speedBoost)) * 0.4f;
		tireLoop.volume = Mathf.MoveTowards(tireLoop.volume, tireLoopVolume * (screechAccumulator * game.car.speedBoost * 2f + idleTireVolume), Time.deltaTime * 8f);

		if (game.IsPlayerFlyingARocket())
		{
			tireLoop.volume = 0;
		}

		if (Random.Range(0,20) == 0)
		{
			// About one frame in 20 picks a new pitch close to 1.
			tireLoop.pitch = Random.Range(0.9583333f, 1.0434783f);
		}

		tireLoop.mute = (!game.gameStarted || game.gameOver || game.paused || mute);

		sparkLoop.mute = ((!game.car.showLeftSparks && !game.car.showRightSparks) || (game.gameOver || game.sound.mute || (currentState != GameStates.Play)));
		
		{
			// The engine is silent at boost 0.75 or below and at full volume from 1.75. Pitch at
			// boost 1.5 is 1.2.
			float engineLoudness = Mathf.Clamp01(game.car.speedBoost - 0.75f) * engineLoopVolume;
			engineLoop.volume = Mathf.MoveTowards(engineLoop.volume, engineLoudness, Time.deltaTime *20f);
			engineLoop.pitch = 1f + (game.car.speedBoost - 1f) * 0.4f;
			engineLoop.mute = (game.gameOver || game.paused || mute || (currentState == GameStates.MainMenu));
		}

		// Each frame moves the cutoff 20 percent of the way toward 2000 in the main menu, or
		// toward 500 elsewhere.
		game.menuMusicHighpass.cutoffFrequency = Mathf.Lerp(game.menuMusicHighpass.cutoffFrequency, (currentState == GameStates.MainMenu) ? 2000 : 500, 0.2f);
	}

	public void Screech()
	{
		// Each call adds 0.5, capped at 1, so two calls saturate the screech.
		screechAccumulator = Mathf.Clamp01(screechAccumulator + 0.5f);
	}
}
