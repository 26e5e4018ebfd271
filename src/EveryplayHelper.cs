/*
 * Shows a replay thumbnail in a landscape or portrait layout, picked by screen orientation, once a
 * recording has stopped and the game is on car selection. Update toggles each thumbnail only when
 * its wanted state changes and sizes it at that moment. The recording callbacks set canRecord and
 * hasRecordedAnything. Tapping the thumbnail only plays the click sound.
 */
using UnityEngine;

using UnityEngine.UI;

public class EveryplayHelper : MonoBehaviour
{
	public static EveryplayHelper instance;

	public RectTransform landscapeThumbnail;
	public SlidingTransform landscapeThumbnailSlider;
	public Image landscapeThumbnailImage;
	public RectTransform portraitThumbnail;
	public SlidingTransform portraitThumbnailSlider;
	public Image portraitThumbnailImage;

	public bool debug;
	public bool forceShow;	// keep it displayed no matter what
	public bool recordingEnabled;
	public bool canRecord;
	public bool hasRecordedAnything;

	public float replayThumbnailHeight = 100;

	void Awake()
	{
		instance = this;
		canRecord = false;
	}

	void Update()
	{
		// && binds tighter than ||, so forceShow shows the thumbnail in any state, even before
		// anything has been recorded.
		bool shouldShow = hasRecordedAnything && GameState.GetCurrentState() == GameStates.CarSelection || forceShow;
		bool isPortrait = Screen.height > Screen.width;
		// SetActive and the resize run only when the wanted state differs from the current one. A
		// resolution change while the thumbnail is already visible therefore does not resize it.
		if(landscapeThumbnail.gameObject.activeSelf != (!isPortrait && shouldShow))
		{
			landscapeThumbnail.gameObject.SetActive(!isPortrait && shouldShow);
			if(landscapeThumbnail.gameObject.activeSelf)
			{
				// Landscape keeps the height fixed and scales the width by aspect: 1920x1080 gives
				// about 178x100.
				landscapeThumbnail.sizeDelta = new Vector2((float)Screen.width/Screen.height, 1) * replayThumbnailHeight;
			}
		}
		if(portraitThumbnail.gameObject.activeSelf != (isPortrait && shouldShow))
		{
			portraitThumbnail.gameObject.SetActive(isPortrait && shouldShow);
			if(portraitThumbnail.gameObject.activeSelf)
			{
				// Portrait keeps the screen aspect at a fixed width. At 1080x1920 that gives 100x178.
				portraitThumbnail.sizeDelta = new Vector2(1, (float)Screen.height/Screen.width) * replayThumbnailHeight;
			}
		}
	}

	private void ReadyForRecordingDelegate(bool isSupported) {
		// Because of |=, one supported report is enough to keep canRecord true.
		canRecord |= isSupported;
	}

	private void RecordingStartedDelegate() {}

    private void RecordingStoppedDelegate() {
		hasRecordedAnything = true;
	}

	public void TapReplayThumbnail()
	{
		//display feedback like the rest of the buttons on the car selection screen
		Game.instance.sound.click.Play();
	}
}
