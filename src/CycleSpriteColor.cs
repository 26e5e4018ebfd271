/*
 * Cycles the sprite through the colors array, moving to the next entry every interval seconds and
 * wrapping at the end.
 */
using UnityEngine;

public class CycleSpriteColor : MonoBehaviour
{
	public SpriteRenderer sprite;
	public Color[] colors;
	public float interval = 0.3f;

	void Update()
	{
		int index = Mathf.FloorToInt(Time.time/interval) % colors.Length;
		sprite.color = colors[index];
	}
}
