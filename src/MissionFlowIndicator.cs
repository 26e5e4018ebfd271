using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The panel that shows the current objective: its text, its progress figures, and a bar whose
/// x scale eases to the objective's progress (0..1).
/// </summary>
public class MissionFlowIndicator : MonoBehaviour
{
	public Transform progressBar;
	public Text objectiveLabel;
	public Text progressLabel;
	public float barSpeed = 5f;

	void Update()
	{
		MissionFlowObjective objective = MissionFlowManager.instance ? MissionFlowManager.instance.currentObjective : null;
		if (!objective || objective.linkedIndicator != this)
		{
			return;
		}

		if (objectiveLabel && objectiveLabel.text != objective.text)
		{
			objectiveLabel.text = objective.text;
		}
		if (progressLabel)
		{
			// Shown in whole units: a laps objective measured in tenths shows laps.
			int precision = Mathf.Max(1, objective.precisionMultiplier);
			int progress = Mathf.Min(objective.currentProgress + objective.totalProgress, objective.requirement);
			progressLabel.text = (progress / precision) + " / " + (objective.requirement / precision);
		}
		if (progressBar)
		{
			// A requirement of zero counts as done rather than dividing by zero.
			float factor = objective.requirement > 0 ? objective.CalculateProgressFactor() : 1f;
			Vector3 scale = progressBar.localScale;
			scale.x = Mathf.MoveTowards(scale.x, factor, barSpeed * Time.deltaTime);
			progressBar.localScale = scale;
		}
	}
}
