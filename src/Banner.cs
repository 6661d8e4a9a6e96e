/*
 * Shows a theme banner whose sprite reflects whether its theme is open, and forwards taps to
 * GameController.
 */
using UnityEngine;

public class Banner : MonoBehaviour {
	public int themeIdx = 0;
	public GameObject borderObj;
	public GameObject infoObj;
	public tk2dSprite spr;
	string spriteName;

	public void Init() {
		spr = GetComponent<tk2dSprite>();
		// Caches the original sprite name once, so later Init calls don't pick up the locked
		// variant.
		if( spriteName == null )
			spriteName = spr.GetCurrentSpriteDef().name;
		UpdateTheme ();
	}
	void Update () {
	
	}

	public void UpdateTheme() {
		if (themeIdx == -1)
			return;
		if (User.Instance.themeOpen [themeIdx] == 1) {
			spr.SetSprite (spriteName);
		} else {
			// Locked themes use the name plus " 1", so "A" becomes "A 1".
			spr.SetSprite (spriteName+" 1");
		}
	}

	public void OnClick() {
		GameController.Instance.OnStoryClick (themeIdx);
	}

	public void OnInfoClick() {
		if (themeIdx < 0)
			return;
		Debug.Log("InfoClick " + themeIdx);
		GameController.Instance.OnInfoClick (themeIdx);
	}

	public void OnInfoDown() {

	}

	public void SetSelect (bool isOn) {
		borderObj.SetActive (isOn);
		if (infoObj) {
			infoObj.SetActive (isOn);
		}
	}
}
