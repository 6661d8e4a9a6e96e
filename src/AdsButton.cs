/*
 * Blinks the arrow every half second from Update, and swaps the ads prompt for the animated sprite
 * as ads start and end.
 */
using UnityEngine;

public class AdsButton : MonoBehaviour {
	public GameObject arrowObject;
	public GameObject adsObject;
	public tk2dSpriteAnimator anim;
	float nextTime;
	
	void Start () {
		nextTime = 0;
	}

	public void Show(){
		// Zeroing nextTime makes the arrow toggle on the next frame.
		nextTime = 0;
		adsObject.SetActive(true);
		anim.gameObject.SetActive(false);
	}
	public void OnAdsStart() {
		adsObject.SetActive(false);
	}
	public void OnAdsEnd() {
		adsObject.SetActive(false);
		anim.gameObject.SetActive(true);
		anim.Play ();
	}

	void Update () {
		float f = 0.5f;
		if( Time.time > nextTime ) {
			arrowObject.SetActive( !arrowObject.activeSelf );
			nextTime = Time.time + f;
		}
	}

}
