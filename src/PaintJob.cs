/*
 * Each frame this sets every material slot of paintTarget to the single replacement picked by
 * replaceAllMaterialsWithIndex. When that index is out of range, such as the default -1, it
 * restores the materials captured at Start instead.
 */
using UnityEngine;

public class PaintJob : MonoBehaviour
{
	private Material[] originalMaterials;

	public MeshRenderer paintTarget;
	public Material[] replacements;

	[Space(10)] public int replaceAllMaterialsWithIndex = -1;

	void Start()
	{
		originalMaterials = paintTarget.sharedMaterials;
	}

	void Update()
	{
		bool shouldReset = replaceAllMaterialsWithIndex < 0 || replaceAllMaterialsWithIndex >= replacements.Length;
		Material[] mats = paintTarget.sharedMaterials;
		for(int i=0; i<mats.Length; i++)
		{
			// Restoring indexes originalMaterials by slot, so it relies on paintTarget keeping the
			// slot count it had at Start.
			mats[i] = shouldReset ? originalMaterials[i] : replacements[replaceAllMaterialsWithIndex];
		}
		paintTarget.sharedMaterials = mats;
	}
}
