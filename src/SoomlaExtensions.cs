/*
 * Formats a market item's price. It uses the store's own price text when present, otherwise the
 * currency and Price.
 */
using UnityEngine;

//extension method
public static class SoomlaExtensions {
	public static string GetPriceString(this Soomla.Store.MarketItem item, string currency = "$", string format = "{0}{1:N2}"){
		if(string.IsNullOrEmpty(item.MarketPriceAndCurrency)){
			return string.Format(format, currency, item.Price);
		}else{
			return item.MarketPriceAndCurrency;
		}
	}
}
