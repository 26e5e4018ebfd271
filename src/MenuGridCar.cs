/*
 * A selectable car model in a menu grid. Awake caches each renderer's materials plus a matching
 * set filled with lockedMaterial, then shrinks the model to zero so it grows in. Update swaps the
 * material set when the lock or selection state changes and eases the scale toward the manager's
 * selected or unselected size. Clicks select the car, start play for a selected unlocked car, or
 * try to buy a selected locked one.
 */
using UnityEngine;

public class MenuGridCar : MonoBehaviour
{
	public CarVariation actualCar;
	public MenuGridManager menuGridManager;
	
	public Material lockedMaterial;
	
	[HideInInspector]
	public int index;
	
	private MeshRenderer[] renderers;
	/// <summary>
	/// One entry per renderer: the original material arrays, and arrays of the same length filled
	/// with lockedMaterial.
	/// </summary>
	private Material[][] initialMaterials, lockedMaterials;
	
	public bool unlocked;
	public bool selected;
	public int price = 1000;

    /// <summary>
    /// Starting at true means a car that begins locked gets its locked materials on the first
    /// Update.
    /// </summary>
    private bool wasUnlocked = true;
	private bool wasSelected;

    private Vector3 initialScale;
	
	// Use this for initialization
	void Awake ()
	{
		renderers = GetComponentsInChildren<MeshRenderer>();
		initialMaterials = new Material[renderers.Length][];
		lockedMaterials = new Material[renderers.Length][];
		
		for (int i = 0; i < renderers.Length; i++)
		{
			initialMaterials[i] = renderers[i].materials;
			lockedMaterials[i] = new Material[renderers[i].materials.Length];
			for (int j = 0; j < lockedMaterials[i].Length; j++)
			{
				lockedMaterials[i][j] = lockedMaterial;
			}
		}	

        initialScale = transform.localScale;
        transform.localScale = Vector3.zero;
	}
	
	// Update is called once per frame
	void Update ()
	{
		// The if covers only the loop; the was* fields are updated every frame.
		if (unlocked != wasUnlocked || selected != wasSelected)
		for (int i = 0; i < renderers.Length; i++)
		{
			renderers[i].materials = unlocked ? initialMaterials[i] : lockedMaterials[i];
		}
		
		wasUnlocked = unlocked;
		wasSelected = selected;
        float selectedScale = menuGridManager.selectedScale;

	    if (selected && unlocked) {
	        selectedScale *= menuGridManager.zoomAnimationFactor;
	    }

		// Closes 8 × deltaTime of the remaining gap each frame, about 13% per frame at 60 fps.
		transform.localScale = Vector3.Lerp(transform.localScale, initialScale * (selected ? selectedScale : menuGridManager.unselectedScale), Time.deltaTime * 8f);
	}
	
	void OnMouseOver()
	{
		if(Input.GetMouseButtonDown(0) && selected && unlocked)
		{
			menuGridManager.gui.TapActionButton();
		}
		else if (Input.GetMouseButtonDown(0) && !selected)
		{
			Game.instance.sound.whoop.Play();
			Game.instance.sound.click.Play();
			menuGridManager.UnselectAllCars();
			selected = true;
			menuGridManager.buyLabel.transform.localScale = Vector3.zero;
			menuGridManager.buyLabel.transform.position = transform.position;
            menuGridManager.shouldShowBuyLabel = !unlocked;
            menuGridManager.buyLabelPriceText.text = "$" + price;
			bool canAfford = Persistence.StashedCash >= price;
			menuGridManager.buyLabelPossible.SetActive(canAfford);
			menuGridManager.buyLabelImpossible.SetActive(!canAfford);

			menuGridManager.gui.UpdateActionButtonAppearance();
		} else if (Input.GetMouseButtonDown(0) && !unlocked && Persistence.UnlockThing(actualCar.characterID, price, false, true)) {
			Game.instance.sound.carUnlock.Play();
			unlocked = true;
			menuGridManager.shouldShowBuyLabel = false;
			menuGridManager.gui.UpdateActionButtonAppearance();
		}
	}
}
