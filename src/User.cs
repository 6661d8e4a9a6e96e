using UnityEngine;
using SimpleJSON;

public class User : MonoBehaviour {
	public static User Instance;
	const int THEME_COUNT = 4;

	public int linkIdx;
	public int linkGameIdx;
	public int linkThemeIdx;
	public int currentTheme;
	// 0 never tried, 1 signed in, 2 sign-in failed
	public int gpsLoginState;
	/// <summary>
	/// Indexed by theme number and saved as themeOpen0 to themeOpen3 and maxLevels0 to maxLevels3.
	/// </summary>
	public int[] themeOpen = new int[THEME_COUNT];
	public int[] maxLevels = new int[THEME_COUNT];

	int gold;
	int maxScore;
	int playCount;
	int rated;
	int adsRemoved;

	void Awake() {
		Instance = this;
	}

	public int GetGold() {
		return gold;
	}

	public void AddGold(int n) {
		gold += n;
	}

	public void UseGold(int n) {
		// Nothing here stops gold going below zero; callers compare against GetGold first.
		gold -= n;
	}

	public int GetMaxScore() {
		return maxScore;
	}

	public void UpdatePlayData(int playCount, int score, int level) {
		// The play count is added to, not replaced. Score and level only ever raise the stored
		// bests, and the level best is kept under currentTheme.
		this.playCount += playCount;
		if (score > maxScore)
			maxScore = score;
		if (level > maxLevels [currentTheme])
			maxLevels [currentTheme] = level;
	}

	public bool IsRated() {
		return rated == 1;
	}

	public void SetRated(bool isRated) {
		rated = isRated ? 1 : 0;
	}

	public void SetAdsRemoved(bool isRemoved) {
		adsRemoved = isRemoved ? 1 : 0;
	}

	public void LoadData() {
		string userStr = PlayerPrefs.GetString(GameConfig.PREF_USER);
		Util.d ("User LOAD: " + userStr);
		// An empty pref, as on a first run, parses as an empty object, so every field reads 0.
		JSONNode root = JSON.Parse(userStr.Length == 0 ? "{}" : userStr);
		gold = root ["gold"].AsInt;
		maxScore = root ["maxScore"].AsInt;
		playCount = root ["playCount"].AsInt;
		rated = root ["rated"].AsInt;
		adsRemoved = root ["adsRemoved"].AsInt;
		linkIdx = root ["linkIdx"].AsInt;
		linkGameIdx = root ["linkGameIdx"].AsInt;
		linkThemeIdx = root ["linkThemeIdx"].AsInt;
		currentTheme = root ["currentTheme"].AsInt;
		gpsLoginState = root ["gpsLoginState"].AsInt;
		for (int i = 0; i < THEME_COUNT; i++) {
			themeOpen [i] = root ["themeOpen" + i].AsInt;
			maxLevels [i] = root ["maxLevels" + i].AsInt;
		}
		// theme 0 has neither a gold price nor a SKU: it is open from the start
		if (userStr.Length == 0)
			themeOpen [0] = 1;
	}

	public void SaveData() {
		// Built afresh each time, so any key not written below is dropped from the saved pref.
		JSONNode root = JSON.Parse("{}");
		root ["gold"].AsInt = gold;
		root ["maxScore"].AsInt = maxScore;
		root ["playCount"].AsInt = playCount;
		root ["rated"].AsInt = rated;
		root ["adsRemoved"].AsInt = adsRemoved;
		root ["linkIdx"].AsInt = linkIdx;
		root ["linkGameIdx"].AsInt = linkGameIdx;
		root ["linkThemeIdx"].AsInt = linkThemeIdx;
		root ["currentTheme"].AsInt = currentTheme;
		root ["gpsLoginState"].AsInt = gpsLoginState;
		for (int i = 0; i < THEME_COUNT; i++) {
			root ["themeOpen" + i].AsInt = themeOpen [i];
			root ["maxLevels" + i].AsInt = maxLevels [i];
		}
		Util.d ("User SAVE: " + root.ToString());
		PlayerPrefs.SetString(GameConfig.PREF_USER, root.ToString());
	}
}
