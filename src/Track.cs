/*
 * Holds one track's look and its win-condition pickups, and shows a mascot for each condition once
 * that pickup is obtained. Awake sizes the per-condition arrays to winConditions and records each
 * mascot's start position and rotation as its target. Pickups.ConsumeCurrentPickup marks a
 * condition obtained and moves its mascot to the pickup, and Update flies it back home in an arc.
 * Init clears progress for a new run.
 */
using UnityEngine;

public class Track : MonoBehaviour {
	private MeshRenderer renderer;

	public string trackID;

	public Color skyColor;
	public Color fogColor;
	public float fogMultiplier;
	public bool flipped;

	public GameObject[] conditionMascots;
	public Pickup[] winConditions;

	[System.NonSerialized]public bool[] itemWasObtained;
	[System.NonSerialized]public Vector3[] itemPositionSources;
	[System.NonSerialized]public Vector3[] itemPositionTargets;
	[System.NonSerialized]public Quaternion[] itemRotationTargets;

	[Space(10f)]
	public GameObject[] unlockableMainMenuAdvertisments;


	public float cashMultiplier = 1.0f;

	void Awake()
	{
		renderer = GetComponent<MeshRenderer>();
		itemWasObtained = new bool[winConditions.Length];

		itemPositionSources = new Vector3[winConditions.Length];
		itemPositionTargets = new Vector3[winConditions.Length];
		itemRotationTargets = new Quaternion[winConditions.Length];

		// Only indices present in both arrays get targets. Others keep zero vectors and default
		// rotations.
		for (int i=0; i<Mathf.Min(conditionMascots.Length, winConditions.Length);++i)
		{
			itemPositionSources[i] = conditionMascots[i].transform.position;
			itemPositionTargets[i] = itemPositionSources[i];
			itemRotationTargets[i] = conditionMascots[i].transform.rotation;
		}
	}

	void Update()
	{
		for (int i=0; i<winConditions.Length; ++i)
		{
			if (conditionMascots[i])
			{
				conditionMascots[i].SetActive(itemWasObtained[i]);

				Vector3 currentPosition = conditionMascots[i].transform.position;
				currentPosition = Vector3.MoveTowards(currentPosition, itemPositionTargets[i], Time.deltaTime * 16f);
				
				// Progress along x sets the arc height: halfway gives sin(0.5π) × 6 = 6 units
				// above the target. If the source and target x are equal, progress is 0 and there
				// is no arc.
				float progress = Mathf.InverseLerp(itemPositionSources[i].x, itemPositionTargets[i].x, currentPosition.x);
				
				currentPosition.y = itemPositionTargets[i].y + Mathf.Sin(progress * Mathf.PI) * 6f;
				
				conditionMascots[i].transform.position = currentPosition;

				conditionMascots[i].transform.rotation = Quaternion.RotateTowards(conditionMascots[i].transform.rotation, itemRotationTargets[i], Time.deltaTime * 720f);
			}
		}
	}

	public void Init()
	{
		for (int i=0; i<itemWasObtained.Length; ++i)
		{
			itemWasObtained[i] = false;
		}
	}

	public bool IsComplete()
	{
		for (int i=0; i<itemWasObtained.Length; ++i)
		{
			// With no win conditions this loop never runs, so such a track counts as complete.
			if (itemWasObtained[i] == false)
				return false;
		}
		return true;
	}

	public int CountRemainingItems()
	{
		int totalRemainingItemCount = 0;
		for (int i=0; i<itemWasObtained.Length; ++i)
		{
			if (itemWasObtained[i] == false)
				totalRemainingItemCount += 1;
		}
		return totalRemainingItemCount;
	}

	public bool IsPickupNeeded(Pickup pickup)
	{
		for (int i=0; i<winConditions.Length; ++i)
		{
			if (winConditions[i] == pickup && itemWasObtained[i] == false)
			{
				return true;
			}
		}
		return false;
	}
}
