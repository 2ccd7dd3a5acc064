// Stand-in for the Soomla store (Soomla.Store). It answers unpaid: buying changes no balance and
// raises no purchase, and a restore restores nothing and reports success. Only a test's own call
// may mark an item paid (SoomlaStore.paidItems) or make a restore fail (SoomlaStore.restoreFails).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Soomla.Store {

	public interface IStoreAssets {
		int GetVersion ();
		VirtualCurrency[] GetCurrencies ();
		VirtualGood[] GetGoods ();
		VirtualCurrencyPack[] GetCurrencyPacks ();
		VirtualCategory[] GetCategories ();
	}

	public class VirtualCurrency { }
	public class VirtualCurrencyPack { }
	public class VirtualCategory { }

	public class PurchaseWithMarket {
		public PurchaseWithMarket (string productId, double price) { }
	}

	public class PurchasableVirtualItem {
		public string ItemId;
		public PurchasableVirtualItem (string name, string description, string itemId, PurchaseWithMarket purchaseType) { ItemId = itemId; }
	}

	public class VirtualGood : PurchasableVirtualItem {
		public VirtualGood (string name, string description, string itemId, PurchaseWithMarket purchaseType) : base (name, description, itemId, purchaseType) { }
	}

	public class LifetimeVG : VirtualGood {
		public LifetimeVG (string name, string description, string itemId, PurchaseWithMarket purchaseType) : base (name, description, itemId, purchaseType) { }
	}

	public static class StoreEvents {
		public static Action<PurchasableVirtualItem, string> OnItemPurchased;
		public static Action<bool> OnRestoreTransactionsFinished;
		public static Action OnSoomlaStoreInitialized;
	}

	public static class SoomlaStore {
		public static HashSet<string> paidItems = new HashSet<string> ();
		public static bool restoreFails;
		internal static VirtualGood[] goods = new VirtualGood[0];
		internal static Dictionary<string, int> balances = new Dictionary<string, int> ();

		public static void Initialize (IStoreAssets assets) {
			goods = assets.GetGoods ();
			balances.Clear ();
			StoreEvents.OnSoomlaStoreInitialized?.Invoke ();
		}

		public static void RestoreTransactions () {
			// The finished event fires at once, inside this call, where the real store answers
			// later, once the market replies.
			StoreEvents.OnRestoreTransactionsFinished?.Invoke (!restoreFails);
		}
	}

	public static class StoreInventory {
		public static void BuyItem (string itemId) {
			if (SoomlaStore.paidItems.Contains (itemId)) {
				SoomlaStore.balances [itemId] = 1;
				StoreEvents.OnItemPurchased?.Invoke (SoomlaStore.goods.First (g => g.ItemId == itemId), "");
			}
		}

		public static int GetItemBalance (string itemId) {
			return SoomlaStore.balances.TryGetValue (itemId, out int balance) ? balance : 0;
		}
	}
}
