/*
 * Checks where the ad manager gets its provider list and how it walks it. A local HttpListener
 * serves the settings, PlayerPrefs key "ad-settings" holds the stored copy, and the ad that was
 * shown is read back from console output. Spacing between ads is tested by passing one manager to
 * LoadAndShow several times.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using GoogleMobileAds.Api;
using com.amazon.mas.cpt.ads;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

public class AdManagerTests
{
    /// <summary>
    /// This is the exact reply for the settings path, and it is also expected verbatim as the
    /// stored copy after a successful fetch.
    /// </summary>
    const string SERVED = @"[{""app"":""10phases-android"",""prio"":0,""handler"":""AdMob"",""adUnit"":""server-unit"",""minSecondsBetween"":0}]";

    /// <summary>
    /// Makes a manager, waits for its settings request, loads and shows, and returns what was
    /// shown.
    /// </summary>
    static string LoadAndShow(AdManager manager = null)
    {
        manager = manager ?? new AdManager();
        var request = (UnityWebRequest)typeof(AdManager).GetField("_webRequest", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(manager);
        // Polls the private request up to 500 times at 10 ms, about five seconds, then goes on
        // whether or not it is done.
        for (int i = 0; i < 500 && !request.isDone; i++)
        {
            Thread.Sleep(10);
        }
        var output = new StringWriter();
        TextWriter console = Console.Out;
        // Only lines written during the load and show calls are searched, and the previous writer
        // is restored even if a call throws.
        Console.SetOut(output);
        try
        {
            manager.LoadInterstitial(null);
            manager.ShowInterstitial();
        }
        finally
        {
            Console.SetOut(console);
        }
        foreach (string line in output.ToString().Split('\n'))
        {
            // Null means that no provider reported a shown ad.
            if (line.Contains("interstitial shown")) return line.Trim();
        }
        return null;
    }

    [Fact]
    public void SettingsComeFromServerElseStoredCopyElseBuiltIn()
    {
        // Binding port 0 lets the OS pick a free loopback port, and the listener is stopped again
        // so HttpListener can take that port.
        var port = new TcpListener(IPAddress.Loopback, 0);
        port.Start();
        string host = "http://127.0.0.1:" + ((IPEndPoint)port.LocalEndpoint).Port + "/";
        port.Stop();
        var server = new HttpListener();
        server.Prefixes.Add(host);
        server.Start();
        string body = SERVED;
        new Thread(() =>
        {
            while (server.IsListening)
            {
                try
                {
                    var context = server.GetContext();
                    // Any other path or query gets an empty body; body is read through the
                    // captured variable, so later reassignments change the reply.
                    byte[] bytes = Encoding.UTF8.GetBytes(context.Request.Url.PathAndQuery == "/adsettings?app=10phases-android" ? body : "");
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
                catch (Exception) { return; }
            }
        }) { IsBackground = true }.Start();
        try
        {
            // Points the settings request at the local server; it is cleared again in finally.
            Environment.SetEnvironmentVariable("WEB_REQUEST_HOST", host);
            PlayerPrefs.DeleteKey("ad-settings");
            Assert.Equal("AdMob interstitial shown: server-unit", LoadAndShow());
            Assert.Equal(SERVED, PlayerPrefs.GetString("ad-settings"));

            body = "{ not json";
            PlayerPrefs.SetString("ad-settings", SERVED.Replace("server-unit", "stored-unit"));
            Assert.Equal("AdMob interstitial shown: stored-unit", LoadAndShow());
            Assert.Contains("stored-unit", PlayerPrefs.GetString("ad-settings"));
        }
        finally
        {
            Environment.SetEnvironmentVariable("WEB_REQUEST_HOST", null);
            server.Close();
        }

        // With the server gone, the host variable cleared and no stored copy, only the built-in
        // unit is left.
        PlayerPrefs.DeleteKey("ad-settings");
        Assert.Equal("AdMob interstitial shown: YOUR_ADMOB_INTERSTITIAL_UNIT_ID_1", LoadAndShow());
    }

    [Fact]
    public void ProvidersAreTriedInOrderAndSpacedFromTheLastSuccess()
    {
        int spacing = 60;
        PlayerPrefs.SetString("ad-settings", ("[{'handler':'AdMob','adUnit':'a1','minSecondsBetween':" + spacing + "},"
            + "{'handler':'Amazon','adUnit':'k1'},{'handler':'AdMob','adUnit':'a2'}]").Replace('\'', '"'));
        var manager = new AdManager();
        // AdMob failing makes the first entry fail, so Amazon, second in the list, is shown.
        InterstitialAd.FailLoads = true;
        try
        {
            Assert.Equal("Amazon interstitial shown: k1", LoadAndShow(manager));
            InterstitialAd.FailLoads = false;
            // AdMob works again, yet Amazon is still shown, because the first entry's 60-second
            // spacing has not passed until EngineLoop.Run advances time.
            Assert.Equal("Amazon interstitial shown: k1", LoadAndShow(manager));
            EngineLoop.Run(spacing);
            Assert.Equal("AdMob interstitial shown: a1", LoadAndShow(manager));

            AmazonMobileAdsImpl.FailLoads = true;
            InterstitialAd.FailLoads = true;
            PlayerPrefs.SetString("ad-settings", "[{'handler':'Amazon','adUnit':'k2','minSecondsBetween':0},{'handler':'AdMob','adUnit':'a3'}]".Replace('\'', '"'));
            // On a fresh manager, with both providers failing, nothing is shown at all.
            Assert.Null(LoadAndShow());
        }
        finally
        {
            InterstitialAd.FailLoads = false;
            AmazonMobileAdsImpl.FailLoads = false;
            PlayerPrefs.DeleteKey("ad-settings");
        }
    }
}
