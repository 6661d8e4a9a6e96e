/*
 * Holds the game's constants: ad and billing settings, gold rewards, SKUs, achievement and
 * leaderboard IDs, store links and PlayerPrefs keys. Members declared const are compiled into the
 * code that uses them, while static fields can be changed at runtime.
 */
using UnityEngine;

public class GameConfig {
	public static bool USE_FLURRY = true;
	public static bool useGA = true;

	public const bool SHOW_ADS = false;
	public const int MIN_PLAY_COUNT_FOR_ADS = 5;

	/// <summary>
	/// Index 0 holds -1 rather than a gold amount.
	/// </summary>
	public static int[] BUY_GOLD = {
		-1,
		3000,
		6000,
		10000,
	};
	public const string SKU_NO_ADS = "knight_item_no_ads";
	public const string SKU_WITCH = "theme_witch";
	
	/// <summary>
	/// Indexed by theme; null entries have no SKU, and only the fourth theme maps to SKU_WITCH.
	/// </summary>
	public static string[] THEME_SKUS = {
		null,
		null,
		null,
		SKU_WITCH,
	};
	//1 for normal clear, 3 for hard mode or minotaur, 5 for hell mode
	public static int GIFT_GOLD = 50; 
	public const int GOLD_1 = 1;
	public const int GOLD_2 = 3;
	public const int GOLD_3 = 5;
	public static int ADS_GOLD = 500;	
	/// <summary>
	/// Thirteen slots; only indexes 4, 6, 8, 10 and 12 hold an ID, and the rest are null.
	/// </summary>
	public static string[] ACHIEVEMENTS_IDS = {
		null,
		null,
		null,
		null,
		"YOUR_ACHIEVEMENT_ID_4",
		null,
		"YOUR_ACHIEVEMENT_ID_6",
		null,
		"YOUR_ACHIEVEMENT_ID_8",
		null,
		"YOUR_ACHIEVEMENT_ID_10",
		null,
		"YOUR_ACHIEVEMENT_ID_12",
	};
	
	/// <summary>
	/// Four thresholds, matching ACH_SCORE_IDS in order and count, each four times the one before
	/// it.
	/// </summary>
	public static int[] ACH_SCORE_VAL = {
		512,
		2048,
		8192,
		32768,
	};
	
	public static string[] ACH_SCORE_IDS = {
		"YOUR_SCORE_ACHIEVEMENT_ID_0",
		"YOUR_SCORE_ACHIEVEMENT_ID_1",
		"YOUR_SCORE_ACHIEVEMENT_ID_2",
		"YOUR_SCORE_ACHIEVEMENT_ID_3",
	};
	
	/// <summary>
	/// Index 0 is null; indexes 1 to 3 hold IDs.
	/// </summary>
	public static string[] ACH_STORY = {
		null,
		"YOUR_STORY_ACHIEVEMENT_ID_1",
		"YOUR_STORY_ACHIEVEMENT_ID_2",
		"YOUR_STORY_ACHIEVEMENT_ID_3",
	};

	public const string UNITY_ADS_ID = "YOUR_UNITY_ADS_ID";
	public const string UNITY_ADS_ZONE = "rewardedVideoZone";
	public const bool ADS_TEST_MODE = false;
	public const string IAB_PUBLIC_KEY = "YOUR_IAB_PUBLIC_KEY";
	public const string FLURRY_KEY = "YOUR_FLURRY_KEY";
	public const string LEADERBOARD_ID = "YOUR_LEADERBOARD_ID";
	public const string ADS_UNIT_INTER_ID = "ca-app-pub-0000000000000000/0000000000";
	public const string CREVICE_URL = "https://play.google.com/store/apps/details?id=com.belmetix.crevicehero";
	public const string TAPSPACE_URL = "https://play.google.com/store/apps/details?id=com.lorrotia.game.tapspace";
	public const string MARKET_URL = "https://play.google.com/store/apps/details?id=com.belmetix.knight";
	public const string IAG_URL = "http://belmetix.example";
	public const string PREF_TUTORIAL = "TUTORIAL";
	public const string PREF_USER = "icon.ico.1";
}
