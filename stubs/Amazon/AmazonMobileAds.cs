// Stand-in for the Amazon Mobile Ads plug-in (com.amazon.mas.cpt.ads), not rebuilt: no network.
// A load reports back as loaded to every listener, or as failed while FailLoads is set (only tests
// set it); ShowInterstitialAd writes one line naming the application key.
using System;
using System.Collections.Generic;

namespace com.amazon.mas.cpt.ads
{
    public delegate void AdLoadedDelegate(Ad ad);

    public delegate void AdFailedToLoadDelegate(Ad ad);

    public class Ad
    {
    }

    public class ApplicationKey
    {
        public string StringValue;
    }

    public class ShouldEnable
    {
        public bool BooleanValue;
    }

    public class IsReady
    {
        public bool BooleanValue;
    }

    public interface IAmazonMobileAds
    {
        void RegisterApplication();
        void SetApplicationKey(ApplicationKey key);
        void EnableTesting(ShouldEnable enable);
        void EnableLogging(ShouldEnable enable);
        Ad CreateInterstitialAd();
        void LoadInterstitialAd();
        IsReady IsInterstitialAdReady();
        void ShowInterstitialAd();
        void AddAdLoadedListener(AdLoadedDelegate listener);
        void AddAdFailedToLoadListener(AdFailedToLoadDelegate listener);
    }

    public class AmazonMobileAdsImpl : IAmazonMobileAds
    {
        public static readonly IAmazonMobileAds Instance = new AmazonMobileAdsImpl();
        public static bool FailLoads;

        private readonly List<AdLoadedDelegate> loadedListeners = new List<AdLoadedDelegate>();
        private readonly List<AdFailedToLoadDelegate> failedListeners = new List<AdFailedToLoadDelegate>();
        private string key;
        private Ad ad;
        private bool ready;

        public void RegisterApplication()
        {
        }

        public void SetApplicationKey(ApplicationKey key)
        {
            this.key = key.StringValue;
        }

        public void EnableTesting(ShouldEnable enable)
        {
        }

        public void EnableLogging(ShouldEnable enable)
        {
        }

        public Ad CreateInterstitialAd()
        {
            ready = false;
            return ad = new Ad();
        }

        /// <summary>
        /// Answers at once, within this call, where the plug-in fetches an ad over the network and
        /// calls the listeners later.
        /// </summary>
        public void LoadInterstitialAd()
        {
            ready = !FailLoads;
            if (ready)
            {
                loadedListeners.ForEach(l => l(ad));
            }
            else
            {
                failedListeners.ForEach(l => l(ad));
            }
        }

        public IsReady IsInterstitialAdReady()
        {
            return new IsReady { BooleanValue = ready };
        }

        /// <summary>
        /// Shows no ad, unlike the plug-in, which puts the loaded interstitial on screen.
        /// </summary>
        public void ShowInterstitialAd()
        {
            Console.WriteLine("Amazon interstitial shown: " + key);
        }

        public void AddAdLoadedListener(AdLoadedDelegate listener)
        {
            loadedListeners.Add(listener);
        }

        public void AddAdFailedToLoadListener(AdFailedToLoadDelegate listener)
        {
            failedListeners.Add(listener);
        }
    }
}
