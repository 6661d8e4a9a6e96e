/*
 * Keeps player options (sound, vibration, language) in a JSON object saved to PlayerPrefs under
 * one key. Load registers the defaults and fills in any option missing from the stored JSON, so it
 * must run before Get, Set or PlaySound. Save writes the object back.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

public class RuntimeUtil : MonoBehaviour {
	const string PREF_OPTION = "option";
	public static RuntimeUtil Instance;
	public const int OPT_SOUND = 0;
	public const int OPT_VIBRATION = 1;
	public const int OPT_LANG = 2;
	Dictionary <int, string> optionDict = new Dictionary<int, string>();
	Dictionary <int, int> optionDefaultDict = new Dictionary<int, int>();
	
	void Awake() {
		Instance = this;
		optionDict = new Dictionary <int, string>();
		optionDefaultDict = new Dictionary <int, int>();
	}

	void Start () {
	
	}

	public void LoadDefaultOptions() {
		AddOption (OPT_SOUND, "sound", 1);
		AddOption (OPT_VIBRATION, "vibrate", 0);
		// Language defaults to 1 on a Korean system, otherwise 0.
		AddOption (OPT_LANG, "lang", (Application.systemLanguage == SystemLanguage.Korean) ? 1 : 0);
	}

	void AddOption(int opt, string key, int def) {
		// Dictionary.Add throws on a repeated id, so Load, which registers the defaults, can run
		// only once per instance.
		optionDict.Add (opt, key);
		optionDefaultDict.Add (opt, def);
	}
	
	JSONNode root;

	public void Save() {
		if (root != null) {
			Util.d ("Option SAVE: " + root.ToString());
			PlayerPrefs.SetString(PREF_OPTION, root.ToString());
		}
	}

	public int Get(int opt) {
		string key = optionDict [opt];
		return root [key].AsInt;
	}

	public void Set(int opt, int val) {
		string key = optionDict [opt];
		root [key].AsInt = val;
	}

	public void Load() {
		LoadDefaultOptions ();
		string optionStr = PlayerPrefs.GetString(PREF_OPTION);
		Util.d ("Option LOAD: " + optionStr);
		if (optionStr.Length == 0)
		{
			optionStr = "{}";
			root = JSON.Parse(optionStr);
			foreach (KeyValuePair<int, string> pair in optionDict) {
				int def = optionDefaultDict[pair.Key];
				Set (pair.Key, def);
			}		
		} else {
			root = JSON.Parse(optionStr);
			foreach (KeyValuePair<int, string> pair in optionDict) {
				// Keys already stored keep their values; for example, a saved {"sound":0} loads
				// with sound 0 and default vibrate and lang.
				if (root [pair.Value] == null)
					Set (pair.Key, optionDefaultDict[pair.Key]);
			}
		}
	}	
	public void PlaySound(AudioClip clip) {
		if (Get (OPT_SOUND) == 1)
			audio.PlayOneShot (clip);
	}
	void Update () {
	
	}
}
