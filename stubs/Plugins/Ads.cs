// Stand-in for the ad network plug-in: a banner that is made, shown and hidden, and an interstitial
// that is loaded and shown, with their loaded, opened and closed callbacks. Nothing is shown: each
// step is printed. Without a network nothing loads.
using System;
using UnityEngine;

public class AdBanner
{
    internal AdBanner()
    {
    }

    public event Action<bool> Loaded;

    public bool IsLoaded { get; private set; }

    /// <summary>Loads the banner; Loaded tells whether it could be had.</summary>
    public void Load()
    {
        IsLoaded = Application.internetReachability != NetworkReachability.NotReachable;
        Debug.Log("Ads: banner" + (IsLoaded ? " loaded" : " failed to load"));
        if (Loaded != null)
        {
            Loaded(IsLoaded);
        }
    }

    public void Show()
    {
        Debug.Log("Ads: banner shown");
    }

    public void Hide()
    {
        Debug.Log("Ads: banner hidden");
    }
}

public static class AdNetwork
{
    public static event Action InterstitialLoaded;
    public static event Action InterstitialOpened;
    public static event Action InterstitialClosed;

    public static bool IsInterstitialLoaded { get; private set; }

    public static AdBanner CreateBanner()
    {
        return new AdBanner();
    }

    public static void LoadInterstitial()
    {
        IsInterstitialLoaded = Application.internetReachability != NetworkReachability.NotReachable;
        Debug.Log("Ads: interstitial " + (IsInterstitialLoaded ? "loaded" : "failed to load"));
        if (IsInterstitialLoaded && InterstitialLoaded != null)
        {
            InterstitialLoaded();
        }
    }

    /// <summary>Opens the loaded interstitial; the player closes it at once.</summary>
    public static void ShowInterstitial()
    {
        if (!IsInterstitialLoaded)
        {
            return;
        }
        IsInterstitialLoaded = false;
        Debug.Log("Ads: interstitial shown");
        if (InterstitialOpened != null)
        {
            InterstitialOpened();
        }
        if (InterstitialClosed != null)
        {
            InterstitialClosed();
        }
    }
}
