/*
 * Wraps one interstitial ad as a scene singleton. InitAds stores the unit id and a gate callback,
 * and LoadAds builds and requests a fresh ad. ShowAds shows the ad if it has loaded, or else runs
 * the after-ads callback at once.
 */
using UnityEngine;
using System.Collections;
using GoogleMobileAds.Api;

public class AdsManager : MonoBehaviour {
	public delegate void DoAfterAds();
	public delegate bool IsShowAds();
	IsShowAds isShowAds;
	DoAfterAds doAfterAds;
	public static AdsManager Instance;
	void Awake() {
		Instance = this;
	}
	
	void Start () {
	
	}

	bool isAdsDirty = true;
	
	InterstitialAd interstitial;
	string adsID;

	bool isAdsShowRequested;
	public void InitAds(string adsID, IsShowAds cb) {
		this.adsID = adsID;
		isShowAds = cb;
	}

	public void LoadAds() {
		isAdsShowRequested = false;
		// InitAds must run first, since isShowAds is invoked here; isAdsDirty stops a reload while
		// an unshown ad is still pending.
		if (!isShowAds()) return;
		if (!isAdsDirty) return;
		
		if (interstitial != null) {
			interstitial.Destroy();
			interstitial = null;
		}
		
		interstitial = new InterstitialAd(adsID);
		interstitial.AdClosed += OnAdsClosed;
		interstitial.AdFailedToLoad += OnAdsFailed;
		
		Util.d("LoadAds1");
		AdRequest request = new AdRequest.Builder().Build();
		interstitial.LoadAd(request);
		isAdsDirty = false;
		Util.d("LoadAds2");
	}	
	public bool ShowAds(DoAfterAds cb) {
		doAfterAds = cb;
		
		if (interstitial == null) { 
			doAfterAds();
			return false;
		}
		
		if (interstitial.IsLoaded()) {
			Util.d("ShowAds");
			interstitial.Show();
			isAdsDirty = true;
			isAdsShowRequested = true;
			return true;
		}
		Util.d("SkipAds");
		doAfterAds();
		return false;
	}
	
	public void OnAdsClosed(object sender, System.EventArgs args) {
		isAdsShowRequested = false;
		// A close, or a failed load after ShowAds, both end in doAfterAds, deferred by one frame
		// through the coroutine.
		StartCoroutine(InvokeDoAfterAds());
		Util.d("OnAdsClosed");
	}
	
	public void OnAdsFailed(object sender, AdFailedToLoadEventArgs args) {
		if (isAdsShowRequested) {
			isAdsShowRequested = false;
			StartCoroutine(InvokeDoAfterAds());
		}
		// Marks the ad for replacement so the next LoadAds requests again.
		isAdsDirty = true;
		Util.d("OnAdsFailed");
	}
	
	System.Collections.IEnumerator InvokeDoAfterAds() {
		yield return null;
		doAfterAds();
	}	

	void Update () {
		
	}
}
