/*
 * Wraps the Android in-app purchase manager singleton for three coin products. init registers the
 * three product ids and three event listeners, then calls loadStore. When billing setup succeeds,
 * a product-details listener is added, and only a successful details load sets isInited. A
 * successful purchase is consumed straight away, and a successful consume shows the delay window
 * through Ngui and sends the purchase JSON, signature and SKU to csWeb.Receipt. Once details load,
 * any coin product the inventory still reports as purchased is consumed too, so its consume event
 * takes the same receipt path.
 */
using UnityEngine;
using UnionAssets.FLE;

public class N_BillingManager : MonoBehaviour {
	
	public const string COINS_ITEM0 = "mobs_coin0";
	public const string COINS_ITEM1 = "mobs_coin1";
	public const string COINS_ITEM2 = "mobs_coin2";
	public const string KET = "YOUR_GOOGLE_PLAY_LICENSE_PUBLIC_KEY";
	
	/// <summary>
	/// Static guard so that products and listeners are registered once per process; it is set after
	/// loadStore is called and never cleared.
	/// </summary>
	static bool ListnersAdded = false;
	/// <summary>
	/// Becomes true only in OnRetrieveProductsFinised after a successful details load; read through
	/// isInited.
	/// </summary>
	static bool _isInited = false;
	
	//--------------------------------------
	// INITIALIZATIONS
	//--------------------------------------
	
	public static void init() {
		
		// A repeat call returns here instead of adding every listener a second time.
		if(ListnersAdded) {
			return;
		}
		
		AndroidInAppPurchaseManager instance = SA_Singleton<AndroidInAppPurchaseManager>.instance;
		
		instance.addProduct(COINS_ITEM0);
		instance.addProduct(COINS_ITEM1);
		instance.addProduct(COINS_ITEM2);
		
		instance.addEventListener("on_product_purchased", OnProductPurchased);
		instance.addEventListener("on_product_consumed", OnProductConsumed);
		instance.addEventListener("on_billing_setup_finished", OnBillingConnected);
		
		// Starts billing setup with KET; the outcome arrives as on_billing_setup_finished and is
		// handled by OnBillingConnected.
		instance.loadStore(KET);
		
		ListnersAdded = true;
	}
	
	
	//--------------------------------------
	// PUBLIC METHODS
	//--------------------------------------
	
	public static void purchase(string SKU) {
		SA_Singleton<AndroidInAppPurchaseManager>.instance.purchase(SKU);
	}
	
	
	public static void consume(string SKU) {
		SA_Singleton<AndroidInAppPurchaseManager>.instance.consume(SKU);
	}
	
	
	
	//--------------------------------------
	// GET / SET
	//--------------------------------------
	
	
	public static bool isInited {
		get {
			return _isInited;
		}
	}
	
	//--------------------------------------
	// EVENTS
	//--------------------------------------
	
	private static void OnProcessingPurchasedProduct(GooglePurchaseTemplate purchase) {
		// Only the three coin SKUs are consumed; for any other SKU nothing is done.
		switch(purchase.SKU) {
			
		case COINS_ITEM0:
			consume(COINS_ITEM0);
			break;
		case COINS_ITEM1:
			consume(COINS_ITEM1);
			break;
		case COINS_ITEM2:
			consume(COINS_ITEM2);
			break;
		}
	}
	
	
	private static void OnProcessingConsumeProduct(GooglePurchaseTemplate purchase) {
		// All three SKUs take the same steps, and the last Receipt argument is "1" for each of
		// them.
		switch(purchase.SKU) {
			
		case COINS_ITEM0:
			Ngui.Instance.win_DeleyActive(true);
			csWeb.Instance.Receipt(purchase.originalJson, purchase.signature, purchase.SKU, "1");
			break;
		case COINS_ITEM1:
			Ngui.Instance.win_DeleyActive(true);
			csWeb.Instance.Receipt(purchase.originalJson, purchase.signature, purchase.SKU, "1");
			break;
		case COINS_ITEM2:
			Ngui.Instance.win_DeleyActive(true);
			csWeb.Instance.Receipt(purchase.originalJson, purchase.signature, purchase.SKU, "1");
			break;
		}
	}
	
	
	/// <summary>
	/// Failures reach only the log line below; nothing else reacts to them.
	/// </summary>
	private static void OnProductPurchased(CEvent e) {
		BillingResult result = e.data as BillingResult;
		
		if (result.isSuccess) {
			OnProcessingPurchasedProduct (result.purchase);
		} else {
			
		}
		Debug.Log ("Purchased Responce: " + result.response.ToString() + " " + result.message);
	}
	
	
	private static void OnProductConsumed(CEvent e) {
		BillingResult result = e.data as BillingResult;
		
		if (result.isSuccess) {
			OnProcessingConsumeProduct(result.purchase);
		}else {

		}
		
		Debug.Log ("Cousume Responce: " + result.response.ToString() + " " + result.message);
	}
	
	
	private static void OnBillingConnected(CEvent e) {
		BillingResult result = e.data as BillingResult;
		
		
		// The setup listener is removed before the result is checked, so it runs once whether
		// setup succeeded or failed, and init cannot register it again because ListnersAdded is
		// already true.
		SA_Singleton<AndroidInAppPurchaseManager>.instance.removeEventListener("on_billing_setup_finished", OnBillingConnected);
		if (result.isSuccess) {
			// The listener is attached before retrieveProducDetails is called, so the finish event
			// cannot fire before a handler exists.
			SA_Singleton<AndroidInAppPurchaseManager>.instance.addEventListener("on_retrieve_produc_finished", OnRetrieveProductsFinised);
			SA_Singleton<AndroidInAppPurchaseManager>.instance.retrieveProducDetails();
		} 
		
		Debug.Log ("Connection Responce: " + result.response.ToString() + " " + result.message);
		
	}
	
	
	private static void OnRetrieveProductsFinised(CEvent e) {
		BillingResult result = e.data as BillingResult;
		
		// One-shot like the setup listener: removed on both success and failure.
		SA_Singleton<AndroidInAppPurchaseManager>.instance.removeEventListener("on_retrieve_produc_finished", OnRetrieveProductsFinised);
		
		if (result.isSuccess) {
			UpdateStoreData();
			
			_isInited = true;
			
		} else {
			
		}
	}
	
	/// <summary>
	/// Logs each loaded product title, then consumes any coin product still owned. For example, if
	/// the inventory reports mobs_coin1 as purchased, consume(mobs_coin1) runs, and a successful
	/// consume event then leads to OnProcessingConsumeProduct and a receipt.
	/// </summary>
	private static void UpdateStoreData() {
		foreach(GoogleProductTemplate product in SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.products) {
			
			Debug.Log("Loaded product: " + product.title);
		}
		
		
		if(SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.IsProductPurchased(COINS_ITEM0)) {
			consume(COINS_ITEM0);
		}
		
		if(SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.IsProductPurchased(COINS_ITEM1)) {
			consume(COINS_ITEM1);
		}
		
		if(SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.IsProductPurchased(COINS_ITEM2)) {
			consume(COINS_ITEM2);
		}
		
		
	}
	
}
