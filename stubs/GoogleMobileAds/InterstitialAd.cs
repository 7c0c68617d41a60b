// Stand-in for the AdMob plug-in (GoogleMobileAds.Api), not rebuilt: no network. A load reports
// back as loaded, or as failed while FailLoads is set (only tests set it); Show writes one line
// naming the ad unit; Destroy lets the ad and its handlers go.
using System;

namespace GoogleMobileAds.Api
{
    public class InterstitialAd
    {
        public static bool FailLoads;

        private readonly string adUnitId;
        private bool loaded;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        public InterstitialAd(string adUnitId)
        {
            this.adUnitId = adUnitId;
        }

        public void LoadAd(AdRequest request)
        {
            if (FailLoads)
            {
                OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = "No fill" });
                return;
            }
            loaded = true;
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        public void Show()
        {
            Console.WriteLine("AdMob interstitial shown: " + adUnitId);
        }

        public void Destroy()
        {
            loaded = false;
            OnAdLoaded = null;
            OnAdFailedToLoad = null;
        }
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }
}
