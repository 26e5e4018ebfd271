// The game's scene, built in code as Unity would load it from the scene file: every object and
// component the scripts expect, their inspector values and links. Art is blank placeholders.
// Names given here are the names the console commands use (tap, hold, click).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

public static partial class SceneBuilder
{
	/// <summary>
	/// These lengths size every per-track and per-car array: three tracks and four cars.
	/// BuildWheel's four descriptions and action types, and the three availableInArenas flags per
	/// pickup, assume these counts.
	/// </summary>
	public static readonly string[] trackIDs = { "desert", "city", "snow" };
	public static readonly string[] carIDs = { "starter", "muscle", "rental", "finisher" };

	/// <summary>
	/// These fields are shared between the Build steps; each is set by an earlier step and read by
	/// later ones.
	/// </summary>
	static Game game;
	static GUIController gui;
	static Car car;
	static Pickups pickups;
	static Track[] tracks;
	static WheelCar[] wheelCars;
	static Button unlockButton;

	/// <summary>A point on the ring track, where Game.MoveBody puts a car at that phase and lane.</summary>
	public static Vector3 Ring(float phase, float lane, float height = 0)
	{
		// Phase 0 starts at angle π, lane 0 is radius 7 and lane 1 is radius 9. For example,
		// Ring(0.25, 0.5) gives ro = 1.5π and radius 8, which is (0, 0, −8); Ring(0.75, 0.5) gives
		// (0, 0, 8).
		float ro = phase * Mathf.PI * 2 + Mathf.PI;
		float radius = Mathf.Lerp(7f, 9f, lane);
		return new Vector3(radius * Mathf.Cos(ro), height, radius * Mathf.Sin(ro));
	}

	static Collider Sphere(GameObject g, float radius, bool trigger, string tag = null)
	{
		// The collider is returned so callers can set more on it, such as its centre. The tag goes
		// on the whole object.
		Collider c = g.AddComponent<Collider>();
		c.radius = radius;
		c.isTrigger = trigger;
		if (tag != null) g.tag = tag;
		return c;
	}

	public static void Build(int index)
	{
		Kit.Make("EventSystem").AddComponent<EventSystem>();
		// Only the starter car is always unlocked.
		Kit.Add<Persistence>("Persistence").alwaysUnlocked = new[] { carIDs[0] };
		Kit.Add<GameState>("GameState");

		game = Kit.Make("Game").AddComponent<Game>();
		game.variant = GameVariant.iOSFree;
		game.keyboardControls = true;
		game.trackIndex = 0;
		game.minZoom = 1;
		game.maxZoom = 2;
		game.dropHeight = 2;
		game.startingPhase = 0.5f;
		game.dailyNotifications = new[] { "Your cars miss you. Come back for a race!" };
		game.spinNotifications = new[] { "The prize wheel is ready to spin!" };

		GameObject rig = Kit.Make("Camera rig");
		game.cam = Kit.Add<Camera>("Main Camera", rig.transform);
		game.cam.tag = "MainCamera";
		game.cam.transform.localPosition = new Vector3(0, 12, -14);
		game.cam.gameObject.AddComponent<AspectRatioZoom>();
		game.cam.gameObject.AddComponent<NoiseAndScratches>();
		game.camGrayscale = game.cam.gameObject.AddComponent<Grayscale>();
		game.cam.gameObject.AddComponent<MainMenuGyro>();
		game.blitz = Kit.Make("Blitz").AddComponent<Blitz>();
		// The blitz light starts at intensity 0.
		game.blitz.gameObject.AddComponent<Light>().intensity = 0;
		game.marker = Kit.Make("Marker").transform;
		game.lightRigs = new[] { Kit.Make("Day lights"), Kit.Make("Night lights") };
		// Only the night rig carries this tag.
		game.lightRigs[1].tag = "Use Headlights";
		LightFlicker flicker = Kit.Add<LightFlicker>("Flickering light", game.lightRigs[1].transform);
		flicker.gameObject.AddComponent<Light>();
		flicker.minIntensity = 0.2f;
		flicker.maxIntensity = 0.8f;
		flicker.minInterval = 0.05f;
		flicker.maxInterval = 0.3f;
		flicker.intensityDampen = 5;

		game.sound = Kit.Add<SoundController>("Sound");
		game.music = Kit.Add<AudioSource>("Music", game.sound.transform);
		game.music.gameObject.AddComponent<AudioHighPassFilter>();
		game.musicController = game.music.gameObject.AddComponent<MusicController>();
		game.menuMusic = Kit.Add<AudioSource>("Menu music", game.sound.transform);
		game.menuMusicHighpass = game.menuMusic.gameObject.AddComponent<AudioHighPassFilter>();
		game.crashSound = Kit.Add<AudioSource>("Crash sound", game.sound.transform);
		game.smallCrashSound = Kit.Add<AudioSource>("Small crash sound", game.sound.transform);
		game.boostParticles = Kit.Add<ParticleSystem>("Boost particles");

		// The order matters. BuildWorld sets pickups, tracks, car and unlockButton.
		// BuildMissionFlow reads tracks and pickups. BuildGui makes the panels and arrays that
		// BuildWheel and BuildExtras extend. BuildWheel makes wheelCars for the carousels.
		BuildWorld();
		BuildMissionFlow();
		BuildServices();
		BuildGui();
		BuildWheel();
		BuildExtras();
		// This comes last so every link set above is kept. If holeInTheGround is still empty, it
		// is created here and then hidden.
		Kit.Fill(game);
		game.holeInTheGround.SetActive(false);
	}

	static void BuildWorld()
	{
		pickups = Kit.Make("Pickups").AddComponent<Pickups>();
		pickups.game = game;
		game.pickupManager = pickups;
		// Pickups appear at the start line: the manager turned half round puts its children there.
		pickups.transform.eulerAngles = new Vector3(0, 180, 0);
		// Money is worth 100 with occurrence multiplier 3; the rocket needs 2 laps and the grenade
		// 1.
		Pickup money = MakePickup("Money pickup", PickupType.Money, p => { p.value = 100; p.occurenceMultiplier = 3; });
		Pickup rocket = MakePickup("Rocket pickup", PickupType.Special, p => { p.specialType = SpecialPickupType.Rocket; p.minArenaLaps = 2; });
		Pickup grenade = MakePickup("Grenade pickup", PickupType.Special, p => { p.specialType = SpecialPickupType.Grenade; p.minArenaLaps = 1; });
		Pickup collectable = MakePickup("Star pickup", PickupType.Collectable, null);
		var travel = new List<Pickup>();
		for (int i = 0; i < 2; i++) travel.Add(MakePickup("Ticket pickup " + i, PickupType.Travel, p => p.minArenaLaps = 1));
		// This uses the Concat below, giving money, rocket, grenade, star, ticket 0, ticket 1;
		// later steps pick pickups by these indices.
		pickups.pickups = new[] { money, rocket, grenade, collectable }.Concat(travel);

		// This is an inactive grenade object tagged Item, linked as the grenade pickup's
		// throwable.
		Item grenadeItem = Kit.Make("Grenade", null, false).AddComponent<Item>();
		Sphere(grenadeItem.gameObject, 0.25f, false, "Item");
		grenade.specialItemToThrow = grenadeItem;

		// The exit opens once the track's tickets are collected; it spans every lane.
		pickups.exit = Kit.Make("Exit", null, false);
		// Ring(0.25, 0.5) is (0, 0, −8). Lanes from radius 7 to 9 lie within 1 unit of radius 8,
		// inside the 1.4 radius.
		pickups.exit.transform.position = Ring(0.25f, 0.5f);
		Sphere(pickups.exit, 1.4f, true, "Exit");
		GameObject spawnPoint = Kit.Make("New cop spot");
		// The spawn spot sits opposite the exit, at (0, 0, 8).
		spawnPoint.transform.position = Ring(0.75f, 0.5f);
		Sphere(spawnPoint, 1.4f, true, "Add New Ghost");

		tracks = new Track[trackIDs.Length];
		// One inactive advert and its button are shared by every track.
		GameObject unlockAdvert = Kit.Make("Unlock advert", null, false);
		unlockButton = Kit.Button("Unlock track", unlockAdvert.transform, () => Advertising.instance.TapUnlockTrackForCash());
		for (int t = 0; t < tracks.Length; t++)
		{
			Track track = Kit.Make("Track " + trackIDs[t]).AddComponent<Track>();
			track.trackID = trackIDs[t];
			track.fogMultiplier = 1;
			// t / 2 gives 0, 0.5 and 1, so the sky goes from blue to white across the tracks.
			track.skyColor = Color.Lerp(Color.blue, Color.white, t / 2f);
			track.fogColor = Color.gray;
			// Only the city track is flipped. Cash multipliers are 1, 2 and 3.
			track.flipped = t == 1;
			track.cashMultiplier = 1 + t;
			// Each track gets its own array holding the same two tickets.
			track.winConditions = travel.ToArray();
			track.conditionMascots = new[] { Kit.Make("Ticket mascot 0", track.transform), Kit.Make("Ticket mascot 1", track.transform) };
			track.unlockableMainMenuAdvertisments = new[] { unlockAdvert };
			Kit.Add<CircularSaw>("Saw", track.transform);
			tracks[t] = track;
		}
		game.tracks = tracks;
		// Each pickup gets one flag per track, set after the tracks exist.
		foreach (Pickup p in pickups.pickups) p.availableInArenas = new[] { true, true, true };

		car = Kit.Make("Car").AddComponent<Car>();
		car.tag = "Player";
		car.game = game;
		game.car = car;
		car.gameObject.AddComponent<Rigidbody>().isKinematic = true;
		// The car has a solid collider on its body and a trigger child tagged Player, both of
		// radius 0.4.
		Sphere(car.gameObject, 0.4f, false);
		Sphere(Kit.Make("Car trigger", car.transform), 0.4f, true, "Player");
		car.speedAdd = 0.01f;
		car.fire = Kit.Make("Fire", car.transform);
		car.fire.AddComponent<ParticleSystem>();
		car.smoke = Kit.Make("Smoke", car.transform);
		car.smoke.AddComponent<ParticleSystem>();
		car.specialModel = Kit.Make("Rocket", car.transform, false);
		car.specialBody = car.specialModel.AddComponent<Rigidbody>();
		car.specialBody.isKinematic = true;
		Sphere(car.specialModel, 0.4f, true, "Player");
		car.specialSpinner = Kit.Make("Rocket spinner", car.specialModel.transform).transform;
		car.carriedItemsPivot = Kit.Make("Carried items").transform;
		// The carried grenade and its indicator start inactive and are linked to the grenade
		// pickup below.
		car.carriedItems = new[] { Kit.Make("Carried grenade", car.carriedItemsPivot, false) };
		car.buttonIndicators = new[] { Kit.Make("Grenade indicator", car.transform, false) };
		grenade.carriedOnCarObject = car.carriedItems[0];
		grenade.carriedButtonIndicator = car.buttonIndicators[0];
		car.repairSpeedMultiplierByLVL = new[] { 1f, 1.5f, 2f };
		car.carModels = new GameObject[0];
		// The jump curve rises from 0 to 1 at half time and returns to 0.
		car.jumpCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0));
		// Fill comes after the explicit links, so only empty fields get objects.
		Kit.Fill(car);
		Kit.Add<FollowPositionAndRotation>("Car shadow").of = car.transform;

		Ghost cop = Kit.Make("Cop", null, false).AddComponent<Ghost>();
		cop.tag = "Ghost";
		cop.rb = cop.gameObject.AddComponent<Rigidbody>();
		cop.rb.isKinematic = true;
		Sphere(cop.gameObject, 0.4f, false);
		// The cop is filled first because signalMesh is read two lines down.
		Kit.Fill(cop);
		// There are thirteen materials, "Signal 0" to "Signal 12".
		var signals = new Material[13];
		for (int i = 0; i < signals.Length; i++) signals[i] = new Material { name = "Signal " + i };
		cop.signalMesh.sharedMaterials = signals;
		PoliceLights lights = Kit.Add<PoliceLights>("Police lights", cop.transform);
		lights.flipping = true;
		lights.flippingInterval = 0.25f;
		lights.x = true;
		lights.flipThis = lights.transform;
		game.ghostPrefab = cop;
		game.explosionPrefab = Kit.Make("Explosion", null, false);
		game.poofPrefab = Kit.Make("Poof", null, false);
		// One guide sits under a "Guides" object, which becomes guideParent.
		game.guides = new[] { Kit.Make("Swipe guide", Kit.Make("Guides").transform) };
		game.guideParent = game.guides[0].transform.parent.gameObject;
	}

	/// <summary>
	/// This returns a new array with a's items followed by b's.
	/// </summary>
	static T[] Concat<T>(this T[] a, IEnumerable<T> b) { var l = new List<T>(a); l.AddRange(b); return l.ToArray(); }

	static Pickup MakePickup(string name, PickupType type, System.Action<Pickup> setUp)
	{
		// pickups must already be set, so this works only after BuildWorld's first lines.
		// minArenaLaps is reset to 0 before setUp so setUp can override it.
		Pickup p = Kit.Make(name, pickups.transform, false).AddComponent<Pickup>();
		p.type = type;
		p.minArenaLaps = 0;
		// The pickup floats 3 units up (Pickups.SpawnNewPickup); its contact reaches the road, and
		// only its own lane (lanes are half a unit apart, the car's contact is 0.2).
		Sphere(p.gameObject, 0.25f, false, "Pickup").center = new Vector3(0, -3, 0);
		if (setUp != null) setUp(p);
		return p;
	}

	static void BuildMissionFlow()
	{
		MissionFlowManager flow = Kit.Add<MissionFlowManager>("Mission flow");
		// Add has filled the flow's empty links, so exitSign exists here.
		flow.exitSign.SetActive(false);
		var levels = new MissionFlowLevel[tracks.Length];
		// Index 3 is the star pickup.
		Pickup star = pickups.pickups[3];
		for (int t = 0; t < tracks.Length; t++)
		{
			levels[t] = new MissionFlowLevel();
			// Each track gets five objectives, named for example "desert objective 0" to "desert
			// objective 4".
			levels[t].objectives = new[] {
				Objective(flow, t, 0, MissionFlowObjectiveType.Laps, "Drive 2 laps", 2, null),
				Objective(flow, t, 1, MissionFlowObjectiveType.CashObtained, "Earn $200", 200, null),
				Objective(flow, t, 2, MissionFlowObjectiveType.Kills, "Bust a cop", 1, null),
				Objective(flow, t, 3, MissionFlowObjectiveType.Laps, "Collect a star", 1, star),
				Objective(flow, t, 4, MissionFlowObjectiveType.Advance, "Take the exit", 0, null),
			};
		}
		flow.levels = levels;
	}

	static MissionFlowObjective Objective(MissionFlowManager flow, int track, int i, MissionFlowObjectiveType type, string text, int requirement, Pickup required)
	{
		MissionFlowObjective o = Kit.Make(trackIDs[track] + " objective " + i, flow.transform).AddComponent<MissionFlowObjective>();
		o.game = game;
		o.type = type;
		o.text = text;
		o.originalRequirement = requirement;
		// Integer division gives 2 → 1, 200 → 100, 1 → 0 and 0 → 0.
		o.requirementIncrement = requirement / 2;
		o.reward = 100;
		o.requiredPickup = required;
		o.linkedIndicator = Kit.Add<MissionFlowIndicator>("Objective indicator", o.transform);
		return o;
	}

	static void BuildServices()
	{
		Kit.Add<HighscoreHelper>("Highscores");
		Kit.Add<LeaderboardsHelper>("Leaderboards");
		// Each service is added with Add, so its empty links are filled.
		Kit.Add<AnalyticsHelper>("Analytics").sendLegacyEvents = true;
		Advertising ads = Kit.Add<Advertising>("Advertising");
		ads.usingInterstitials = true;
		// Interstitial delays are 60 and 120.
		ads.interstitialDelays = new[] { 60, 120 };
		Kit.Add<PurchaseHelper>("Purchases");
		Kit.Add<NotificationHelper>("Notifications");
		game.scoreDisplay = Kit.Add<ScoreDisplay>("Score display");
	}
}
