using UnityEngine;

/// <summary>
/// One track's chain of objectives, in the order they are solved. MissionFlowManager.levels holds
/// one per track, at the track's index.
/// </summary>
[System.Serializable]
public class MissionFlowLevel {
	public MissionFlowObjective[] objectives;
}
