/*
 * Copies the world position and rotation of the transform of onto this object every frame.
 */
using UnityEngine;

public class FollowPositionAndRotation : MonoBehaviour
{
	public Transform of;

	void Update()
	{
		transform.position = of.position;
		transform.rotation = of.rotation;
	}
}
