using UnityEngine;
using UnityEngine.Purchasing;

public class IAPManager : MonoBehaviour, IStoreListener {
	// Each pack's product id ends with its number of lenses.
	const string pack = "lenses_";
	IStoreController controller;

	void Start () {
		ConfigurationBuilder builder = ConfigurationBuilder.Instance (StandardPurchasingModule.Instance ());
		builder.AddProduct (pack + "100", ProductType.Consumable);
		builder.AddProduct (pack + "550", ProductType.Consumable);
		builder.AddProduct (pack + "2250", ProductType.Consumable);
		UnityPurchasing.Initialize (this, builder);
	}

	public void Buy100Lenses () {
		Buy ("100");
	}

	public void Buy550Lenses () {
		Buy ("550");
	}

	public void Buy2250Lenses () {
		Buy ("2250");
	}

	void Buy (string lenses) {
		// Nothing to buy from until the store is up.
		if (controller != null)
			controller.InitiatePurchase (controller.products.WithID (pack + lenses));
	}

	public void OnInitialized (IStoreController controller, IExtensionProvider extensions) {
		this.controller = controller;
	}

	public void OnInitializeFailed (InitializationFailureReason error) {
		Debug.Log ("Store failed to start: " + error);
	}

	// Only a paid purchase gets here.
	public PurchaseProcessingResult ProcessPurchase (PurchaseEventArgs e) {
		int lenses = int.Parse (e.purchasedProduct.definition.id.Substring (pack.Length));
		PlayerPrefs.SetInt ("Lenses", PlayerPrefs.GetInt ("Lenses") + lenses);
		GetComponent<MainMenu> ().UpdateLenses ();
		return PurchaseProcessingResult.Complete;
	}

	public void OnPurchaseFailed (Product product, PurchaseFailureReason reason) {
		Debug.Log ("Purchase failed: " + reason);
	}
}
