using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// The in-app purchase store listener. It registers the unlock-all product, restores earlier
/// purchases once the store is ready, and a bought or restored unlock-all makes every car
/// playable.
/// </summary>
public class PurchaseHelper : MonoBehaviour, IStoreListener {
	public static PurchaseHelper instance;

	public string unlockAllProductID = "unlockall";

	[System.NonSerialized] public bool allUnlocked = false;
	// Set when a purchase brought new cash; Advertising refreshes the pay-to-continue offer and
	// clears it.
	[System.NonSerialized] public bool newCashObtained = false;

	IStoreController controller;
	IExtensionProvider extensions;

	void Awake() {
		instance = this;
	}

	bool IsInitialized() {
		return controller != null && extensions != null;
	}

	public void InitializePurchasing() {
		if(IsInitialized()) {
			return;
		}

		ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
		builder.AddProduct(unlockAllProductID, ProductType.NonConsumable);
		UnityPurchasing.Initialize(this, builder);
	}

	/// <summary>
	/// Makes every car playable (WheelCar.IsPlayable, Car, WheelCarSelector read allUnlocked).
	/// andSave stores it and logs the unlock; Game.Start passes false for a saved unlock.
	/// </summary>
	public void UnlockAll(bool andSave) {
		allUnlocked = true;

		if(andSave) {
			Persistence.IsAllUnlocked = true;
			AnalyticsHelper._LogUnlockAll();
		}

		if(WheelCarSelector.instance) {
			WheelCarSelector.instance.shouldUpdateGoButton = true;
		}
	}

	//======= IStoreListener ======

	public void OnInitialized(IStoreController controller, IExtensionProvider extensions) {
		this.controller = controller;
		this.extensions = extensions;

		// A restored unlock-all comes back through ProcessPurchase.
		extensions.GetExtension<IAppleExtensions>().RestoreTransactions(result => {
			Debug.Log("Restore purchases: " + (result ? "done" : "failed"));
		});
	}

	public void OnInitializeFailed(InitializationFailureReason error) {
		Debug.Log("Purchasing failed to initialize: " + error);
	}

	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args) {
		if(string.Equals(args.purchasedProduct.definition.id, unlockAllProductID, System.StringComparison.Ordinal)) {
			// Restores come back every session; only the first one saves and logs.
			if(!allUnlocked) {
				UnlockAll(true);
			}
		} else {
			Debug.Log("Unknown product: " + args.purchasedProduct.definition.id);
		}

		return PurchaseProcessingResult.Complete;
	}

	public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason) {
		Debug.Log("Purchase of " + product.definition.id + " failed: " + failureReason);
		AnalyticsHelper.LogIAPError(product.definition.id);
	}
}
