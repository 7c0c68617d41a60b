/*
 * Chooses and runs interstitial ad networks from a JSON list of settings. The singleton starts a
 * web request for the settings when it is created. The first LoadInterstitial call reads that
 * reply if it has finished; otherwise it uses the copy kept in PlayerPrefs or the built-in
 * default, and turns each entry into an AdMob or Amazon provider. A RootAdProvider wraps those
 * providers and tries them in list order until one reports a successful load. ShowInterstitial
 * then shows the ad from whichever provider loaded, and the providers report back to the root
 * through the two actions it assigns.
 */
using UnityEngine;
using System.Collections;
using System;
using GoogleMobileAds.Api;
using com.amazon.mas.cpt.ads;
using System.Collections.Generic;
using UnityEngine.Networking;

public class AdManager {
    /// <summary>
    /// Fallback settings, used when there is no usable server reply and no stored copy. The order
    /// of its entries sets the order in which providers are tried, and its first entry sets the
    /// spacing between loads.
    /// </summary>
    public const string DEFAULT_AD_SETTINGS = @"[{""app"":""10phases-android"",""prio"":0,""handler"":""AdMob"",""adUnit"":""YOUR_ADMOB_INTERSTITIAL_UNIT_ID_1"",""minSecondsBetween"":120},{""app"":""10phases-android"",""prio"":1,""handler"":""Amazon"",""adUnit"":""YOUR_AMAZON_APP_KEY"",""minSecondsBetween"":120},{""app"":""10phases-android"",""prio"":3,""handler"":""AdMob"",""adUnit"":""YOUR_ADMOB_INTERSTITIAL_UNIT_ID_2"",""minSecondsBetween"":120}]";
    /// <summary>
    /// The settings request and the Amazon registration run when this instance is created, before
    /// the first LoadInterstitial call.
    /// </summary>
    public static AdManager Instance = new AdManager();

    private RootAdProvider _adHandler;
    private UnityWebRequest _webRequest;

    public AdManager() {
        // The request is only started here; InitAdProviders reads the reply later, and only if
        // isDone is already true by then.
        _webRequest = UnityWebRequest.Get("https://game-settings.example/adsettings?app=10phases-android");
        _webRequest.Send();
        if (_webRequest.isError) {
            Debug.Log(_webRequest.error);
        }

        IAmazonMobileAds amazonAds = AmazonMobileAdsImpl.Instance;
        amazonAds.RegisterApplication();
    }

    /// <summary>
    /// Builds _adHandler from, in order of preference, the server reply, the stored settings, then
    /// DEFAULT_AD_SETTINGS. Once _adHandler exists this method is not run again, so a server reply
    /// that arrives after the first successful call is ignored.
    /// </summary>
    private void InitAdProviders() {

        List<AdSettings> settings = null;
        string json = string.Empty;

        if (_webRequest.isDone && !_webRequest.isError) {
            json = DownloadHandlerBuffer.GetContent(_webRequest);
            Debug.Log("Ad Settings received: \n" + json);
            settings = ParseSettings(json);
            if (settings != null && settings.Count > 0) {
                // Only settings that parse into at least one entry, each naming a known handler, are
                // saved, so a malformed server reply never replaces the last good stored copy.
                SaveAdSettings(json);
            }
        }

        // Reached when the request has not finished, has failed, or returned settings that did not
        // parse. LoadLocalAdSettings falls back to DEFAULT_AD_SETTINGS when nothing has been
        // stored.
        if (settings == null || settings.Count < 1) {
            json = LoadLocalAdSettings();
            Debug.Log("No ad settings received from server. Loading local settings.\n" + json);
            settings = ParseSettings(json);
        }

        if (settings == null || settings.Count < 1) {
            Debug.Log("No ad settings could be parsed");
            return;
        }

        // Returns null only if creating a provider throws.
        List<AdProvider> handlers = CreateHandlerFromSettings(settings);
        if (handlers == null) {
            Debug.Log("No Ad providers could be created");
            return;
        }
        _adHandler = new RootAdProvider(handlers);
        // Only the first entry's minSecondsBetween is used; with the default list, for example,
        // this is 120.
        _adHandler.minSecondsBetweenLoads = settings[0].minSecondsBetween;
        Debug.Log("Seconds between ads: " + _adHandler.minSecondsBetweenLoads);
    }

    private string LoadLocalAdSettings() {
        return PlayerPrefs.GetString("ad-settings", DEFAULT_AD_SETTINGS);
    }

    private void SaveAdSettings(string json) {
        PlayerPrefs.SetString("ad-settings", json);
    }

    /// <summary>
    /// Returns null instead of throwing when the JSON is malformed, holds no entries, or names any
    /// handler outside AdHandlerEnum. Enum.IsDefined compares names case-sensitively, so a single
    /// "admob" entry rejects the whole list.
    /// </summary>
    private List<AdSettings> ParseSettings(string json) {
        try {
            AdSettings[] array = getJsonArray<AdSettings>(json);
            if (array.Length < 1 || !Array.TrueForAll(array, s => Enum.IsDefined(typeof(AdSettings.AdHandlerEnum), s.handler))) {
                return null;
            }

            return new List<AdSettings>(array);
        } catch (Exception ex) {
            Debug.LogException(ex);
            return null;
        }
    }

    private List<AdProvider> CreateHandlerFromSettings(List<AdSettings> settings) {

        try {
            List<AdProvider> handlers = new List<AdProvider>();
            foreach (AdSettings s in settings) {
                AdProvider provider = CreateHandler(s);
                if (provider != null) {
                    handlers.Add(provider);
                }
            }

            return handlers;
        } catch (Exception ex) {
            Debug.LogException(ex);
            return null;
        }
    }

    private AdProvider CreateHandler(AdSettings s) {
        switch (s.AdHandler) {
            case AdSettings.AdHandlerEnum.AdMob:
                return new AdMobProvider() {adUnitKey = s.adUnit};
            case AdSettings.AdHandlerEnum.Amazon:
                return new AmazonAdProvider() {adUnitKey = s.adUnit};
        }

        return null;
    }

    /// <summary>
    /// Initialization is lazy: if an earlier attempt found no usable settings, each call tries
    /// again.
    /// </summary>
    public void LoadInterstitial(GameObject gameObject) {
        if (_adHandler == null) {
            InitAdProviders();
        }

        if (_adHandler != null) {
            _adHandler.LoadAd();
        }
    }

    /// <summary>
    /// Does nothing until RootAdProvider has been built by a LoadInterstitial call.
    /// </summary>
    public void ShowInterstitial() {
        if (_adHandler != null) {
            _adHandler.ShowAd();
        }
    }

    [Serializable]
    public class AdSettings {
        public enum AdHandlerEnum {
            AdMob,
            Amazon

        }

        public string app;
        public int prio;
        public string handler;
        public string adUnit;
        public int minSecondsBetween;

        public AdHandlerEnum AdHandler {
            get {
                // Enum.Parse throws for names outside the enum, but ParseSettings has already
                // rejected any list that contains one before this is read.
                return (AdHandlerEnum) Enum.Parse(typeof(AdHandlerEnum), handler);
            }
        }
    }

    private abstract class AdProvider {
        public Action<AdProvider> loadFailAction;

        public Action<AdProvider> loadSuccessAction;

        public string adUnitKey;

        public abstract void LoadAd();

        public abstract void ShowAd();
    }

    /// <summary>
    /// All instances share the Amazon singleton, and each one adds its own loaded and failed
    /// listeners to it in the constructor.
    /// </summary>
    private class AmazonAdProvider : AdProvider {
        private IAmazonMobileAds amazonAds = AmazonMobileAdsImpl.Instance;

        public AmazonAdProvider() {
            amazonAds.AddAdLoadedListener(new AdLoadedDelegate(AmazonAdLoadSuccessful));
            amazonAds.AddAdFailedToLoadListener(new AdFailedToLoadDelegate(AmazonAdLoadFailed));
        }

        public override void LoadAd() {
            ApplicationKey key = new ApplicationKey();
            key.StringValue = adUnitKey;
            // The key is set before the interstitial is created and loaded, so each load runs
            // under this provider's adUnitKey.
            amazonAds.SetApplicationKey(key);
            amazonAds.CreateInterstitialAd();
            amazonAds.LoadInterstitialAd();
        }

        public override void ShowAd() {
            if (amazonAds.IsInterstitialAdReady().BooleanValue) {
                amazonAds.ShowInterstitialAd();
            }
        }

        private void EnableAmazonTesting() {
            ShouldEnable enable = new ShouldEnable();
            enable.BooleanValue = true;
            amazonAds.EnableTesting(enable);
            amazonAds.EnableLogging(enable);
        }

        private void AmazonAdLoadSuccessful(Ad ad) {
            loadSuccessAction.Invoke(this);
        }

        private void AmazonAdLoadFailed(Ad ad) {
            loadFailAction.Invoke(this);
        }
    }

    private class AdMobProvider : AdProvider{
        private InterstitialAd interstitial;

        public void HandleOnAdFailedToLoad(object sender, AdFailedToLoadEventArgs args) {
            Debug.Log("AdMob Interstitial Failed to load: " + args.Message);
            loadFailAction.Invoke(this);
        }

        public void HandleOnAdLoad(object sender, EventArgs args) {
            loadSuccessAction.Invoke(this);
        }

        public override void LoadAd() {
            // A new InterstitialAd is made on every load, and the earlier one is destroyed.
            if (interstitial != null) {
                interstitial.Destroy();
            }
            interstitial = new InterstitialAd(adUnitKey);
            // The handlers are attached before LoadAd so that the load result reaches
            // RootAdProvider through the two actions.
            interstitial.OnAdFailedToLoad += HandleOnAdFailedToLoad;
            interstitial.OnAdLoaded += HandleOnAdLoad;
            AdRequest request = new AdRequest.Builder().Build();
            interstitial.LoadAd(request);
        }

        public override void ShowAd() {
            if (interstitial.IsLoaded()) {
                interstitial.Show();
            }
        }
    }

    /// <summary>
    /// Acts as one provider over the whole list. It walks the list with an enumerator and asks the
    /// next provider to load each time the current one reports a failure. It keeps the first
    /// provider that succeeds for ShowAd.
    /// </summary>
    private class RootAdProvider : AdProvider {
        private List<AdProvider> handlers;
        private IEnumerator<AdProvider> _loadEnumerator;
        private AdProvider _loadedHandler;
        private float _lastLoadedTime;
        public int minSecondsBetweenLoads = 120;

        public RootAdProvider(List<AdProvider> handlers) {
            this.handlers = handlers;
            foreach (AdProvider provider in handlers) {
                provider.loadFailAction = new Action<AdProvider>(HandleLoadFail);
                provider.loadSuccessAction = new Action<AdProvider>(HandleLoadSuccess);
            }
        }

        public override void LoadAd() {
            // The spacing applies once an ad has loaded, so the first load happens at once.
            if (_loadedHandler != null && Time.realtimeSinceStartup - _lastLoadedTime < minSecondsBetweenLoads) {
                Debug.Log("Not loading ad because of too short time between");
                return;
            }
            // Getting a fresh enumerator means each round starts again with the first provider in
            // the list.
            _loadEnumerator = handlers.GetEnumerator();
            _loadEnumerator.MoveNext();
            Debug.Log("Loading ad " + _loadEnumerator.Current.adUnitKey);
            _loadEnumerator.Current.LoadAd();
        }

        public override void ShowAd() {
            try {
                if (_loadedHandler != null) {
                    Debug.Log("Show ad " + _loadedHandler.adUnitKey);
                    _loadedHandler.ShowAd();
                }
            } catch (Exception ex) {
                Debug.LogException(ex);
            }
        }

        private void HandleLoadFail(AdProvider handler) {
            Debug.Log("Load ad failed " + handler.adUnitKey);
            try {
                // When the last provider fails, MoveNext returns false and nothing more is loaded
                // until the next LoadAd call. After a success the enumerator is null, so a failure
                // reported later starts nothing.
                if (_loadEnumerator != null && _loadEnumerator.MoveNext()) {
                    _loadEnumerator.Current.LoadAd();
                }
            } catch (Exception ex) {
                Debug.LogException(ex);
            }
        }

        private void HandleLoadSuccess(AdProvider handler) {
            _loadedHandler = handler;
            // Clearing the enumerator ends the round; the loaded handler stays in place until a
            // later success replaces it.
            _loadEnumerator = null;
            Debug.Log("Loaded ad " + _loadedHandler.adUnitKey);
            _lastLoadedTime = Time.realtimeSinceStartup;
        }
    }

    [Serializable]
    private class Wrapper<T>{
        public T[] array;
    }

    public static T[] getJsonArray<T>(string json) {
        // JsonUtility cannot read a top-level array, so the text is wrapped: [{...}] becomes {
        // "array": [{...}]}, which is then read into Wrapper<T>.
        string newJson = "{ \"array\": " + json + "}";
        Wrapper<T> wrapper = JsonUtility.FromJson<Wrapper<T>>(newJson);
        return wrapper.array;
    }
}
