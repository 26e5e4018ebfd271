/*
 * Component holding one gacha reward's data, set in the inspector.
 */
using UnityEngine;

public class GachaItem : MonoBehaviour
{
	
	public GachaItemTypes type;
	public int value;
	public GameObject representation;
	public int occurenceMultiplier = 1;
	
	[Multiline]
	public string friendlyName;
}
