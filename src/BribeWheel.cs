/*
 * Spins one bribe wheel around its local x axis. It maps the angle to the element facing the
 * player and re-checks whether that element's sprite is a winner each time the index changes. A
 * stopped wheel eases to the exact angle of its current element. ShuffleElements randomly reorders
 * the sprites through a Fisher-Yates permutation.
 */
using UnityEngine;
using System.Collections.Generic;

public class BribeWheel : MonoBehaviour
{
	public BribeMachine machine;
	public bool running = false;
	float angle;
	public float speed;

	public int elementCount = 12;
	public SpriteRenderer[] elementSprites;
	public Sprite[] initialSpriteSequence;
	public List<Sprite> winningSprites;
	public int indexOffset = 0;
	public int currentIndex = 0;
	int previousIndex = 0;

	public bool wasWon = false;

	public Color activeColor;
	public Color inactiveColor;
	Vector3 initialLocalScale;

	void Start ()
	{
		initialLocalScale = elementSprites[0].transform.localScale;
	}

	void Update ()
	{
		if(running)
		{
			angle = Mathf.Repeat(angle + speed * machine.speedMultiplier * Time.deltaTime, 360);
			currentIndex = AngleToIndex(angle);
		}
		else
		{
			// Moves halfway to the target each frame; LerpAngle takes the short way around the
			// 0/360 wrap.
			angle = Mathf.LerpAngle(angle, IndexToAngle(currentIndex), 0.5f);
		}
		transform.localEulerAngles = Vector3.right * angle;
		if(currentIndex != previousIndex)
		{
			// Recomputed only when the index changes, so the result carries over while the wheel
			// stays on one element.
			wasWon = winningSprites.Contains(elementSprites[currentIndex].sprite);
		}
		previousIndex = currentIndex;

		for(int i = 0; i < elementCount; i++)
		{
			// The facing element is drawn at full size and the others at 75%.
			elementSprites[i].transform.localScale = initialLocalScale * (i == currentIndex ? 1 : 0.75f);
		}
	}

	public void ShuffleElements()
	{
		int[] permutation = GeneratePermutation(elementCount);
		for(int i = 0; i < elementCount; i ++)
		{
			elementSprites[i].sprite = initialSpriteSequence[permutation[i]];
		}
	}

	public static int[] GeneratePermutation(int n)
	{
		int[] ret = new int[n];
		for (int i = 0; i < n; i++)
		{
			ret[i] = i;
		}
		// Fisher-Yates shuffle; when n is 0 or 1 the identity is returned unchanged.
		for (int i = n - 1; i > 0; i--)
		{
			int j = Random.Range(0, i + 1);
			int tmp = ret[i];
			ret[i] = ret[j];
			ret[j] = tmp;
		}
		return ret;
	}

	float IndexToAngle(int i)
	{
		// The inverse of AngleToIndex; for example, 12 elements with offset 0 map index 8 to -270
		// degrees, the same direction as 90.
		return (indexOffset - 1 - i) * 360f / elementCount;
	}

	int AngleToIndex(float angle)
	{
		float stride = 360f / elementCount;
		// Adding twice the count keeps the numerator non-negative when rounding reaches
		// elementCount near 360. For example, 12 elements and angle 95 give round(95/30)=3, so
		// (24-1-3)%12 = 8.
		return (elementCount * 2 - 1 - Mathf.RoundToInt(angle / stride) + indexOffset) % elementCount;
	}
}
