/*
 * Holds inspector settings for one objective type, with arrays of values and rewards and the
 * strings and meter colours used to show it. It also holds runtime fields for solve count,
 * progress, reward and removal. It has no methods, so other code fills and reads these fields.
 */
using UnityEngine;

public class Objective : MonoBehaviour {
    [Header("Tweakables")]
    public string stringID;
    public ObjectiveType type = ObjectiveType.Kills;
    public Pickup requiredPickup = null;
    public bool resumable = false;
    public int unlockedAtLevel = 0;
    public bool[] availableInStarModeOnArena;
    public bool[] availableInCashModeOnArena;

    [Space(10)]
    public int[] firstValuesPerLevel;
	public int[] valueIncrementsPerLevel;

    [Space(10)]
    public int[] firstRewardsPerLevel;
    public int[] rewardIncrementsPerLevel;

    [Space(10)]
    public string requirementString;
    public string progressString;

    [Space(10)]
    public Color meterTopColor;
    public Color meterBottomColor;

    [Header("Innards")]
	[Header("Variables")]
	public int solveCount = 0;
    public int currentlyAchievedValue = 0;
    public int residualAchievedValue = 0;
    public int requiredValue;
    public int moneyReward = 0;
    public string currentRequirementString;
    public string currentProgressString;
    /// <summary>
    /// Nothing in this class reads forceSolve or markedForRemoval.
    /// </summary>
    public bool forceSolve = false;
    public bool markedForRemoval = false;
}
