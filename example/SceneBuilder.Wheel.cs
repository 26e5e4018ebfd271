// The car wheel (WheelCarSelector, its cars and their variations on the player's car), and the
// gacha, bribe machine, carousels, mission, debug panel and decorations.
using UnityEngine;
using UnityEngine.UI;

public static partial class SceneBuilder
{
	static void BuildWheel()
	{
		// The wheel stands on a stage appended to carSelectionSlidingTransforms, which BuildGui
		// must already have created.
		WheelCarSelector selector = Kit.Make("Car wheel", Stage("Wheel stage", ref gui.carSelectionSlidingTransforms)).AddComponent<WheelCarSelector>();
		selector.pivotRotationSpeed = 360;
		selector.swipeSpeedMultiplier = 360;
		selector.maximumSwipeSpeed = 30;
		selector.swipeFrictionCoefficient = 0.5f;
		selector.swipeSpeedDecayRate = 0.1f;
		selector.swipeSpeedClickDecayRate = 0.5f;
		selector.selectionMagneticFactor = 0.2f;
		selector.movementThresholdDegrees = 5;
		selector.wheelArrowBumpDegrees = 10;
		// Index 0 is the car selection panel from BuildGui; the stage was appended after it.
		Transform panel = gui.carSelectionSlidingTransforms[0].transform;
		selector.goButton = Kit.Button("GO", panel, selector.TapGO);
		selector.goButton.gameObject.AddComponent<FlashButtonColor>().flashColor = Color.green;
		selector.buyButton = Kit.Button("Buy", panel, selector.TapBuy);
		selector.rentButton = Kit.Button("Rent", panel, selector.TapRent);
		selector.fixButton = Kit.Button("Fix", panel, selector.TapFix);
		selector.adForCashButton = Kit.Button("Watch ad for more cash", panel, () => Advertising.instance.TapWatchAdForCash());
		selector.buyPrice = Kit.Add<Text>("Buy price", selector.buyButton.transform);
		selector.rentPrice = Kit.Add<Text>("Rent price", selector.rentButton.transform);
		selector.fixPrice = Kit.Add<Text>("Fix price", selector.fixButton.transform);
		selector.fixTime = Kit.Add<Text>("Fix time", selector.fixButton.transform);
		selector.xpBadge = Kit.Make("XP badge", panel);
		selector.xpBadgeLabel = Kit.Add<Text>("XP needed", selector.xpBadge.transform);
		selector.unlockNotice = Kit.Make("Unlocked on finish", panel);
		Kit.Add<Text>("Notice", selector.unlockNotice.transform).text = "Finish every track to unlock";
		// The selector is filled before the cars are built, because the loop parents each wheel
		// car under selector.pivot.
		Kit.Fill(selector);

		// One free car, one to buy, one to rent and one unlocked by finishing every track.
		string[] descriptions = { "Your first ride", "Fast and loud", "Yours for one run", "For the finishers" };
		// descriptions and the action-type list hold four entries each, matching carIDs index by
		// index.
		wheelCars = new WheelCar[carIDs.Length];
		for (int i = 0; i < carIDs.Length; i++)
		{
			// Each variation is a child of the player car made in BuildWorld.
			CarVariation v = Kit.Make("Car model " + carIDs[i], car.transform).AddComponent<CarVariation>();
			v.characterID = carIDs[i];
			v.description = descriptions[i];
			// Per car, the unlock price is 1000 for starter, 500 for muscle, 1000 for rental and
			// 1000 for finisher. Only muscle needs 1 XP. Speed multipliers run 1.0, 1.1, 1.2 and
			// 1.3.
			v.unlockPrice = i == 1 ? 500 : 1000;
			v.rentPrice = 200;
			v.repairPrice = 100;
			v.rentalCar = i == 2;
			v.unlockedOnFinish = i == 3;
			v.minXP = i == 1 ? 1 : 0;
			v.speedMultiplier = 1 + 0.1f * i;
			v.actionType = new[] { CarActionType.Turbo, CarActionType.SlowMotion, CarActionType.Rewind, CarActionType.Energize }[i];
			v.actionTriggerThreshold = 0.25f;
			// Each car gets one flag per track, and all of them start false.
			v.unlockedTracks = new bool[trackIDs.Length];
			v.itemHolder = Kit.Make("Item holder", v.transform).transform;
			v.itemHolder.localPosition = new Vector3(0, 1, -3);
			// 44100 samples at 44100 Hz gives a one-second horn.
			v.hornClip = AudioClip.Create("Horn " + carIDs[i], 44100, 1, 44100, false);
			if (i == 1)
			{
				// Only the muscle car gets a paint job: a MeshRenderer with one Body material and
				// one Flames replacement, using index 0.
				PaintJob paint = v.gameObject.AddComponent<PaintJob>();
				paint.paintTarget = v.gameObject.AddComponent<MeshRenderer>();
				paint.paintTarget.sharedMaterials = new[] { new Material { name = "Body" } };
				paint.replacements = new[] { new Material { name = "Flames" } };
				paint.replaceAllMaterialsWithIndex = 0;
			}

			WheelCar w = Kit.Make("Wheel car " + carIDs[i], selector.pivot).AddComponent<WheelCar>();
			w.actualCar = v;
			w.fixable = true;
			// The cars are spread evenly round the pivot; four cars stand at 0, 90, 180 and 270
			// degrees.
			w.transform.localEulerAngles = new Vector3(0, i * 360f / carIDs.Length, 0);
			// The tappable child is named "Car " plus the ID, such as "Car muscle", which is the
			// name the click command takes.
			Kit.Make("Car " + carIDs[i], w.transform).AddComponent<WheelCarTap>();
			wheelCars[i] = w;
		}
		selector.wheelCars = wheelCars;

		// Add fills the grid's empty links.
		MenuGridManager grid = Kit.Add<MenuGridManager>("Menu grid");
		gui.menuGridManager = grid;
	}

	static void BuildExtras()
	{
		// The gacha and its rigged prize wheel.
		GachaManager gacha = Kit.Make("Gacha").AddComponent<GachaManager>();
		// 6 × 60 gives 360.
		gacha.displayWaitDuration = 6 * 60;
		gacha.hurryPricePerSecond = 1;
		gacha.gachaSlider = Panel("Gacha slider");
		gacha.gachaButton = Kit.Button("Gacha", gacha.gachaSlider.transform, gacha.TapGacha);
		gacha.watchAdToHurryGacha = Kit.Button("Watch ad to hurry", gacha.gachaSlider.transform, () => Advertising.instance.TapWatchAdToHurry());
		gacha.onColor = Color.yellow;
		gacha.midColor = Color.white;
		gacha.offColor = Color.gray;
		// Fill runs first because the next two lines use gacha.wheel and gacha.wheelPivotSlider.
		Kit.Fill(gacha);
		// The wheel is moved under the pivot slider, keeping its local position.
		gacha.wheel.transform.SetParent(gacha.wheelPivotSlider.transform, false);
		gacha.wheel.name = "Prize wheel";
		// Items and wheel labels share one order, one per prize, and every item is worth 250.
		GachaItemTypes[] prizes = { GachaItemTypes.Cash, GachaItemTypes.TestDrive, GachaItemTypes.UnlockCar, GachaItemTypes.FullRepairs, GachaItemTypes.TryAgain };
		gacha.regularItems = new GachaItem[prizes.Length];
		gacha.giftLabels = new Text[prizes.Length];
		for (int i = 0; i < prizes.Length; i++)
		{
			GachaItem item = Kit.Add<GachaItem>("Prize " + prizes[i], gacha.transform);
			item.type = prizes[i];
			item.value = 250;
			item.friendlyName = prizes[i].ToString();
			gacha.regularItems[i] = item;
			gacha.giftLabels[i] = Kit.Add<Text>("Prize label " + i, gacha.wheel.transform);
			gacha.giftLabels[i].text = item.friendlyName;
		}
		// The cash prize is both the forced first item and the default.
		gacha.forcedFirstItems = new[] { gacha.regularItems[0] };
		gacha.defaultItem = gacha.regularItems[0];

		// The bribe slot machine: three wheels, each stopped by its own button.
		BribeMachine bribe = Kit.Make("Bribe machine", Stage("Bribe stage", ref gui.bribeSlidingTransforms)).AddComponent<BribeMachine>();
		bribe.initialSpeed = 1;
		bribe.speedIncreaseRate = 0.1f;
		bribe.maxSpeed = 3;
		bribe.pricesPerLvl = new[] { 50, 100, 200 };
		Kit.Fill(bribe);
		gui.bribeMachine = bribe;
		Sprite[] faces = { new Sprite { name = "Cherry" }, new Sprite { name = "Bell" }, new Sprite { name = "Badge" }, new Sprite { name = "Seven" } };
		bribe.wheels = new BribeWheel[3];
		for (int w = 0; w < bribe.wheels.Length; w++)
		{
			BribeWheel wheel = Kit.Make("Bribe wheel " + w, bribe.transform).AddComponent<BribeWheel>();
			wheel.machine = bribe;
			// Wheel speeds are 90, 120 and 150.
			wheel.speed = 90 + 30 * w;
			// Both arrays take their length from the wheel's own elementCount, which is not set
			// here.
			wheel.elementSprites = new SpriteRenderer[wheel.elementCount];
			wheel.initialSpriteSequence = new Sprite[wheel.elementCount];
			for (int e = 0; e < wheel.elementCount; e++)
			{
				wheel.elementSprites[e] = Kit.Make("Slot " + e, wheel.transform).AddComponent<SpriteRenderer>();
				// Faces repeat in order; six slots would get Cherry, Bell, Badge, Seven, Cherry,
				// Bell.
				wheel.initialSpriteSequence[e] = faces[e % faces.Length];
			}
			// Badge and Seven are the winning faces.
			wheel.winningSprites = new System.Collections.Generic.List<Sprite> { faces[2], faces[3] };
			bribe.wheels[w] = wheel;
			// The stop buttons, named "Stop 0" to "Stop 2", are children of the machine, and each
			// is tied to its own wheel.
			BribeStopButton stop = Kit.Make("Stop " + w, bribe.transform).AddComponent<BribeStopButton>();
			stop.gameObject.AddComponent<MeshRenderer>();
			stop.gameObject.AddComponent<SlidingTransform>();
			stop.machine = bribe;
			stop.wheel = wheel;
			Kit.Fill(stop);
			// The colour cycle tints slot 0 between white and yellow.
			CycleSpriteColor cycle = wheel.gameObject.AddComponent<CycleSpriteColor>();
			cycle.sprite = wheel.elementSprites[0];
			cycle.colors = new[] { Color.white, Color.yellow };
		}

		// The carousels of the main menu: cars and tracks, at the bottom of the screen.
		game.carCrousel = Carousel("Car carousel", false, 0, 0.1f, carIDs);
		game.trackCarousel = Carousel("Track carousel", true, 0.1f, 0.2f, trackIDs);
		// Characters match wheelCars and tracks index by index, so BuildWheel and BuildWorld must
		// already have run.
		for (int i = 0; i < carIDs.Length; i++) game.carCrousel.characters[i].actualCar = wheelCars[i].actualCar;
		for (int i = 0; i < trackIDs.Length; i++) game.trackCarousel.characters[i].actualTrack = tracks[i];

		// A mission: its ruleset draws money, then grenades from the second lap.
		MissionControl control = Kit.Make("Mission control").AddComponent<MissionControl>();
		Mission mission = Kit.Make("Cop hunt", control.transform).AddComponent<Mission>();
		mission.description = "Bust 2 cops within 3 laps";
		mission.lapCondition = 3;
		mission.killCondition = 2;
		// The mission's arena is the desert track.
		mission.arena = tracks[0].gameObject;
		mission.ruleset = mission.gameObject.AddComponent<PickupRuleset>();
		// Indices follow BuildWorld's pickup order: 0 money, 1 rocket, 2 grenade, 3 star, 4 and 5
		// tickets.
		mission.ruleset.rules = new[] {
			new PickupRule { startingLap = 0, multiplier = 2, pickup = pickups.pickups[0] },
			new PickupRule { startingLap = 2, multiplier = 1, pickup = pickups.pickups[2] },
		};

		Kit.Make("Debug panel").AddComponent<DebugHelper>();
	}

	static CharacterCarousel Carousel(string name, bool tracks, float minY, float maxY, string[] ids)
	{
		CharacterCarousel carousel = Kit.Make(name).AddComponent<CharacterCarousel>();
		carousel.isTrackSelector = tracks;
		carousel.swipeMaskMinY = minY;
		carousel.swipeMaskMaxY = maxY;
		carousel.selectedVerticalPosition = 1;
		carousel.unselectedScale = 0.7f;
		carousel.spinSpeed = 90;
		carousel.firstDragThreshold = 0.05f;
		carousel.laterDragThreshold = 0.1f;
		carousel.slider = Kit.Make("Slider", carousel.transform).transform;
		carousel.characters = new CarouselCharacter[ids.Length];
		for (int i = 0; i < ids.Length; i++)
		{
			CarouselCharacter c = Kit.Make(name + " " + ids[i], carousel.slider).AddComponent<CarouselCharacter>();
			c.characterID = ids[i];
			// Prices run 0, 500, 1000, 1500 and positions x = 0, 2, 4, 6 along the slider.
			c.price = 500 * i;
			c.transform.localPosition = new Vector3(2 * i, 0, 0);
			c.spinner = Kit.Make("Spinner", c.transform).transform;
			c.waver = Kit.Make("Waver", c.transform).transform;
			carousel.characters[i] = c;
		}
		// The buttons are named after the carousel, such as "Car carousel next".
		carousel.previousButton = Kit.Button(name + " previous", carousel.transform, carousel.ClickPrevious);
		carousel.nextButton = Kit.Button(name + " next", carousel.transform, carousel.ClickNext);
		// Fill comes last, so the slider, characters and buttons set above are kept.
		Kit.Fill(carousel);
		return carousel;
	}
}
