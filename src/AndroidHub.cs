/*
 * Bridges to the Android activity through AndroidJavaObject calls for analytics logging and in-app
 * billing, and relays results back to game callbacks. ConfigFlurry and ConfigIAB must run before
 * Start, which reads the keys and starts both services. In the editor Start skips all of this, so
 * isHub stays false and every call returns early. The public methods taking a string report
 * billing progress: they forward skus to the stored delegates and clear the single in-flight
 * purchase flag.
 */
using UnityEngine;

public class AndroidHub : MonoBehaviour {
	public delegate void OnRestoreItem(string sku);
	public delegate void OnBuyItem(string sku);
	public delegate void OnCheckBuyItem(string[] skuList);	
	OnRestoreItem onRestoreItem;
	OnBuyItem onBuyItem;	
	OnCheckBuyItem onCheckBuyItem;
	AndroidJavaObject activity;
	AndroidJavaClass unityPlayerClass;
	
	public static AndroidHub Instance = null;
	bool isHub;
	bool isBillDone = false;
	public bool IsBillDone() {
		return isBillDone;
	}
	bool isBuyRequested;
	
	void Awake() {
		Instance = this;
	}
	
	string flurryKey = null;
	string iabPublicKey = null;
	public void ConfigFlurry(string flurryKey) {
		this.flurryKey = flurryKey;
	}
	
	public void ConfigIAB(string publicKey, OnBuyItem onBuyItem, OnCheckBuyItem onCheckBuyItem, OnRestoreItem onRestoreItem) {
		Util.d ("ConfigIAB" + publicKey);
		iabPublicKey = publicKey;
		this.onBuyItem = onBuyItem;
		this.onCheckBuyItem = onCheckBuyItem;
		this.onRestoreItem = onRestoreItem;
	}
	
	void Start () {
		Util.d ("AndroidHub.Start");
		isHub = false;
		// In the editor billing counts as done right away; on a device it stays false until one of
		// the billing result methods sets it.
		isBillDone = true;
		isBuyRequested = false;
		if( !Application.isEditor ) {
			isBillDone = false;
			unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			activity = unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");
			isHub = true;
			if( flurryKey != null )
				InitFlurry();
			InitBill();
		}
	}
	
	public void Release() {
		if( !isHub )
			return;
		Util.d ("PluginManager.Release");
		if( activity != null ) {
			activity.Call ("ReleaseAll");
			Util.d ("PluginManager.Release Done");
		}
	}
	
	bool isFluryInit;
	void InitFlurry() {
		if( !isHub || flurryKey == null )
			return;
		if( activity != null ) {
			activity.Call ("InitFlurry", flurryKey);
			Util.d ("InitFlurry Done");
		}
		isFluryInit = true;
	}
	
	public void LogEvent(string log) {
		// Does nothing until InitFlurry has run, which needs a Flurry key set before Start.
		if( !isHub || !isFluryInit ) return;
		if( activity != null ) {
			activity.Call ("LogEvent", log);
		}
	}
	
	void InitBill() {
		if( !isHub ) return;
		Util.d ("InitBill");
		if( activity != null ) {
			activity.Call ("InitBill", iabPublicKey);
			Util.d ("InitBill Done");
		}
	}
	
	public void BillUtilSuccess(string message) {
		Util.d("BillUtilSuccess: " + message);
		isBillDone = true;
	}
	
	public void BillUtilError(string message) {
		Util.d("BillUtilError: " + message);
		isBillDone = true;
	}	
	
	public void CheckPurchaseDone(string skuList) {
		Util.d("CheckPurchaseDone sku list:" + skuList);
		char[] charSep = {':'};
		// Splits on colons: "a:b" gives {"a", "b"}, and an empty string gives one empty entry.
		string[] slist = skuList.Split(charSep);
		if( onCheckBuyItem != null )
			onCheckBuyItem (slist);
		isBillDone = true;
	}
	
	void BuyMultipleDone(string skuList) {
		//not used
	}
	
	public void TryBuy(string sku) {
		if( !isHub )
			return;
		// Only one purchase may be pending. The flag clears in BuyDone, BillUtilPurchaseError,
		// ResultBuyItem or ResultRestoreItem, and until then further TryBuy calls are dropped.
		if( isBuyRequested )
			return;
		Util.d ("TryBuy "+sku);
		isBuyRequested = true;
		if( activity != null ) {
			activity.Call ("TryBuy", sku);
		}
	}
	
	public void BuyDone(string sku) {
		Util.d ("BuyDone sku:" + sku);
		// Logs the purchase before notifying the game, then frees the purchase slot.
		LogEvent(string.Format("buy {0}", sku));
		if(onBuyItem != null)
			onBuyItem(sku);		
		isBuyRequested = false;
	}
	
	public void BillUtilPurchaseError(string message) {
		Util.d("BillUtilPurchaseError: " + message);
		isBuyRequested = false;
	}
	
	public void ResultBuyItem(string result) {
		Util.d("ResultBuyItem " + result);
		isBuyRequested = false;
	}
	
	public void RestoreCompletedTransactions() {
		//not used
	}
	
	public void ResultRestoreItem(string sku) {
		Util.d ("RestoreDone sku:" + sku);
		LogEvent(string.Format("restore {0}", sku));
		if(onRestoreItem != null)
			onRestoreItem(sku);		
		isBuyRequested = false;
	}
}
