/*
 * Drives a horizontal picker of items (tracks when isTrackSelector is set, cars otherwise) that
 * the player steps through by swiping or by the previous and next buttons. Awake and OnEnable both
 * choose the current item from the saved track or car ID. Update then eases the slider so that
 * item is centred, turns horizontal drags into single steps and hides the buttons at either end.
 * Every step goes through IncrementCharacter, which clamps the index and calls UpdateGUI to
 * refresh the lock indicator, the price and the buy button.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class CharacterCarousel : MonoBehaviour
{
	static public CharacterCarousel cars;
	static public CharacterCarousel tracks;

	[Range(0,1)] public float swipeMaskMinY;
	[Range(0,1)] public float swipeMaskMaxY = 1;

	public CarouselCharacter[] characters;
	public CarouselCharacter currentCharacter;
	public int currentCharacterIndex;
	public Transform slider;
	public float sliderPosition;

	public float selectedVerticalPosition;
	public float unselectedVerticalPosition;
	public float selectedScale = 1;
	public float unselectedScale;
	public float spinSpeed;

	public float firstDragThreshold;
	public float laterDragThreshold;

	Vector3 previousPosition;
	Vector3 dragAmount;
	float dragThreshold;
	public bool swiping;
	public bool justSwiped;
	public float timeVisible;
	public bool interactable;
	public bool isTrackSelector;

	public Button previousButton;
	public Button nextButton;

	public GameObject lockedIndicator;
	public bool currentCharacterUnlocked;
	public Text currentCharacterPrice;
	public Button buyButton;

	void Awake()
	{
		//assign each character with a reference to this carousel and with its index
		for(int i=0; i<characters.Length; i++)
		{
			characters[i].carousel = this;
			characters[i].indexInCarousel = i;
		}

		// FindCharacterIndexByID returns 0 for an unknown ID, so the index is valid as long as
		// characters holds at least one item.
		currentCharacterIndex = FindCharacterIndexByID(isTrackSelector ? Persistence.CurrentTrackID : Persistence.CurrentCarID);
		currentCharacter = characters[currentCharacterIndex];
	}

	void Update()
	{
		timeVisible += Time.deltaTime;
		// OnEnable resets timeVisible, so for the first quarter second after the carousel appears
		// no press can start a swipe.
		interactable = timeVisible > 0.25f;

		//center the current item
		if(currentCharacter != null && slider != null)
		{
			// This is an exponential ease toward the current item's negated offset, which brings
			// that item to the slider parent's origin. Each frame closes about 6*deltaTime of the
			// remaining gap, roughly 10% per frame at 60 fps.
			sliderPosition = Mathf.Lerp(sliderPosition, -currentCharacter.transform.localPosition.x, Time.deltaTime * 6);
			Vector3 position = slider.localPosition;
			position.x = sliderPosition;
			slider.localPosition = position;
		}

		//check if the swipe can happen
		bool canDrag = (Input.mousePosition.y >= swipeMaskMinY * Screen.height && Input.mousePosition.y <= swipeMaskMaxY * Screen.height);

		//detect swipe
		if(interactable && canDrag)
		{
			Vector3 position = Input.mousePosition;

			if(Input.GetMouseButtonDown(0))
			{
				swiping = true;
				previousPosition = position;
				dragAmount = Vector3.zero;
				// Only the first step of a press needs firstDragThreshold; any later steps in the
				// same press use laterDragThreshold.
				dragThreshold = firstDragThreshold;
				justSwiped = false;
			}
			if(Input.GetMouseButton(0) && swiping)
			{
				dragAmount += position - previousPosition;
				// The threshold is a fraction of screen width, so 0.1 on a 1080-pixel-wide screen
				// needs 108 pixels of accumulated horizontal drag.
				if(Mathf.Abs(dragAmount.x) > dragThreshold * Screen.width)
				{
					// A leftward drag has negative x and gives +1 (next item). A rightward drag
					// gives -1.
					IncrementCharacter((int)Mathf.Sign(- dragAmount.x));
					// Only x is cleared, so each further step needs a full threshold distance of
					// new horizontal drag.
					dragAmount.x = 0;
					dragThreshold = laterDragThreshold;
					justSwiped = true;
				}
				previousPosition = position;
			}
		}
		// This check sits outside the interactable and mask test, so lifting the finger outside
		// the swipe band still ends the swipe.
		if(Input.GetMouseButtonUp(0))
		{
			swiping = false;
		}

		//update buttons
		if(previousButton != null)
			previousButton.gameObject.SetActive(currentCharacterIndex > 0);
		if(nextButton != null)
			nextButton.gameObject.SetActive(currentCharacterIndex < characters.Length-1);
	}

	void OnEnable()
	{
		timeVisible = 0;
		interactable = false;
		justSwiped = true;
		//set initial positions
		foreach(CarouselCharacter character in characters)
		{
			Vector3 position = character.transform.localPosition;
			position.y = 0;
			character.transform.localPosition = position;
		}
		if(isTrackSelector)
		{
			currentCharacterIndex = FindCharacterIndexByID(Persistence.CurrentTrackID);
		}
		else
		{
			currentCharacterIndex = FindCharacterIndexByID(Persistence.CurrentCarID);
		}
		currentCharacter = characters[currentCharacterIndex];
		UpdateGUI();
		// The slider starts at x = -1, and Update then eases it toward the current item.
		sliderPosition = -1;
		Vector3 sliderLocalPosition = slider.localPosition;
		sliderLocalPosition.x = sliderPosition;
		slider.localPosition = sliderLocalPosition;

	}
	
	void OnDisable()
	{
		interactable = false;
	}

	void IncrementCharacter(int amount)
	{
		currentCharacterIndex = 0;
		if(currentCharacter != null)
		{
			// The index is recomputed from the currentCharacter reference. If that item is not in
			// the array, IndexOf gives -1, and the clamp below handles it.
			currentCharacterIndex = Array.IndexOf(characters, currentCharacter);
		}

		// There is no wrap-around: stepping -1 from index 0 stays at 0, and stepping +1 from the
		// last item stays on the last item.
		currentCharacterIndex = Mathf.Clamp(currentCharacterIndex + amount, 0, characters.Length-1);
		currentCharacter = characters[currentCharacterIndex];

		UpdateGUI();
	}

	public void ClickPrevious()
	{
		IncrementCharacter(-1);
	}

	public void ClickNext()
	{
		IncrementCharacter(1);
	}

	public void UpdateGUI()
	{
		currentCharacterUnlocked = Persistence.IsThingUnlocked(currentCharacter.characterID);

		if(lockedIndicator != null)
		{
			lockedIndicator.SetActive(!currentCharacterUnlocked);
		}
		if(currentCharacterPrice != null)
		{
			currentCharacterPrice.text = currentCharacter.price + " $";
		}
		if(buyButton != null)
		{
			// Affordability alone decides this, whether or not the item is already unlocked.
			buyButton.interactable = currentCharacter.price <= Game.GetAvailableCash();
		}
	}

	/// <summary>
	/// A linear scan where the first match wins if IDs repeat. A missing or unknown ID returns 0.
	/// </summary>
	int FindCharacterIndexByID(string ID)
	{
		for(int i=0; i<characters.Length; i++)
		{
			if(characters[i].characterID == ID)
			{
				return i;
			}
		}
		//default is the first character (assume it's the default)
		return 0;
	}
}
