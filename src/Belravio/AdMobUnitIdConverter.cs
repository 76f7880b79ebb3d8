/*
 * Looks up the AdMob unit id string for an ad category in a table built once by the static
 * constructor. Any category not in the table throws KeyNotFoundException from the indexer.
 */
using System.Collections.Generic;

namespace Belravio {
	public class AdMobUnitIdConverter {
    	static Dictionary<AdCategory, string> dict;

    	static AdMobUnitIdConverter() {
    		var d = new Dictionary<AdCategory, string>();
    		d.Add(AdCategory.banner, "YOUR_ADMOB_BANNER_UNIT_ID");
    		d.Add(AdCategory.interstitial, "YOUR_ADMOB_INTERSTITIAL_UNIT_ID");
    		d.Add(AdCategory.reward_video, "YOUR_ADMOB_REWARD_VIDEO_UNIT_ID");
    		d.Add(AdCategory.return_interstitial, "YOUR_ADMOB_RETURN_INTERSTITIAL_UNIT_ID");
    		dict = d;
    	}

		public static string ToUnitIdString(AdCategory c) {
			return dict[c];
		}
	}
}
