/*
 * Drives one character in a CharacterCarousel. Tapping it makes it the carousel's current
 * character, and each frame it eases its height, scales by its distance from the slider and turns
 * its optional child transforms.
 */
using UnityEngine;

public class CarouselCharacter : MonoBehaviour {
	public string characterID;
	public int price;

	public CharacterCarousel carousel;
	public Transform spinner;
	public Transform waver;

	public CarVariation actualCar;
	public Track actualTrack;

	public int indexInCarousel;

	private void OnMouseUpAsButton() {
		// Taps are ignored right after a swipe, while the carousel is not interactable, or on the
		// character that is already current.
		if (!carousel.justSwiped && carousel.interactable && carousel.currentCharacter != this) {
			carousel.currentCharacter = this;
			for (int i=0; i<carousel.characters.Length; i++) {
				if (this == carousel.characters[i]) {
					carousel.currentCharacterIndex = i;
				}
			}
			carousel.UpdateGUI();
		}
	}
	
	// Update is called once per frame
	void Update () {
		Vector3 lp = transform.localPosition;
		lp.y = Mathf.Lerp(lp.y, this == carousel.currentCharacter ? carousel.selectedVerticalPosition : carousel.unselectedVerticalPosition, Time.deltaTime * 6);
		transform.localPosition = lp;
		// Mathf.Lerp clamps t to 1. At slider position 2.3 and index 2, the scale is 30% of the
		// way to unselectedScale.
		transform.localScale = Mathf.Lerp(carousel.selectedScale, carousel.unselectedScale, Mathf.Abs(carousel.sliderPosition - indexInCarousel)) * Vector3.one;
		if (spinner) {
			spinner.Rotate(0,0,carousel.spinSpeed * Time.deltaTime);
		}
		if (waver) {
			// Turns toward a new random rotation every frame, limited to spinSpeed degrees per
			// second, which makes it wobble.
			waver.localRotation = Quaternion.RotateTowards(waver.localRotation, Random.rotationUniform, carousel.spinSpeed * Time.deltaTime);
		}
	}
}
