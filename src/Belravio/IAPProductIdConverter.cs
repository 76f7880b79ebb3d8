/*
 * Converts between IAPProduct values and store product id strings using one table. The forward
 * lookup throws KeyNotFoundException for an unmapped product such as None. The reverse lookup
 * scans the table and returns IAPProduct.None for an unknown id.
 */
using System.Collections.Generic;

namespace Belravio {
	public class IAPProductIdConverter {
    	static Dictionary<IAPProduct, string> dict;

    	static IAPProductIdConverter() {
    		var d = new Dictionary<IAPProduct, string>();
    		d.Add(IAPProduct.remove_ads, "remove_ads");
    		dict = d;
    	}

		public static string ToProductIdString(IAPProduct p) {
			return dict[p];
		}

		public static IAPProduct ToIAPProduct(string productId) {
			foreach (var e in dict) {
				if (e.Value == productId) {
					return e.Key;
				}
			}
			return IAPProduct.None;
		}
	}
}
