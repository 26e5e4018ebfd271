/*
 * Drives one on-screen objective panel. Each frame it applies any requested state change,
 * refreshes its vertical slot from the owning manager's list, and eases the progress meter toward
 * the objective's combined progress. It also eases its anchored position toward targetX/targetY
 * and fades three flash overlays. Most states only set a target X: NewEntry snaps in at its slot
 * from newEntryX, and BailedOut drops to bottomY. GoToState always reapplies the star or cash look
 * from ObjectiveManager.instance, so that singleton must exist before any state change; clearing
 * currentObjective makes Update return the panel to Unused.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// NONE (-1) is the "nothing requested" value for forceNewState. The enum's default value 0 is
/// Unused, so a forceNewState left unset makes the first Update call GoToState(Unused) once and
/// then reset to NONE.
/// </summary>
public enum ObjectiveIndicatorState
{
    NONE = -1,
    Unused,
    NewEntry,
    Menu,
    Play,
    Solved,
    BailedOut,
    COUNT
}

public class ObjectiveIndicator : MonoBehaviour {
    public ObjectiveIndicatorState currentState = ObjectiveIndicatorState.Unused;	// What state the indicator is currently in
    public ObjectiveIndicatorState forceNewState;	// What state to force into. Set to NONE to cancal
    public Objective currentObjective;	// The objective this is currently displaying
    public bool isStarObjective;
    /// <summary>
    /// Besides picking the vertical slot, this index blends the per-panel lerp factors in Update:
    /// index 0 uses the first factor, index 1 the second, and higher indices extrapolate past it.
    /// </summary>
    public int positionInList;			// Which place in the list this indicator is in
    public float currentX;
    public float currentY;
    public float targetX;
    public float targetY;

    [Header("TWEAKABLES")]
    public float		lerpFactorX;
    public float		lerpFactorXSecond;
    public float		lerpFactorY;
    public float		lerpFactorYSecond;
    public float		lerpFactorMeter;

    [Header("Horizontal positions")]
    public float		menuX;
    public float		playX;
    public float		newEntryX;
    public float		solvedX;

    [Header("Vertical positions")]
    public float		firstItemY;
    public float		secondItemY;
    public float		bottomY;
    public float		bailSpeedY;

    [Header("Color Palettes")]
    public bool                     testFlipPalette = false;
    /// <summary>
    /// Each palette needs at least five colours, indices 0 to 4, in the order SetPalette reads
    /// them.
    /// </summary>
    public Color[]                  starPalette;
    public GameObject[]             starObjects;
    public Color[]				    cashPalette;
    public GameObject[]             cashObjects;

    [Header("INNARDS")]
    public RectTransform rectTransform; // We use this to get our current state directly from the UI
    public Transform progressMeter; // The meter that we're gonna pull a bamboo out of
    public Text requirementLabel;
    public Text progressLabel;
    public Text moneyLabel;
    public Image topBackdrop;
    public Image bottomBackdrop;
    public Image topMeter;
    public Image bottomMeter;
    public Image requirementFlash;  // This one's gonna do the super quick fill-on-complete effect
    public Image failFlash;         // The flash on failure
    public Image meterFlash;        // This one's gonna do the planky de-selection effect

    [Header("Variables")]
    public float requirementFlashDecayTime = 1;
    /// <summary>
    /// Alpha of the white fill-on-complete overlay, kept in 0..1. The manager sets it to 1, and
    /// Update decays it to 0 over requirementFlashDecayTime seconds.
    /// </summary>
    public float requirementFlashRemaning;
    public float failFlashDecayTime = 1;
    public float failFlashRemaning;
    public float meterFlashDecayTime = 1;
    public float meterFlashRemaining;

    void Update() {
        // Do any requested state changes
        if (forceNewState != ObjectiveIndicatorState.NONE)
        {
            GoToState(forceNewState);
            forceNewState = ObjectiveIndicatorState.NONE;
        }

        // Update current progress
        if (currentObjective)
        {
            // In Play the vertical target stays fixed, so panels do not shuffle up while a race is
            // running; in BailedOut it stays at bottomY.
            if (currentState != ObjectiveIndicatorState.Play && currentState != ObjectiveIndicatorState.BailedOut)
            {
                // Outside Play and BailedOut the slot is recomputed every frame, so removing an
                // earlier objective from the manager's list slides this panel up.
                CalculateTargetY();
            }
            Vector3 meterScale = progressMeter.localScale;
            float progress = 0;
            // Residual value, carried over from earlier runs, counts toward progress. For example,
            // required 10, current 3 and residual 4 give 0.7. A required value of 0 leaves
            // progress at 0 rather than dividing by zero.
            if (currentObjective.requiredValue != 0) progress = Mathf.Clamp01((float)(currentObjective.currentlyAchievedValue + currentObjective.residualAchievedValue) / currentObjective.requiredValue);
            meterScale.y = Mathf.Lerp(meterScale.y, progress, lerpFactorMeter);
            progressMeter.localScale = meterScale;

            // Progress is clamped, so it equals exactly 1 once the requirement is met. Because a
            // new flash starts only after the previous one has fully decayed, a complete meter
            // pulses green once every meterFlashDecayTime seconds.
            if (progress == 1 && meterFlashRemaining == 0)
            {
                // Flash the meter when we hit a completed state
                meterFlashRemaining = 1;
            }
        }
        else if (currentState != ObjectiveIndicatorState.Unused)
        {
            GoToState(ObjectiveIndicatorState.Unused);
        }

        // Do lerp of RectTransform
        float lerpX = lerpFactorX + (lerpFactorXSecond - lerpFactorX) * positionInList;
        float lerpY = lerpFactorY + (lerpFactorYSecond - lerpFactorY) * positionInList;

        currentX = Mathf.Lerp(currentX, targetX, lerpX);
        currentY = Mathf.Lerp(currentY, targetY, lerpY);
        // After the proportional ease, a minimum step of 1 unit in X and 0.25 in Y per frame makes
        // the panel actually land on its target instead of approaching it forever.
        currentX = Mathf.MoveTowards(currentX, targetX, 1);
        currentY = Mathf.MoveTowards(currentY, targetY, 0.25f);
        Vector2 rectPos = rectTransform.anchoredPosition;
        rectPos.x = currentX;
        rectPos.y = currentY;
        rectTransform.anchoredPosition = rectPos;

        // Flash behaviour
        requirementFlashRemaning = Mathf.Clamp01(requirementFlashRemaning - Time.deltaTime / requirementFlashDecayTime);
        if (requirementFlashRemaning > 0)
        {
            Color flashColor = Color.white;
            flashColor.a = requirementFlashRemaning;
            requirementFlash.color = flashColor;
            requirementFlash.gameObject.SetActive(true);
        }
        else
        {
            requirementFlash.gameObject.SetActive(false);
        }

        failFlashRemaning = Mathf.Clamp01(failFlashRemaning - Time.deltaTime / failFlashDecayTime);
        if (failFlashRemaning > 0)
        {
            // The manager starts this flash at 0.125, so with a decay time of 1 it is visible for
            // about an eighth of a second.
            Color flashColor = Color.black;
            flashColor.a = failFlashRemaning;
            failFlash.color = flashColor;
            failFlash.gameObject.SetActive(true);
        }
        else
        {
            failFlash.gameObject.SetActive(false);
        }

        meterFlashRemaining = Mathf.Clamp01(meterFlashRemaining - Time.deltaTime / meterFlashDecayTime);
        if (meterFlashRemaining > 0)
        {
            Color flashColor = Color.green;
            flashColor.a = meterFlashRemaining;
            meterFlash.color = flashColor;
            meterFlash.gameObject.SetActive(true);
        }
        else
        {
            meterFlash.gameObject.SetActive(false);
        }

        // If requested, Swap palette
        if (testFlipPalette)
        {
            testFlipPalette = false;
            SetStarMode(!isStarObjective);
        }
    }

    /// <summary>
    /// Palette indices map as follows: 0 is the requirement text, 1 and 2 are the top and bottom
    /// backdrops, and 3 and 4 are the top and bottom meters.
    /// </summary>
    private void SetPalette(Color[] colors)
    {
        requirementLabel.color = colors[0];
        topBackdrop.color = colors[1];
        bottomBackdrop.color = colors[2];
                
        topMeter.color = colors[3];
        bottomMeter.color = colors[4];
    }

    private void SetObjects(GameObject[] objects, bool turnOn = true)
    {
        for (int i = 0; i < objects.Length; i++) objects[i].SetActive(turnOn);
    }

    /// <summary>
    /// Hides the other mode's objects before showing this mode's, then applies the palette. When an
    /// objective is assigned, its own meter colours override palette entries 3 and 4.
    /// </summary>
    public void SetStarMode(bool newStarMode)
    {
        isStarObjective = newStarMode;
        if (isStarObjective)
        {
            SetObjects(cashObjects, false);
            SetObjects(starObjects, true);
            SetPalette(starPalette);
        }
        else
        {
            SetObjects(starObjects, false);
            SetObjects(cashObjects, true);
            SetPalette(cashPalette);
        }
        if (currentObjective)
        {
            topMeter.color = currentObjective.meterTopColor;
            bottomMeter.color = currentObjective.meterBottomColor;
        }
    }

	public void GoToState(ObjectiveIndicatorState newState) {
        // BailedOut has no switch case, so it changes only targetY and keeps the current X target.
        if (newState == ObjectiveIndicatorState.BailedOut) targetY = bottomY;
        switch (newState) {
            case ObjectiveIndicatorState.Unused:
                currentX = newEntryX;
                targetX = newEntryX;
                break;
		// Snaps currentY to its slot, so a new entry slides in horizontally only, and empties the
		// meter so it fills from zero.
		case ObjectiveIndicatorState.NewEntry:
               currentX = newEntryX;
                targetX = menuX;
                CalculateTargetY();
                currentY = targetY;
                progressMeter.localScale = new Vector3(1, 0, 1);
                break;
            case ObjectiveIndicatorState.Menu:
                targetX = menuX;
                break;
            case ObjectiveIndicatorState.Play:
                targetX = playX;
                break;
            case ObjectiveIndicatorState.Solved:
                targetX = solvedX;
                break;
        }
        currentState = newState;
        SetStarMode(ObjectiveManager.instance.isInStarMode);
	}

    /// <summary>
    /// Needs currentObjective and its manager to be set. If the objective is not in the manager's
    /// list, positionInList keeps its previous value.
    /// </summary>
    private void CalculateTargetY()
    {
        if (currentObjective.manager.currentObjectives.Contains(currentObjective))
        {
            // Figure out target location based on what position in the list we are
            positionInList = currentObjective.manager.currentObjectives.IndexOf(currentObjective);
        }
        targetY = firstItemY + positionInList * (secondItemY - firstItemY);
    }
}
