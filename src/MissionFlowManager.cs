using UnityEngine;

/// <summary>
/// Holds each track's chain of objectives and the current one. While a run is played it measures
/// the current objective every step and solves it once complete; MissionFlowObjective.Solve then
/// moves on to the next objective or, after the last one, to the next track.
/// </summary>
public class MissionFlowManager : MonoBehaviour {
	public static MissionFlowManager instance;

	// One entry per track, at the track's index.
	public MissionFlowLevel[] levels;
	// Shown while the current objective is to take the exit.
	public GameObject exitSign;
	// Saves the current objective and its progress per track (Persistence level properties), so a
	// game over or a new session carries on where the player left off.
	public bool rememberProgress = true;

	[System.NonSerialized] public MissionFlowObjective currentObjective;
	[System.NonSerialized] public int levelIndex = 0;
	[System.NonSerialized] public int currentObjectiveIndex = 0;
	// Objectives solved on this track, across loops; modulo the chain length it is the current
	// index.
	[System.NonSerialized] public int solvedCount = 0;
	// Set by Game.GameOver, cleared by GUIController.TapReset.
	[System.NonSerialized] public bool firstCrash = false;

	bool indicatorsIn = true;

	void Awake() {
		instance = this;

		for(int i = 0; i < levels.Length; i++) {
			MissionFlowObjective[] objectives = GetObjectives(i);

			for(int j = 0; j < objectives.Length; j++) {
				objectives[j].manager = this;
				objectives[j].levelIndex = i;
				objectives[j].index = j;

				// The inspector's requirement is the base that Init grows with each solve of the
				// track; originalRequirement keeps it when the scene set only requirement.
				if(objectives[j].originalRequirement == 0) {
					objectives[j].originalRequirement = objectives[j].requirement;
				}
			}
		}
	}

	/// <summary>
	/// Makes the track's current objective (the saved one when remembering progress) the current
	/// one. Runs pass prepare true, so progress counts from the moment the run is played; menus
	/// pass false and only show the objective.
	/// </summary>
	public void Init(int trackIndex, bool prepare = true) {
		// Without saving, the place in the chain is kept in memory for the track being played.
		if(!rememberProgress && trackIndex != levelIndex) {
			solvedCount = 0;
		}

		levelIndex = trackIndex;

		if(rememberProgress) {
			solvedCount = Persistence.GetLevelProperty(levelIndex, "solved so far");
		}

		MissionFlowObjective[] objectives = GetObjectives(levelIndex);

		if(objectives.Length == 0) {
			currentObjective = null;
			currentObjectiveIndex = 0;
			RefreshIndicators();
			return;
		}

		bool running = prepare && IsRunUnderway();

		if(running) {
			indicatorsIn = true;
		}

		SetCurrentObjective(levelIndex, solvedCount % objectives.Length, running);
	}

	/// <summary>
	/// Makes objective index of the level current, with its saved progress (none when not
	/// remembering). During a run it is prepared at once, so only progress made from now counts.
	/// </summary>
	public void SetCurrentObjective(int level, int index) {
		SetCurrentObjective(level, index, IsRunUnderway());
	}

	void SetCurrentObjective(int level, int index, bool prepare) {
		levelIndex = level;
		currentObjectiveIndex = index;
		currentObjective = GetObjectives(level)[index];

		if(currentObjective.game == null) {
			currentObjective.game = Game.instance;
		}

		currentObjective.Init(rememberProgress ? Persistence.GetLevelProperty(level, "saved progress") : 0);

		if(prepare) {
			currentObjective.Prepare();
		}

		RefreshIndicators();
		SnapIndicator();
	}

	/// <summary>
	/// Brings the current objective's indicator in; instant also sets its bar to the current
	/// progress at once.
	/// </summary>
	public void ForceEnterIndicators(bool instant) {
		indicatorsIn = true;
		RefreshIndicators();

		if(instant) {
			SnapIndicator();
		}
	}

	/// <summary>
	/// Takes the indicators out until they are entered again or a run starts.
	/// </summary>
	public void HideIndicators() {
		indicatorsIn = false;
		RefreshIndicators();
	}

	/// <summary>
	/// Counts a consumed pickup when it is the one the current objective requires.
	/// </summary>
	public void NotifyOfPickupConsumption(Pickup pickup) {
		if(pickup == null || !currentObjective || currentObjective.requiredPickup != pickup) {
			return;
		}

		if(GameState.GetCurrentState() == GameStates.Play) {
			currentObjective.currentProgress++;
		}
	}

	void FixedUpdate() {
		if(!currentObjective || GameState.GetCurrentState() != GameStates.Play) {
			return;
		}

		Game game = Game.instance;

		if(game.gameOver || game.rewinding) {
			return;
		}

		// Objectives that ask for a pickup count pickups (NotifyOfPickupConsumption), cash ones
		// are fed by Game.ReceiveCash; MeasureCurrentProgress hands those back unchanged.
		if(currentObjective.requiredPickup == null) {
			currentObjective.currentProgress = currentObjective.MeasureCurrentProgress();
		}

		// Advance is solved only by the car entering the exit (Car.OnTriggerEnter).
		if(currentObjective.type != MissionFlowObjectiveType.Advance && currentObjective.IsComplete()) {
			game.objectivesAchievedInPlay++;
			currentObjective.Solve();
		}
	}

	void Update() {
		RefreshIndicators();

		if(exitSign != null) {
			bool showExitSign = currentObjective && currentObjective.type == MissionFlowObjectiveType.Advance && GameState.GetCurrentState() == GameStates.Play;

			if(exitSign.activeSelf != showExitSign) {
				exitSign.SetActive(showExitSign);
			}
		}
	}

	bool IsRunUnderway() {
		GameStates state = GameState.GetCurrentState();
		return state == GameStates.Play || state == GameStates.Pause;
	}

	MissionFlowObjective[] GetObjectives(int level) {
		if(level < 0 || level >= levels.Length || levels[level] == null || levels[level].objectives == null) {
			return new MissionFlowObjective[0];
		}

		return levels[level].objectives;
	}

	/// <summary>
	/// Only the current objective's indicator is active, and only while the indicators are in and
	/// the screen is one of the track's (not the main menu, bribe machine or gacha).
	/// </summary>
	void RefreshIndicators() {
		GameStates state = GameState.GetCurrentState();
		bool show = indicatorsIn && currentObjective &&
			state != GameStates.MainMenu &&
			state != GameStates.BribeTheGame &&
			state != GameStates.SpinTheWheel;

		MissionFlowIndicator currentIndicator = currentObjective ? currentObjective.linkedIndicator : null;

		for(int i = 0; i < levels.Length; i++) {
			MissionFlowObjective[] objectives = GetObjectives(i);

			for(int j = 0; j < objectives.Length; j++) {
				MissionFlowIndicator indicator = objectives[j].linkedIndicator;

				if(indicator != null && indicator != currentIndicator && indicator.gameObject.activeSelf) {
					indicator.gameObject.SetActive(false);
				}
			}
		}

		if(currentIndicator != null && currentIndicator.gameObject.activeSelf != show) {
			currentIndicator.gameObject.SetActive(show);
		}

		SlidingTransform group = GUIController.instance ? GUIController.instance.objectiveIndicatorGroupSlidingTransform : null;

		if(group != null) {
			group.isItIn = show;
		}
	}

	void SnapIndicator() {
		if(!currentObjective) {
			return;
		}

		// CalculateProgressFactor divides by the requirement, which an Advance objective may leave
		// at zero; the indicator shows such an objective as a full bar.
		if(currentObjective.requirement > 0) {
			currentObjective.ForceIndicatorToCurrentValue();
		} else if(currentObjective.linkedIndicator != null && currentObjective.linkedIndicator.progressBar != null) {
			Vector3 scale = currentObjective.linkedIndicator.progressBar.localScale;
			scale.x = 1f;
			currentObjective.linkedIndicator.progressBar.localScale = scale;
		}
	}
}
