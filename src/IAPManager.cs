/*
 * Handles the remove-ads purchase by starting the store, buying or restoring, and applying the
 * result. When the store reports a remove_ads balance of at least one, it hides the banner and
 * stores RemoveAds=1 in PlayerPrefs, which other code reads to skip ads.
 */
using UnityEngine;
using Soomla.Store;
using UnityEngine.UI;

public class IAPManager : MonoBehaviour {
	public static bool purchased;
	private float timer;

	public Animator restoreTextAnim;

	/// <summary>
	/// The handlers are attached before Initialize so events raised while the store starts are
	/// received.
	/// </summary>
	void Awake(){
		purchased = false;
		StoreEvents.OnItemPurchased += PurchaseCallback;
		StoreEvents.OnRestoreTransactionsFinished += RestoreTransactionsCallback;
		StoreEvents.OnSoomlaStoreInitialized += OnSoomlaStoreInitialized;
		SoomlaStore.Initialize(new IAPItems());
	}

	void RestoreTransactionsCallback(bool result){
		if (result) {
			CheckIAPStatus ();
			restoreTextAnim.gameObject.GetComponent<Text> ().text = Managers.locManager.GetLocalizedString ("Purchases restored");
			restoreTextAnim.SetTrigger ("Success");
		} else {
			restoreTextAnim.gameObject.GetComponent<Text> ().text = Managers.locManager.GetLocalizedString ("Restore failed");
			restoreTextAnim.SetTrigger ("Success");
		}
	}

	void OnSoomlaStoreInitialized() {}

	/// <summary>
	/// Once a buy or restore has been requested, this re-checks the balance every 0.5 s while on
	/// the game over screen, alongside the event callbacks.
	/// </summary>
	void Update(){
		if (purchased && SceneManager.gameState == "GameOver") {
			timer += Time.deltaTime;
			if (timer >= .5f) {
				CheckIAPStatus ();
				timer = 0;
			}
		}
	}

	void PurchaseCallback(PurchasableVirtualItem pvi, string payload){
		if (PlayerPrefs.GetInt ("RemoveAds") == 0 &&
			StoreInventory.GetItemBalance ("remove_ads") >= 1) {
			if (AdsManager.bannerShown) {
				Managers.adsManager.HideBanner ();
				AdsManager.bannerShown = false;
			}
			PlayerPrefs.SetInt ("RemoveAds", 1);
		}
	}

	/// <summary>
	/// The RemoveAds==0 guard makes repeat calls do nothing once the flag is stored.
	/// </summary>
	void CheckIAPStatus(){
		if (PlayerPrefs.GetInt ("RemoveAds") == 0 &&
			StoreInventory.GetItemBalance ("remove_ads") >= 1) {
			Managers.adsManager.HideBanner ();
			PlayerPrefs.SetInt ("RemoveAds", 1);
		}
	}

	public void PurchaseRemoveAds(){
		StoreInventory.BuyItem ("remove_ads");
		purchased = true;
	}

	public void RestorePurchases(){
		purchased = true;
		SoomlaStore.RestoreTransactions ();
	}
}
