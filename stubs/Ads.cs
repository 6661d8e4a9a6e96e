// Stand-ins for the ad services (not rebuilt): Unity Ads' rewarded videos
// (UnityEngine.Advertisements) and AdMob's interstitials (GoogleMobileAds.Api). Each ad "shown" is
// printed and finishes at once.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        static bool initialized;
        public static bool isSupported { get { return true; } }
        public static void Initialize(string gameId, bool testMode) { initialized = true; }
        public static bool IsReady(string zoneId) { return initialized; }

        public static void Show(string zoneId, ShowOptions options)
        {
            Console.WriteLine("[ad] rewarded " + zoneId);
            // Finishes inside Show; Unity Ads reports the result only after the video ends.
            options.resultCallback(ShowResult.Finished);
        }
    }
}

namespace GoogleMobileAds.Api
{
    public class AdFailedToLoadEventArgs : EventArgs { }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    public class InterstitialAd
    {
        bool loaded;
        public event EventHandler<EventArgs> AdClosed;
        public event EventHandler<AdFailedToLoadEventArgs> AdFailedToLoad;

        public InterstitialAd(string adUnitId) { }
        public void LoadAd(AdRequest request) { loaded = true; }
        public bool IsLoaded() { return loaded; }

        public void Show()
        {
            Console.WriteLine("[ad] interstitial");
            loaded = false;
            if (AdClosed != null)
                AdClosed(this, EventArgs.Empty);
        }

        public void Destroy() { loaded = false; }
    }
}
