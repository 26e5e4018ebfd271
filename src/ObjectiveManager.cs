/*
 * Singleton that owns the Objective children and decides which of them are shown on the fixed set
 * of ObjectiveIndicator panels. In cash mode it fills free panels with unlocked objectives
 * available on the current arena, least-solved first. In star mode it works through a fixed pool
 * of star objectives, and emptying that pool, or bribing away the last star, advances the level.
 * Init calls BailOut, optionally InitStarMode, then FillObjectiveList and UpdateIndicators, which
 * binds objectives to empty panels. After a race, RefreshObjectives banks progress, solves
 * achieved objectives with timed flashes, purges them, and then levels up or refills. Star
 * progress lives in currentStarStatus and is mirrored into the StarIndicator.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
// Deal exclusively with ObjectiveIndicators

// Represents the status of each star at the end of the run (Absent/Bribed/Won)
public enum StarStatus
{
    Absent,
    Bribed,
    Won,
    COUNT
}

public class ObjectiveManager : MonoBehaviour {
    /// <summary>
    /// Assigned in Awake; ObjectiveIndicator.GoToState reads isInStarMode through it.
    /// </summary>
    public static ObjectiveManager instance;
    public bool debug;
    [Header("Tweakables")]
    public int[] starsRequiredPerArena;
    public int firstBribeCost;
    public int bribeCostIncrement;
    public int paidLevelUpReward = 1000;
    public int freeLevelUpReward = 250;
    public float freeCashObjectiveRewardMultiplier = 0.5f;

    [Header("Innards")]
    public ObjectiveIndicator[] objectiveIndicators;
    public Objective[] objectives;
    public StarIndicator starIndicator;

    [Header("Variables")]
    public bool isInStarMode = false;
    public List<Objective> currentObjectives;
    public List<Objective> starObjectives;
    public List<Objective> solvedStarObjectives;
    public StarStatus[] currentStarStatus;
    public int currentBribeCost = 0;
    public bool firstCrash = false;
    /// <summary>
    /// Only built when debug is on, by UpdateDescription.
    /// </summary>
    string missionDescription;

	void Awake() {
        instance = this;
        // Without an argument, GetComponentsInChildren returns only active components. The
        // back-reference is what ObjectiveIndicator.CalculateTargetY uses to find its slot.
        objectives = GetComponentsInChildren<Objective>();
        foreach (Objective o in objectives)
        {
            o.manager = this;
        }
	}

    // Called when the run ends, determines star mode or regular mode for this go-through
    public void Init(bool intoStarMode)
    {
        // Clears the lists first, so InitStarMode and FillObjectiveList start from empty.
        BailOut();
        isInStarMode = intoStarMode;
        if (isInStarMode) InitStarMode();
        firstCrash = false;
        FillObjectiveList(true);
        UpdateIndicators();
    }

    public void BailOut()
    {
        // Replaces the lists with new ones and detaches every panel. Each detached panel returns
        // itself to Unused on its next Update.
        currentObjectives = new List<Objective>();
        starObjectives = new List<Objective>();
        solvedStarObjectives = new List<Objective>();
        foreach (ObjectiveIndicator o in objectiveIndicators)
        {
            o.currentObjective = null;
        }
    }

    /// <summary>
    /// Solves the first current objective and removes it from the list. Its panel keeps the
    /// objective until PurgeMarkedObjectives detaches panels whose objective reports CanBeRemoved.
    /// Returns false when no objective is shown.
    /// </summary>
    public bool GetStarFromBribe()
    {
        if (currentObjectives.Count > 0)
        {
            Objective curr = currentObjectives[0];
            curr.Solve();
            currentObjectives.RemoveAt(0);
            UpdateIndicators();
            PurgeMarkedObjectives();
            // Once every star slot is filled, star mode ends and the level advances immediately.
            if (CountRemainingStars() == 0)
            {
                // Done with star mode
                EndStarMode();
                NextLVL();
            }
            return true;
        }
        return false;
    }

    public bool GiveStarBack()
    {
        if (solvedStarObjectives.Count > 0)
        {
            // Works last-in, first-out on solved stars. Prepare(true) clears residual progress,
            // and the objective's panel, if one still holds it, is sent back to Menu before the
            // star slot is revoked.
            Objective curr = solvedStarObjectives[solvedStarObjectives.Count - 1];
            curr.Prepare(true);
            curr.markedForRemoval = false;
            SendObjectiveIndicatorToState(curr, ObjectiveIndicatorState.Menu);
            currentObjectives.Add(curr);
            solvedStarObjectives.RemoveAt(solvedStarObjectives.Count - 1);
            RevokeStar();
            UpdateIndicators();
            return true;
        }
        return false;
    }

    public void FillObjectiveList(bool clearResidualValues)
    {
        int lvl = Persistence.LVL;
        // Fills only the free panels. For example, 3 indicators and 1 current objective means 2
        // additions.
        int spaceInList = objectiveIndicators.Length - currentObjectives.Count;
        if (isInStarMode)
        {
            for (int i = 0; i < spaceInList; i++)
            {
                // Add next objective to the list
                for (int j = 0; j < starObjectives.Count; j++)
                {
                    // Each pick is removed from starObjectives, so the star pool shrinks and every
                    // star objective is handed out once.
                    if (!currentObjectives.Contains(starObjectives[j]) && !solvedStarObjectives.Contains(starObjectives[j]))
                    {
                        starObjectives[j].Prepare(clearResidualValues);
                        currentObjectives.Add(starObjectives[j]);
                        starObjectives.RemoveAt(j);
                        break;
                    }
                }
            }
        }
        else
        {
            List<Objective> availableObjectives = new List<Objective>();
            foreach (Objective o in objectives)
            {
                // Eligible objectives are unlocked at or below the persistent level, not already
                // shown, and flagged for the arena at Game.instance.trackIndex.
                if (o.unlockedAtLevel <= lvl && !currentObjectives.Contains(o) && o.availableInCashModeOnArena[Game.instance.trackIndex]) availableObjectives.Add(o);
            }
            // Ascending solveCount puts least-solved objectives first. List.Sort is not stable, so
            // the order among ties is not fixed.
            availableObjectives.Sort((Objective a, Objective b) =>
            {
                return a.solveCount.CompareTo(b.solveCount);
            });
            for (int i = 0; i < spaceInList; i++)
            {
                // Add next objective to the list
                for (int j = 0; j < availableObjectives.Count; j++)
                {
                    // The candidates already exclude current objectives and picked entries are
                    // removed, so in practice the first entry is taken each time.
                    if (!currentObjectives.Contains(availableObjectives[j]))
                    {
                        availableObjectives[j].Prepare(clearResidualValues);
                        currentObjectives.Add(availableObjectives[j]);
                        availableObjectives.RemoveAt(j);
                        break;
                    }
                }
            }
        }
        UpdateDescription();
    }

    private void UpdateIndicators()
    {
        // Get a list of all current objectives that don't have indicators
        List<Objective> remainingObjectives = new List<Objective>(currentObjectives);
        // First pass, Remove objectives that are already displayed
        foreach (ObjectiveIndicator o in objectiveIndicators)
        {
            if (o.currentObjective)
            {
                // Remove drops one matching entry, so an objective already on a panel is not given
                // a second one.
                remainingObjectives.Remove(o.currentObjective);
            }
            else
            {
                //Second pass, Discard any indicators that don't have any objective in them
                o.GoToState(ObjectiveIndicatorState.Unused);
            }
        }
        // Third pass, Fill Objective Indicators to match Objective List
        foreach (ObjectiveIndicator o in objectiveIndicators)
        {
            // A panel is filled only when it is empty. Objectives beyond the number of panels stay
            // in currentObjectives without a panel.
            if (remainingObjectives.Count > 0 && !o.currentObjective)
            {
                o.currentObjective = remainingObjectives[0];
                o.requirementLabel.text = o.currentObjective.currentRequirementString;
                o.progressLabel.text = o.currentObjective.currentProgressString;
                // Shows the reward as, for example, "$ 500".
                o.moneyLabel.text = "$ " + o.currentObjective.moneyReward;
                o.GoToState(ObjectiveIndicatorState.NewEntry);
                o.requirementFlashRemaning = 1;
                remainingObjectives.RemoveAt(0);
            }
        }        
    }

    void UpdateDescription()
    {
        if (!debug) return;
        missionDescription = "\n" + "LVL " + Persistence.LVL + "\t" + "Arena " + Persistence.CurrentTrackID + "\n\n";
        for (int i = 0; i < currentObjectives.Count; i++)
        {
            Objective curr = currentObjectives[i];
            missionDescription += "$ " + curr.moneyReward + "\t" + curr.currentRequirementString + "\n\t" + curr.currentProgressString + "\n";
        }
    }

    public void NotifyOfPickupConsumption(Pickup pickup)
    {
        foreach (Objective o in currentObjectives)
        {
            // Matches by pickup reference, and every current objective that matches advances by
            // one.
            if (o.type == ObjectiveType.PickupItem && o.requiredPickup == pickup) o.currentlyAchievedValue++;
        }
    }

    public void RefreshObjectives()
    {
        // Starts the coroutine by name, so renaming EndOfRaceObjectiveUpdate breaks this only at
        // run time.
        StartCoroutine("EndOfRaceObjectiveUpdate");
    }

    IEnumerator EndOfRaceObjectiveUpdate()
    {

        GC.Collect();

        yield return new WaitForSeconds(0.25f);

        // Resumable objectives bank this race into the residual value: residual 4 and current 3
        // become residual 7 and current 0. Any objective still unachieved then loses this race's
        // value.
        foreach (Objective o in currentObjectives)
        {
            if (o.resumable)
            {
                o.residualAchievedValue += o.currentlyAchievedValue;
                o.currentlyAchievedValue = 0;
            }
            if (!o.HasBeenAchieved())
            {
                o.currentlyAchievedValue = 0;
            }
        }

        // Now find any objectives about to be solved and get cooking on that
        foreach (Objective o in currentObjectives.ToArray())
        {
            if (o.HasBeenAchieved())
            {

                // Each achieved objective takes 0.625 s: a 0.25 s wait, the requirement flash,
                // another 0.25 s, Solve, then 0.125 s.
                yield return new WaitForSeconds(0.25f);
                FlashRequirementsForObjective(o);
                yield return new WaitForSeconds(0.25f);
                o.Solve();


                yield return new WaitForSeconds(0.125f);


            }
        }

        // Purging happens before the review flag is cleared, so solved objectives are gone by the
        // time the race waits are released.
        PurgeMarkedObjectives();
        Game.instance.waitingForObjectiveReview = false;
        // Star mode is complete only when both the shown objectives and the remaining star pool
        // are empty.
        if (isInStarMode && currentObjectives.Count + starObjectives.Count == 0)
        {
            yield return new WaitForSeconds(0.5f);
            Game.instance.blitz.Flash();
            Game.instance.sound.finishLevel.Play();
            Game.instance.ReceiveCash(Game.instance.freeVersion ? freeLevelUpReward : paidLevelUpReward);
            EndStarMode();
            // Computed before NextLVL increments the level, hence the + 1.
            Game.instance.allTracksUnlocked = (Persistence.LVL + 1 >= Game.instance.tracks.Length);
            Game.instance.justUnlockedNextLevel = true;
            // The next-track button is disabled for the 0.5 s following the level change.
            GUIController.instance.nextTrackButton.interactable = false;
            NextLVL();
            yield return new WaitForSeconds(0.5f);
            GUIController.instance.nextTrackButton.interactable = true;
            // NextLVL has already incremented the level, so equality with the track count means
            // the last track was just completed.
            if (Persistence.LVL == Game.instance.tracks.Length)
            {
                GameState.GoTo(GameStates.CarSelection);
                WheelCarSelector.instance.targetCar = WheelCarSelector.instance.wheelCars[WheelCarSelector.instance.wheelCars.Length - 1];
                UpdateIndicators();
            }
        }
        else
        {
            GameState.GoTo(GameStates.CarSelection);
            Game.instance.sound.menuWhoosh.Play();
            GUIController.instance.UpdateActionTypePanel(false);
            // Marks the selected car as crashed when the game had actually started.
            WheelCarSelector.instance.selectedCar.crashed = Game.instance.gameActuallyStarted;
            FillObjectiveList(true);
            UpdateIndicators();
        }
    }

    public void NextLVL()
    {
        // The level is incremented first, so FillObjectiveList picks objectives unlocked at the
        // new level.
        Persistence.LVL++;
        int lvl = Persistence.LVL;
        Game.instance.lvl = lvl;
        GUIController.instance.UpdateActionTypePanel(true);
        GUIController.instance.levelCompleteText.text = "level " + lvl + " complete";
        WheelCarSelector.instance.FixAllCars();
        FillObjectiveList(true);
        AnalyticsHelper.LogLevelUp(lvl);
        Game.instance.sound.menuWhoosh.Play();
    }

    public void EndStarMode()
    {
        isInStarMode = false;
        string trackID = Persistence.CurrentTrackID;
        foreach (Objective o in solvedStarObjectives)
        {
            // Records a solve count of 1 on the current track for each solved star objective, then
            // clears the list so a later call does not record them again.
            Persistence.SetObjectiveSolveCount(o.stringID, trackID, 1);
        }
        solvedStarObjectives.Clear();
        firstCrash = false;
        // All cars are uncrashed again
        foreach (WheelCar wheelCar in WheelCarSelector.instance.wheelCars)
        {
            wheelCar.crashed = false;
        }
    }

    public void PurgeMarkedObjectives()
    {
        foreach (ObjectiveIndicator objectiveIndicator in objectiveIndicators)
        {
            // Panels are detached first, using the same CanBeRemoved test as the list removal
            // below, so no panel keeps an objective that is leaving the list.
            if (objectiveIndicator.currentObjective && objectiveIndicator.currentObjective.CanBeRemoved())
            {
                objectiveIndicator.currentObjective = null;
            }
        }
        currentObjectives.RemoveAll(objective => objective.CanBeRemoved());
    }

    public void InitStarDisplay(int arenaIndex, int achievedStars)
    {
        if (arenaIndex < 0)
        {
            // Special case, used when we ran out of money and drop down to CashTest1
            starIndicator.totalStars = 0;
        }
        else
        {
            // The index is clamped: with 3 entries, arena 5 uses entry 2. A negative arena gives
            // zero stars.
            starIndicator.totalStars = starsRequiredPerArena[Mathf.Clamp(arenaIndex, 0, starsRequiredPerArena.Length - 1)];
        }
        currentStarStatus = new StarStatus[starIndicator.totalStars];
        for (int i = 0; i < currentStarStatus.Length; i++) currentStarStatus[i] = StarStatus.Absent;
        // A negative achievedStars means all stars. starsAchieved is not clamped against
        // totalStars.
        if (achievedStars < 0)
        {
            // All stars, used when we get past the end star location
            starIndicator.starsAchieved = starIndicator.totalStars;
        }
        else
        {
            starIndicator.starsAchieved = achievedStars;
        }          
    }

    public void InitStarMode()
    {
        int trackIndex = Persistence.CurrentTrackIndex;
        int lvl = Persistence.LVL;
        // The display uses Persistence.CurrentTrackIndex, while eligibility below uses
        // Game.instance.trackIndex.
        InitStarDisplay(trackIndex, 0);

        // Gather all stars for current LVL
        int currentStarID = currentStarStatus.Length;
        starObjectives = new List<Objective>();
        // Walks the children from last to first and stops taking once there is one per star slot.
        // If fewer objectives are eligible, there are fewer star objectives than stars.
        for (int i = objectives.Length - 1; i >= 0; i--)
        {
            if (currentStarID > 0 && objectives[i].unlockedAtLevel <= lvl && objectives[i].availableInStarModeOnArena[Game.instance.trackIndex])
            {
                starObjectives.Add(objectives[i]);
                currentStarID--;
            }
        }

        solvedStarObjectives = new List<Objective>();
    }

    public int CountAchievedStars()
    {
        int returnVal = 0;
        for (int i = 0; i < currentStarStatus.Length; i++)
        {
            // Both Bribed and Won count as achieved.
            if (currentStarStatus[i] != StarStatus.Absent) returnVal++;
        }
        return returnVal;
    }

    public int CountRemainingStars()
    {
        int achievedStars = CountAchievedStars();
        return currentStarStatus.Length - achievedStars;
    }

    /// <summary>
    /// Slots fill in order, which relies on the achieved stars being contiguous from index 0. For
    /// example, 3 slots with 1 achieved sets slot 1 and shows 2. Returns false when every slot is
    /// full.
    /// </summary>
    public bool AwardStar(StarStatus type)
    {
        int starsBeforeAward = CountAchievedStars();
        if (starsBeforeAward < currentStarStatus.Length)
        {
            currentStarStatus[starsBeforeAward] = type;
            starIndicator.starsAchieved = starsBeforeAward + 1;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Clears the highest filled slot. Returns false when none is filled.
    /// </summary>
    public bool RevokeStar()
    {
        int starsBeforeRevoke = CountAchievedStars();
        if (starsBeforeRevoke > 0)
        {
            currentStarStatus[starsBeforeRevoke - 1] = StarStatus.Absent;
            starIndicator.starsAchieved = starsBeforeRevoke - 1;
            return true;
        }
        return false;
    }

    // passthroughs to the matching indicator

    public void SendObjectiveIndicatorToState(Objective objective, ObjectiveIndicatorState state)
    {
        foreach (ObjectiveIndicator oi in objectiveIndicators)
        {
            if (oi.currentObjective == objective)
            {
                oi.GoToState(state);
            }
        }
    }

    public void FlashRequirementsForObjective(Objective objective)
    {
        foreach (ObjectiveIndicator oi in objectiveIndicators)
        {
            if (oi.currentObjective == objective)
            {
                oi.requirementFlashRemaning = 1;
            }
        }
    }

    public void FlashFailureForObjective(Objective objective)
    {
        foreach (ObjectiveIndicator oi in objectiveIndicators)
        {
            if (oi.currentObjective == objective)
            {
                // A short start value, so the black failure flash lasts only about 0.125 ×
                // failFlashDecayTime seconds.
                oi.failFlashRemaning = 0.125f;
            }
        }
    }

    public void FlashMeterForObjective(Objective objective)
    {
        foreach (ObjectiveIndicator oi in objectiveIndicators)
        {
            if (oi.currentObjective == objective)
            {
                oi.meterFlashRemaining = 1;
            }
        }
    }

    /// <summary>
    /// Play keeps each panel's vertical target fixed while the race runs.
    /// </summary>
    public void FoldObjectives()
    {
        SendAllActiveIndicatorsToState(ObjectiveIndicatorState.Play);
    }

    public void UnfoldObjectives()
    {
        SendAllActiveIndicatorsToState(ObjectiveIndicatorState.Menu);
    }

    public void SendAllActiveIndicatorsToState(ObjectiveIndicatorState newState)
    {
        foreach (ObjectiveIndicator oi in objectiveIndicators)
        {
            if (oi.currentObjective) oi.GoToState(newState);
        }
    }

    /// <summary>
    /// Checks only objectives bound to panels. With no bound panels it returns true.
    /// </summary>
    public bool IsMissionAccomplished()
    {
        for (int i = 0; i < objectiveIndicators.Length; i++)
        {
            if (objectiveIndicators[i].currentObjective && !objectiveIndicators[i].currentObjective.HasBeenAchieved()) return false;
        }
        return true;
    }
}
