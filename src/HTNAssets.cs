/*
 * Declares two currencies and one lifetime good, which the store reads through GetCurrencies and
 * GetGoods.
 */
using Soomla.Store;

public class HTNAssets : IStoreAssets {
	public static VirtualCurrency COIN_CURRENCY = new VirtualCurrency("Coins", "", "htn_coins");
	public static VirtualCurrency MONEY_CURRENCY = new VirtualCurrency("Money", "", "htn_money");
	/// <summary>
	/// The store registers items and keeps balances under the item id, which is the third argument.
	/// </summary>
	public static VirtualGood UNLOCK_ALL_GOOD = new LifetimeVG("Unlock All", "Unlocks every track, girl, car and part", "unlock_all");

	public VirtualCurrency[] GetCurrencies(){
		return new VirtualCurrency[]{COIN_CURRENCY, MONEY_CURRENCY};
	}

	public VirtualGood[] GetGoods(){
		return new VirtualGood[]{UNLOCK_ALL_GOOD};
	}
}
