/*
 * Tracks one objective in a level's mission flow. Progress is read from live game counters minus a
 * baseline taken in Prepare, and added to totalProgress carried between runs. Init sets the
 * requirement, Continue or Revert closes a run, and Solve stores the solve count through
 * Persistence. After the level's last objective, Solve unlocks the next track and restarts the
 * game.
 */
using UnityEngine;

public class MissionFlowObjective : MonoBehaviour {
    public Game game;
    public MissionFlowManager manager;
    public int index = 0;
    public int levelIndex = 0;
    public MissionFlowObjectiveType type = MissionFlowObjectiveType.Kills;
    public string text;
    public int requirement = 0;
    public int requirementIncrement = 0;
    public int originalRequirement;
    public int precisionMultiplier = 1;
    public Pickup requiredPickup = null;
    public bool cumulative = false;
    public int reward;

    public MissionFlowIndicator linkedIndicator;

    public int currentProgress = 0;
    public int totalProgress = 0;
    public int residualProgress = 0;
    public bool complete = false;
    public CarVariation[] onlyWithTheseCars;

    void Awake() {
    }

    public void Init(int previousProgress = 0) {
        currentProgress = 0;
        totalProgress = previousProgress;
        complete = false;
        residualProgress = 0;
        // The requirement grows with the track's solve count and is then scaled; for example,
        // original 10, increment 5, two solves and multiplier 1 give (10 + 5*2) * 1 = 20.
        requirement = (originalRequirement + requirementIncrement * TrackSelectionManager.GetTrackSolveCount(levelIndex)) * precisionMultiplier;
    }

    public void Prepare() {
        residualProgress = 0;

        // Cops gets no baseline, because it counts the ghosts running right now rather than a
        // running total.
        if (type != MissionFlowObjectiveType.Cops) {
            residualProgress = MeasureCurrentProgress();
        }
    }

    public void Continue() {
        // Only cumulative objectives carry progress across runs, and negative run progress is
        // clamped to zero before it is added.
        if (cumulative) totalProgress += Mathf.Max(currentProgress, 0);
        currentProgress = 0;
        Persistence.SetLevelProperty(manager.levelIndex, "solved so far", manager.currentObjectiveIndex);
        Persistence.SetLevelProperty(manager.levelIndex, "saved progress", totalProgress);
    }

    public void Revert() {
        currentProgress = 0;
    }

    public bool IsComplete() {
        // The objective is met when this run plus carried progress reaches requirement, so a
        // requirement of zero or less is met at once.
        return (currentProgress + totalProgress) >= requirement;
    }

    public void Solve() {
        totalProgress = requirement;
        residualProgress = 0;
        currentProgress = 0;
        complete = true;

        // set solve count
        if(manager.rememberProgress) manager.solvedCount = Persistence.GetLevelProperty(manager.levelIndex, "solved so far");
        ++manager.solvedCount;
        if(manager.rememberProgress) Persistence.SetLevelProperty(manager.levelIndex, "solved so far", manager.solvedCount);
        if(manager.rememberProgress) Persistence.SetLevelProperty(manager.levelIndex, "saved progress", 0);

        int objectivesCount = manager.levels[manager.levelIndex].objectives.Length;
        // The solve count wraps over the level's objectives; with 3 objectives, counts 1 and 2
        // pick indices 1 and 2, and 3 gives 0, which takes the track-advance branch.
        int iterativeIndex = manager.solvedCount % objectivesCount;

        if(iterativeIndex > 0) { 
            manager.SetCurrentObjective(manager.levelIndex, iterativeIndex);
            game.sound.receiveStar.Play();
        
            // finishLevel plays when the newly selected objective is the level's last one.
            if(iterativeIndex == objectivesCount - 1 || iterativeIndex == 0) {
                game.sound.finishLevel.Play();
            }
            
        }
        else { // highest objective in track solved, advance player to next track
            Persistence.CurrentCarID = game.car.variation.characterID;
            // After the last track this wraps to track 0, and that loop earns one extra XP below.
            int nextTrack = (manager.levelIndex + 1) % game.tracks.Length;

            game.car.variation.unlockedTracks[manager.levelIndex] = true;
            game.car.variation.unlockedTracks[nextTrack] = true;
            game.car.variation.SaveTrackUnlockStatus();

            Persistence.SetCarProperty(game.car.variation.characterID, "track index", nextTrack);
            Persistence.CurrentTrackIndex = nextTrack;
            GachaManager.instance.Hurry(false);
            GachaManager.instance.hurriedByLevelUp = true;

            game.exitCount++;

            if(nextTrack == 0) { Persistence.ExtraXP += 1; } // bonus for looping :)

            game.Restart(false, false);

            AnalyticsHelper.LogAdvanceViaExit();

            game.sound.teleport.Play();
            game.arenaTeleportCount++;

            TrackSelectionManager.instance.UpdateTrackGUI();
        }

        game.blitz.Flash();
    }

    public int MeasureCurrentProgress() {
        Game game = Game.instance;

        // An empty list counts progress for every car; otherwise only the listed car variations
        // count, and any other car measures 0.
        if(onlyWithTheseCars.Length > 0) { // only count the cars in the list
            bool found = false;

            for(int i = 0; i < onlyWithTheseCars.Length; ++i) {
                if(game.car.variation == onlyWithTheseCars[i]) { found = true; }
            }

            if(found == false) { return 0; } // no, don't count
        }

        switch(type) {
            case MissionFlowObjectiveType.Kills:
                return (game.ghostsBusted - residualProgress);
            case MissionFlowObjectiveType.Time:
                // Elapsed time is rounded up to whole seconds, so 4.2 s counts as 5 before the
                // baseline is taken off.
                return Mathf.Max(0, Mathf.CeilToInt(game.gameTime)) - residualProgress;
            case MissionFlowObjectiveType.Laps:
                if(!game.IsPlayerFlyingARocket()) {
                    // Course progress up to 1 counts nothing; for example, courseProgress 2.5 with
                    // multiplier 10 gives floor(1.5 * 10) = 15 before the baseline.
                    return Mathf.FloorToInt(Mathf.Max(0f, game.car.courseProgress - 1f) * precisionMultiplier) - residualProgress;
                }
                break;
            case MissionFlowObjectiveType.Cops:
                // Once the requirement is met, live counting stops and the stored value is kept.
                if(currentProgress < requirement) {
                    int count = 0;

                    for(int i = 0; i < Game.instance.ghosts.Count; i++) {
                        if(Game.instance.ghosts[i].running) {
                            count++;
                        }
                    }
                    
                    return count;
                }
                break;
            case MissionFlowObjectiveType.OneRocketKills:
                if(game.IsPlayerFlyingARocket()) { // measure the consecutive kill count if player is flying a rocket
                    return Mathf.Max(currentProgress, game.car.consecutiveKillCount); // yes, there might be more progress in currentProgress than in game.car.consecutiveKillCount. This happens when you complete the requirement -- consecutiveKillCount is reset to 0, but currentProgress still holds the total progress at the moment the requirement was reached
                }
                break;
        }

        // Cases that produce no live value, such as Laps while flying a rocket, leave
        // currentProgress unchanged.
        return currentProgress;
    }

    public float CalculateProgressFactor() {
        // Returns the fraction of the requirement reached, clamped to 0..1; for example, 3 current
        // plus 4 total against 10 gives 0.7.
        return Mathf.Clamp01((currentProgress + totalProgress) / (float)requirement);
    }

    public void ForceIndicatorToCurrentValue() {
        if(linkedIndicator != null) {
            Vector3 scale = linkedIndicator.progressBar.transform.localScale;
            // The bar fills by scaling its transform along x only.
            scale.x = CalculateProgressFactor();
            linkedIndicator.progressBar.transform.localScale = scale;
        }
    }
}
