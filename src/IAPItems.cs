/*
 * Describes the store catalog passed to SoomlaStore.Initialize: one lifetime remove-ads good
 * bought through the market, and no currencies, packs or categories.
 */
using UnityEngine;
using Soomla.Store;

public class IAPItems : IStoreAssets {
	//virtual items
	private static string removeAdsID = "com.telbetor.fitinthehole.noads";
	private static double removeAdsPrice = 1.99;
	/// <summary>
	/// IAPManager checks the balance of the "remove_ads" item id, not the market product id.
	/// </summary>
	public static VirtualGood REMOVE_ADS = new LifetimeVG(
		"Remove Ads", 						// name
		"Remove Ads", 						// description
		"remove_ads", 						// item id
		new PurchaseWithMarket(removeAdsID, removeAdsPrice)
	);

	public int GetVersion() {
		return 2;
	}
	public VirtualCurrency[] GetCurrencies() {
		return new VirtualCurrency[]{};
	}
	public VirtualGood[] GetGoods() {
		return new VirtualGood[] {REMOVE_ADS};
	}
	public VirtualCurrencyPack[] GetCurrencyPacks() {
		return new VirtualCurrencyPack[] {};
	}
	public VirtualCategory[] GetCategories() {
		return new VirtualCategory[]{};
	}
}
