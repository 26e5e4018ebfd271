/*
 * Each frame pushes totalStars and starsAchieved into the star row: it shows the first totalStars
 * stars, spaces them horizontally, and highlights the first starsAchieved.
 */
using UnityEngine;
using UnityEngine.UI;

public class StarIndicator : MonoBehaviour {
    [Range(0, 8)] public int totalStars = 0;
    [Range(0, 8)] public int starsAchieved = 0;

    [Header("Tweakables")]
    public int xOffset;
    public int yOffset;
    [Range(0, 1)] public float alignment;

    [Header("Innards")]
    public GameObject[] stars;
    public GameObject[] starHighlights;
    public RectTransform[] starRectTransforms;

	// Update is called once per frame
	void Update () {
        SetCapacity(totalStars);
        SetSolvedCount(starsAchieved);
	}

    public void SetCapacity(int newCapacity)
    {
        // Initial show/hide
        for (int i = 0; i < stars.Length; i++) stars[i].SetActive(i < newCapacity);

        // Overlow prevention
        newCapacity = Mathf.Min(newCapacity, stars.Length);

        // Now resize
        for (int i = 0; i < newCapacity; i++)
        {
            Vector2 ap = starRectTransforms[i].anchoredPosition;
            // Example: 3 stars, alignment 0.5 and xOffset 40 give x = -40, 0 and 40, a centred
            // row. Alignment 0 starts the row at 0.
            ap.x = (i - (newCapacity - 1) * alignment) * xOffset;
            starRectTransforms[i].anchoredPosition = ap;
        }
    }

    public void SetSolvedCount(int newSolvedCount)
    {
        for (int i = 0; i < starHighlights.Length; i++) starHighlights[i].SetActive(i < newSolvedCount);
    }
}
