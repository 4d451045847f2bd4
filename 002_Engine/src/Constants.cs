/*
 * Holds the game's shared configuration as public static fields: service keys, store and rating
 * targets, version strings and the catalogue of credit packages offered for purchase. Any code can
 * read these fields without an instance. Because none of them is readonly, an assignment anywhere
 * changes the value every later reader sees. GetPackageNames turns the package list into its
 * product names, in list order.
 */
using UnityEngine;
using System.Collections.Generic;

public class Constants
{
	public static string FLURRY_ANDROID_KEY = "YOUR_FLURRY_ANDROID_KEY";
	public static string FLURRY_IOS_KEY = "YOUR_FLURRY_IOS_KEY";
	public static string LOCALYTICS_KEY = "YOUR_LOCALYTICS_KEY";
	public static string MAT_ID = "YOUR_MAT_ID";
	public static string MAT_KEY = "YOUR_MAT_KEY";
	public static string COUNTLY_KEY = "YOUR_COUNTLY_KEY";
	public static string TAPJOY_ANDROID_ID = "YOUR_TAPJOY_ANDROID_ID";
	public static string TAPJOY_ANDROID_KEY = "YOUR_TAPJOY_ANDROID_KEY";
	public static string TAPJOY_IOS_ID = "YOUR_TAPJOY_IOS_ID";
	public static string TAPJOY_IOS_KEY = "YOUR_TAPJOY_IOS_KEY";
	public static string MDOTM_ANDROID = "YOUR_MDOTM_ANDROID_KEY";
	public static string MDOTM_IOS = "YOUR_MDOTM_IOS_KEY";
	/// <summary>
	/// Sandbox counterparts of the keys above are kept in separate fields, and nothing in this
	/// class chooses between the two sets.
	/// </summary>
	public static string SANDBOX_FLURRY_ANDROID_KEY = "YOUR_SANDBOX_FLURRY_ANDROID_KEY";
	public static string SANDBOX_FLURRY_IOS_KEY = "YOUR_SANDBOX_FLURRY_IOS_KEY";
	public static string SANDBOX_LOCALYTICS_KEY = "YOUR_SANDBOX_LOCALYTICS_KEY";
	public static string SANDBOX_COUNTLY_KEY = "YOUR_SANDBOX_COUNTLY_KEY";
	public static string ANDROID_STORE_KEY = "YOUR_ANDROID_STORE_PUBLIC_KEY";
	
	/// <summary>
	/// The list is built once by the static initializer, and its order is the order GetPackageNames
	/// reports. Each entry takes a product string followed by six numeric arguments whose meaning
	/// is set by PurchasePackage. The list itself is mutable, so entries added or removed at
	/// runtime show up in later calls to GetPackageNames.
	/// </summary>
	public static List<PurchasePackage> PurchasePackages = new List<PurchasePackage>(){
		new PurchasePackage("kf_credits_2500000_9999a", 1000000f, 2500000f, 150f, 9999f, 0, 0),
		new PurchasePackage("kf_credits_700000_4999a", 400000f, 700000f, 75f, 4999f, 1, 0),
		new PurchasePackage("kf_credits_300000_1999a", 200000f, 300000f, 50f, 1999f, 2, 0),
		new PurchasePackage("kf_credits_78000_999a", 60000f, 78000f, 30f, 999f, 3, 0),
		new PurchasePackage("kf_credits_12000_499a", 10000f, 12000f, 20f, 499f, 4, 0),
		new PurchasePackage("kf_credits_3300_199a", 3000f, 3300f, 10f, 199f, 5, 0),
		new PurchasePackage("kf_credits_100000_999a_1mfor10", 100000f, 100000f, 10f, 999f, 99, 0),
		new PurchasePackage("kf_credits_1800000_4999a_150more", 1800000f, 1800000f, 10f, 4999f, 99, 0),
		new PurchasePackage("kf_credits_120000_999a_50more", 120000f, 120000f, 10f, 999f, 99, 0),
		new PurchasePackage("kf_credits_156000_999a_100more", 156000f, 156000f, 10f, 999f, 99, 0),
		new PurchasePackage("kf_credits_2500000_4999a_50off", 2500000f, 2500000f, 10f, 4999f, 99, 0),
		new PurchasePackage("kf_credits_2500000_1999a_80off", 2500000f, 2500000f, 10f, 1999f, 99, 0),
		new PurchasePackage("kf_credits_300000_999a_50off", 300000f, 300000f, 10f, 999f, 99, 0),
		new PurchasePackage("kf_credits_450000_1999a_50more", 450000f, 450000f, 10f, 1999f, 99, 0),
		new PurchasePackage("kf_credits_5000000_9999a_100more", 5000000f, 5000000f, 10f, 9999f, 99, 0),
		new PurchasePackage("kf_credits_600000_1999a_100more", 600000f, 600000f, 10f, 1999f, 99, 0),
		new PurchasePackage("kf_credits_700000_1999a_50off", 700000f, 700000f, 10f, 1999f, 99, 0),
	};

	public static string LINK_SCHEME = "slotskingsfortune";
	
	/// <summary>
	/// There are two separate version strings, so changing one leaves the other as it is.
	/// </summary>
	public static string GAME_VERSION = "1.9.0";
	public static string STATS_GAME_VERSION = "1.9.1";
	public static string SUPPORT_EMAIL = "support@kingsfortune.example";
	/// <summary>
	/// There are three rating targets, one for each mobile store link form and an https page. The
	/// https page and RATE_APP_TARGET_ANDROID carry the same listing id.
	/// </summary>
	public static string RATE_APP_TARGET_IOS = "itms-apps://itunes.apple.com/WebObjects/MZStore.woa/wa/viewContentsUserReviews?id=806490213&onlyLatestVersion=true&pageNumber=0&sortOrdering=1&type=Purple+Software";
	public static string RATE_APP_TARGET_ANDROID = "market://details?id=com.CalreTro.SlotsKingsFortune";
	public static string RATE_APP_TARGET_WEB = "https://play.google.com/store/apps/details?id=com.CalreTro.SlotsKingsFortune";
	public static string S3_BASE = "https://s3-us-west-1.amazonaws.com/calretro/KingsFortune";
	public static string TANGO_NAME = "SlotsKingsFortune";
	public static string APP_PREFIX = "kf";
	public static string PLAYHAVEN_ANDROID_TOKEN = "YOUR_PLAYHAVEN_ANDROID_TOKEN";
	public static string PLAYHAVEN_ANDROID_SECRET = "YOUR_PLAYHAVEN_ANDROID_SECRET";
	public static string PLAYHAVEN_IOS_TOKEN = "YOUR_PLAYHAVEN_IOS_TOKEN";
	public static string PLAYHAVEN_IOS_SECRET = "YOUR_PLAYHAVEN_IOS_SECRET";
	public static string CHARTBOOST_ANDROID_ID = "YOUR_CHARTBOOST_ANDROID_ID";
	public static string CHARTBOOST_ANDROID_SIG = "YOUR_CHARTBOOST_ANDROID_SIGNATURE";
	public static string CHARTBOOST_IOS_ID = "YOUR_CHARTBOOST_IOS_ID";
	public static string CHARTBOOST_IOS_SIG = "YOUR_CHARTBOOST_IOS_SIGNATURE";
	public static string GAMECENTER_LEADERBOARD = "KFHighestWinLeaderboard";
	
	/// <summary>
	/// The method walks PurchasePackages in order and collects each ProductName. An empty list
	/// gives an empty array, and duplicate names are kept, not merged.
	/// </summary>
	public static string[] GetPackageNames() {
		List<string> names = new List<string>();
		foreach(PurchasePackage pack in PurchasePackages) {
			names.Add(pack.ProductName);
		}
		// ToArray returns a new array on each call, so callers can change the result without
		// touching PurchasePackages.
		return names.ToArray();
	}
}
