// Stand-in for the Soomla store, a billing service that is not rebuilt: only the members that this project's
// code calls. Item balances are kept in memory for the run and giving and taking are real; nothing is ever
// bought through it, so "unlock_all" stays at 0 unless a test's own call gives it.
using System.Collections.Generic;

namespace Soomla {
	public class Reward {
	}
}

namespace Soomla.Store {
	public interface IStoreAssets {
		VirtualCurrency[] GetCurrencies();
		VirtualGood[] GetGoods();
	}

	public class VirtualItem {
		public string ItemId;

		public VirtualItem(string name, string description, string itemId){
			ItemId = itemId;
		}
	}

	public class VirtualCurrency : VirtualItem {
		public VirtualCurrency(string name, string description, string itemId) : base(name, description, itemId) {}

		public int GetBalance(){
			return StoreInventory.GetItemBalance(ItemId);
		}
	}

	public class VirtualGood : VirtualItem {
		public VirtualGood(string name, string description, string itemId) : base(name, description, itemId) {}
	}

	public class LifetimeVG : VirtualGood {
		public LifetimeVG(string name, string description, string itemId) : base(name, description, itemId) {}
	}

	public static class SoomlaStore {
		public static void Initialize(IStoreAssets storeAssets){
			foreach (VirtualItem item in storeAssets.GetCurrencies()) StoreInfo.items[item.ItemId] = item;
			foreach (VirtualItem item in storeAssets.GetGoods()) StoreInfo.items[item.ItemId] = item;
		}
	}

	public static class StoreInfo {
		internal static Dictionary<string, VirtualItem> items = new Dictionary<string, VirtualItem>();

		public static VirtualItem GetItemByItemId(string itemId){
			return items[itemId];
		}
	}

	public static class StoreInventory {
		static Dictionary<string, int> balances = new Dictionary<string, int>();

		public static int GetItemBalance(string itemId){
			int balance;
			balances.TryGetValue(StoreInfo.GetItemByItemId(itemId).ItemId, out balance);
			return balance;
		}

		public static void GiveItem(string itemId, int amount){
			balances[itemId] = GetItemBalance(itemId) + amount;
		}
	}
}
